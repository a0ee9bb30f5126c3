/*
 * Lists DebugOptions entries from a snapshot, sorted by key without regard to case and optionally
 * narrowed to keys that contain a filter, then prints a count line.
 */
using System;
using System.Linq;

namespace AnalyseToolWpf.DebugTooling.Commands
{
    internal sealed class OptsCommand : IDebugCommand
    {
        public string Name { get { return "opts"; } }
        public string Help { get { return "opts [filter]  -> list current DebugOptions. Optional filter (substring)."; } }

        public CommandResult Execute(string[] args)
        {
            // All arguments join into one filter, so "opts log query" matches keys containing "log
            // query"; with no arguments there is no filter.
            string filter = (args != null && args.Length > 0) ? string.Join(" ", args) : null;

            var snap = DebugOptions.Snapshot();

            var rows = snap
                .OrderBy(k => k.Key, StringComparer.OrdinalIgnoreCase)
                .Where(kv => string.IsNullOrWhiteSpace(filter) || kv.Key.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)
                .ToList();

            int count = 0;
            foreach (var kv in rows)
            {
                SafeConsole.WriteLine(kv.Key + " = " + kv.Value);
                count++;
            }

            // The count covers only the printed rows, and the filter is echoed only when one was
            // given.
            SafeConsole.WriteLine("-- " + count + " option(s)" + (string.IsNullOrWhiteSpace(filter) ? "" : (" (filter: " + filter + ")")) + " --");
            return CommandResult.Continue;
        }
    }
}
