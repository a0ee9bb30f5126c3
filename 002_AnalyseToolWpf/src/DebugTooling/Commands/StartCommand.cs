/*
 * Launches the UI from the debug console through a delegate supplied at construction.
 */
using System;

namespace AnalyseToolWpf.DebugTooling.Commands
{
    internal sealed class StartCommand : IDebugCommand
    {
        private readonly Action _startUi;

        public StartCommand(Action startUi)
        {
            _startUi = startUi;
        }

        public string Name { get { return "start"; } }
        public string Help { get { return "start -> Launch UI (if KeepConsole=true, the console stays open)"; } }

        public CommandResult Execute(string[] args)
        {
            // Applies the logging setup before the UI delegate runs.
            LogBootstrap.Apply();

            SafeConsole.WriteLine("Launching UI...");
            _startUi?.Invoke();
            // Returns StartUi even when no delegate was supplied.
            return CommandResult.StartUi;
        }
    }
}
