/*
 * Loads a saved option file, replaces every current debug option with its contents, and reports
 * how many entries it read.
 */
namespace AnalyseToolWpf.DebugTooling.Commands
{
    internal sealed class LoadCommand : IDebugCommand
    {
        public string Name => "load";
        public string Help => "load -> load settings";

        public CommandResult Execute(string[] args)
        {
            // With no argument the name is null, and storage maps null to the default
            // debugtool.json file.
            var name = args != null && args.Length > 0 ? args[0] : null;

            if (DebugToolStorage.TryLoad(name, out var path, out var count))
                SafeConsole.WriteLine($"Loaded ({count}): {path}");
            else
                SafeConsole.WriteLine("Load failed (file not found or invalid).");

            return CommandResult.Continue;
        }
    }
}
