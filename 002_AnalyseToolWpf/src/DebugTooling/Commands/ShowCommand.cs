/*
 * Prints every DebugOptions value sorted by key, or a placeholder when none exist.
 */
using System;
using System.Linq;

namespace AnalyseToolWpf.DebugTooling.Commands
{
    internal sealed class ShowCommand : IDebugCommand
    {
        public string Name { get { return "show"; } }
        public string Help { get { return "show -> Actual settings"; } }

        public CommandResult Execute(string[] args)
        {
            if (!DebugOptions.Values.Any())
            {
                Console.WriteLine("(No settings)");
                return CommandResult.Continue;
            }

            // Sorts with the default string comparer, unlike opts, which sorts without regard to
            // case and can filter.
            foreach (var kv in DebugOptions.Values.OrderBy(x => x.Key))
                Console.WriteLine(kv.Key + " = " + kv.Value);

            return CommandResult.Continue;
        }
    }
}
