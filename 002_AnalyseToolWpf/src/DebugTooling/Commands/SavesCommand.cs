/*
 * Prints the saved debug tool preset names from DebugToolStorage, sorted without regard to case,
 * or a notice when none exist.
 */
using System;
using System.Linq;

namespace AnalyseToolWpf.DebugTooling.Commands
{
    internal sealed class SavesCommand : IDebugCommand
    {
        public string Name { get { return "saves"; } }
        public string Help { get { return "saves -> list saved debugtool presets"; } }

        public CommandResult Execute(string[] args)
        {
            // ToList evaluates the sequence once, so the count check and the printing see the same
            // list.
            var saves = DebugToolStorage.ListSaves()
                .OrderBy(x => x, StringComparer.OrdinalIgnoreCase)
                .ToList();

            if (saves.Count == 0)
            {
                SafeConsole.WriteLine("No saves found.");
                return CommandResult.Continue;
            }

            SafeConsole.WriteLine("Saved presets:");
            foreach (var s in saves)
                SafeConsole.WriteLine(" - " + s);

            return CommandResult.Continue;
        }
    }
}
