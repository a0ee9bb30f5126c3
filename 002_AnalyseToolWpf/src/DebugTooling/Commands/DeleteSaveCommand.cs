
/*
 * Deletes a saved option file chosen by name, and prints usage when no name is given.
 */
namespace AnalyseToolWpf.DebugTooling.Commands
{
    internal sealed class DeleteSaveCommand : IDebugCommand
    {
        public string Name => "del";
        public string Help => "del <name> -> delete saved preset (example: del dev-query-sql)";

        public CommandResult Execute(string[] args)
        {
            if (args == null || args.Length == 0)
            {
                SafeConsole.WriteLine("Usage: " + Help);
                return CommandResult.Continue;
            }

            // Only the first argument counts. It goes through the storage file-name rules, so "del
            // debugtool" removes the default file and "del dev" removes "debugtool.dev.json".
            var name = args[0];
            // TryDelete also returns false when the file exists but deleting it throws, so the
            // "not found" message covers that case too.
            if (DebugToolStorage.TryDelete(name, out var path))
                SafeConsole.WriteLine("Deleted: " + path);
            else
                SafeConsole.WriteLine("Delete failed (not found).");

            return CommandResult.Continue;
        }
    }
}
