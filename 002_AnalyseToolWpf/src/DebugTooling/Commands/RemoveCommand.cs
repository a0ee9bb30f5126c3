/*
 * Deletes the key named by the first argument from DebugOptions, printing OK when a key was
 * removed and a notice when it was not.
 */
using System;

namespace AnalyseToolWpf.DebugTooling.Commands
{
    internal sealed class RemoveCommand : IDebugCommand
    {
        public string Name { get { return "remove"; } }
        public string Help { get { return "remove Key -> delete Key from settings"; } }

        public CommandResult Execute(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("Use: remove Key");
                return CommandResult.Continue;
            }

            // Only args[0] is used, and any extra arguments are ignored.
            Console.WriteLine(DebugOptions.Remove(args[0]) ? "OK" : "There is no such key.");
            return CommandResult.Continue;
        }
    }
}
