/*
 * Ends the debug console loop by returning ExitTool, so the host returns without calling the UI
 * start callback.
 */
using System;

namespace AnalyseToolWpf.DebugTooling.Commands
{
    internal sealed class ExitCommand : IDebugCommand
    {
        public string Name => "exit";
        public string Help => "exit -> Exit without UI";

        public CommandResult Execute(string[] args)
        {
            Console.WriteLine("Exiting.");
            return CommandResult.ExitTool;
        }
    }
}
