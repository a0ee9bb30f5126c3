using AnalyseToolWpf.DebugTooling;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace AnalyseToolWpf.Tests;

/// <summary>
/// Runs the debug tool as Main does with -debugtool: the given lines are typed at the prompt and
/// everything it writes is returned. The saves go to a folder of their own.
/// </summary>
internal static class DebugConsole
{
    public static readonly string ConfigHome = Path.Combine(Path.GetTempPath(), "analysetool-tests-" + Environment.ProcessId);

    public static int UiStarts { get; private set; }

    public static string Run(string[] args, params string[] lines)
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
        // ConsoleRuntime attaches a Windows console once; elsewhere that call fails and it stays enabled.
        try { ConsoleRuntime.Enable(); } catch (DllNotFoundException) { }

        var output = new StringWriter();
        var (oldIn, oldOut) = (Console.In, Console.Out);
        Console.SetIn(new StringReader(string.Join("\n", lines)));
        Console.SetOut(output);
        try { DebugToolHost.Run(args, () => UiStarts++); }
        finally { Console.SetIn(oldIn); Console.SetOut(oldOut); }
        return output.ToString();
    }

    public static string Type(params string[] lines)
    {
        DebugOptions.Clear();
        return Run(new[] { "-debugtool" }, lines);
    }
}
