namespace AnalyseToolWpf.DebugTooling.Commands
{
    /// <summary>
    /// Saves the current settings; a name is optional.
    /// </summary>
    internal sealed class SaveCommand : IDebugCommand
    {
        public string Name { get { return "save"; } }
        public string Help { get { return "save -> save settings"; } }

        public CommandResult Execute(string[] args)
        {
            // Only the first argument is used as the name; null lets the storage choose one, and
            // the path it saved to is reported back.
            string name = (args != null && args.Length > 0) ? args[0] : null;
            string path;
            if (DebugToolStorage.TrySave(name, out path))
                SafeConsole.WriteLine("Saved: " + path);
            else
                SafeConsole.WriteLine("Save failed.");
            return CommandResult.Continue;
        }
    }
}
