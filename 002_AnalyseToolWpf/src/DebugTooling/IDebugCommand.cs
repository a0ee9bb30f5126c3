namespace AnalyseToolWpf.DebugTooling
{
    public enum CommandResult
    {
        Continue,     // keep console loop alive
        ExitTool,     // shutdown app
        StartUi       // close console and start WPF UI
    }
    public interface IDebugCommand
    {
        string Name { get; }
        string Help { get; }
        /// <summary>
        /// The returned CommandResult decides whether the console keeps running.
        /// </summary>
        CommandResult Execute(string[] args);
    }
}
