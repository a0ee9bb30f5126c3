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
            // the name it picked is reported back.
            string name = (args != null && args.Length > 0) ? args[0] : null;
            string savedName;
            if (DebugToolStorage.TrySave(name, out savedName))
                SafeConsole.WriteLine("Saved: " + savedName);
            else
                SafeConsole.WriteLine("Save failed.");
            return CommandResult.Continue;
        }
    }
}
