/*
 * Drives the debug tool through DebugConsole, which types lines at its prompt and captures the
 * console, then inspects DebugOptions, the saves and the printed output. Each Type call clears the
 * options first, so every prompt session starts from no settings. Saves go to a config folder for
 * this process, and the tests delete the saves they make. The cases cover the command list, end of
 * input, option editing, profiles, the log and query-log commands, saved files, start-up switches
 * and the tokenizer.
 */
using AnalyseToolWpf.DebugTooling;
using Xunit;

namespace AnalyseToolWpf.Tests;

public class DebugToolTests
{
    [Fact]
    public void PromptListsCommandsAndExitEndsWithoutUi()
    {
        // UiStarts counts UI launches, and exit must leave it unchanged.
        int starts = DebugConsole.UiStarts;
        // The blank line, HELP in capitals and an unknown word are handled first. The "show" after
        // "exit" is never read, which is why "(No settings)" must not appear.
        var output = DebugConsole.Type("", "HELP", "nosuch", "exit", "show");

        Assert.StartsWith("=== DebugTool ===", output);
        Assert.Contains("debugtool> ", output);
        // Help lists every command in the form " [name]> ".
        foreach (var name in new[] { "help", "show", "set", "toggle", "remove", "profile", "profiles", "log", "opts", "saves", "del", "MisLoc", "q", "save", "load", "start", "exit" })
            Assert.Contains($" [{name}]> ", output);
        Assert.Contains("Unknown command", output);
        // Output ends right after the exit message.
        Assert.EndsWith("Exiting." + Environment.NewLine, output);
        Assert.DoesNotContain("(No settings)", output);
        Assert.Equal(starts, DebugConsole.UiStarts);
    }

    [Fact]
    public void EndOfInputLeavesTheLoop()
    {
        // With no exit, running out of input ends the loop right after the next prompt, and the
        // set still takes effect.
        var output = DebugConsole.Type("set A 1");
        Assert.EndsWith("debugtool> ", output);
        Assert.Equal("1", DebugOptions.GetString("A"));
    }

    [Fact]
    public void OptionCommandsEditTheOptions()
    {
        var output = DebugConsole.Type(
            "show",
            "set Log.Dir \"C:\\My Logs\"",
            "set Name=a=b",
            "set Lonely",
            "set",
            "toggle Flag",
            "toggle Flag",
            "remove Name",
            "remove Name",
            "MisLoc on",
            "MisLoc maybe",
            "opts log");

        // The first "show" runs on cleared options.
        Assert.Contains("(No settings)", output);
        // The quoted value keeps its space and backslash.
        Assert.Equal("C:\\My Logs", DebugOptions.GetString("Log.Dir"));
        Assert.Contains("Invalid set command.", output);
        Assert.Contains("Use: set Key Value   or: set Key=Value", output);
        Assert.Contains("Flag = True", output);
        Assert.Contains("Flag = False", output);
        Assert.Contains("OK", output);
        Assert.Contains("There is no such key.", output);
        // Two toggles flip Flag to True and then back to False. The first remove prints OK, and
        // the second finds no such key.
        Assert.False(DebugOptions.TryGet("Name", out _));
        // "MisLoc on" is stored as the text true, while "maybe" is rejected.
        Assert.Equal("true", DebugOptions.GetString("MisLoc"));
        Assert.Contains("Invalid Localization command.", output);
        Assert.Contains("Log.Dir = C:\\My Logs", output);
        // "opts log" lists only the options whose key matches the filter.
        Assert.Contains("-- 1 option(s) (filter: log) --", output);
    }

    [Fact]
    public void ProfilesSetTheirKeys()
    {
        // An unknown profile name is reported, and "profile" with no name prints its usage line.
        var output = DebugConsole.Type("profiles", "profiles apply nosuch", "profiles apply dev-query-sql", "profile silent", "profile");

        Assert.Contains(" - api-debug", output);
        Assert.Contains("Unknown profile: nosuch", output);
        Assert.Contains("Applied profile: dev-query-sql", output);
        // These values are read after both dev-query-sql and silent were applied.
        Assert.Equal("Sql", DebugOptions.GetString("Log.Query.Mes.Detail"));
        Assert.Equal("Info", DebugOptions.GetString("Log.MinLevel"));
        Assert.False(DebugOptions.GetBool("Log.Console", true));
        Assert.Contains("Use: profile {key}", output);
    }

    [Fact]
    public void LogAndQueryLogCommands()
    {
        // Rejected values print a usage line and keep the earlier setting: "q maxlen -1" is
        // refused and 500 is then stored, and "q mesdetail loud" leaves MES at Basic.
        var output = DebugConsole.Type(
            "log show", "log level warning", "log console on", "log off", "log level loud", "log nonsense",
            "q mes yes", "q pa off", "q padetail timing", "q mesdetail loud", "q maxlen -1", "q maxlen 500", "q show", "q");

        Assert.Contains("Log.Ui        = False", output);
        Assert.Contains("Log.MinLevel = Warn", output);
        Assert.True(DebugOptions.GetBool("Log.Console"));
        Assert.False(DebugOptions.GetBool("Log.Enabled", true));
        Assert.Equal("Info", DebugOptions.GetString("Log.MinLevel"));
        Assert.Contains("Usage: ", output);
        Assert.Contains("MES Query log: ON", output);
        Assert.Contains("PA Query log: OFF", output);
        Assert.Contains("Usage: q maxlen <N>  (N >= 0)", output);
        Assert.Contains("Query SQL MaxLen = 500", output);
        Assert.Contains("MES: ON, detail=Basic", output);
        Assert.Contains("PA : OFF, detail=Timing", output);
        Assert.Contains("SQL MaxLen: 500", output);
    }

    [Fact]
    public void SavesAreWrittenListedLoadedAndDeleted()
    {
        // The first "del dev" clears any earlier save and prints the not-found message. The quoted
        // value and the trailing backslash must survive the save and load.
        var output = DebugConsole.Type(
            "del dev", "set Key \"two words\"", "set Path=C:\\x\\", "save dev", "saves",
            "set Key other", "set Extra 1", "load dev", "load missing", "del dev", "del dev", "del");

        Assert.Contains("Delete failed (not found).", output);
        Assert.Contains("Saved: " + Path.Combine(DebugToolStorage.StorageFolder, "debugtool.dev.json"), output);
        Assert.Contains(" - dev" + Environment.NewLine, output);
        // Load replaces the current options, so Extra is gone and the count is the two saved keys.
        Assert.Contains("Loaded (2): ", output);
        Assert.Equal("two words", DebugOptions.GetString("Key"));
        Assert.Equal("C:\\x\\", DebugOptions.GetString("Path"));
        Assert.False(DebugOptions.TryGet("Extra", out _));
        Assert.Contains("Load failed (file not found or invalid).", output);
        Assert.Contains("Deleted: ", output);
        Assert.Contains("Usage: ", output);
        // The last delete with no name prints its usage, and the save list no longer has dev.
        Assert.DoesNotContain("dev", DebugToolStorage.ListSaves());
    }

    [Fact]
    public void StartSwitchesApplyInOrder()
    {
        DebugOptions.Clear();
        DebugOptions.Set("Old", "1");
        // With no input lines, the -save switch alone writes the current options, Old=1, under the
        // name args.
        DebugConsole.Run(new[] { "-debugtool", "-save", "args" });
        // This change must be undone by the -load below.
        DebugOptions.Set("Old", "2");

        // Switches apply from left to right. -set splits "A=b=c" at the first "=" or takes a key
        // and value pair, -toggle turns the missing T to True, and the later Log.Ui settings win
        // over earlier ones, with -SET matched whatever its case.
        DebugOptionsArgs.Apply(new[] { "-debugtool", "-load", "args", "-profile", "dev", "-set", "A=b=c", "-set", "K", "V V",
            "-toggle", "T", "-Log.Ui=false", "-SET", "Log.Ui=true", "-Log.Ui=no", "bare" });

        Assert.Equal("1", DebugOptions.GetString("Old"));
        Assert.Equal("Debug", DebugOptions.GetString("Log.MinLevel"));
        Assert.Equal("b=c", DebugOptions.GetString("A"));
        Assert.Equal("V V", DebugOptions.GetString("K"));
        Assert.Equal("True", DebugOptions.GetString("T"));
        Assert.Equal("no", DebugOptions.GetString("Log.Ui"));
        // This removes the save the test made.
        Assert.True(DebugToolStorage.TryDelete("args", out _));
    }

    [Fact]
    public void TokenizerKeepsQuotedTextTogether()
    {
        // Spaces and tabs separate tokens, quotes group text and are dropped, "" gives an empty
        // token, and backslashes are kept.
        Assert.Equal(new[] { "set", "Log.Dir", "C:\\My Logs", "" }, CommandLineTokenizer.Split("  set\tLog.Dir \"C:\\My Logs\" \"\" "));
        // A quote that opens inside a word joins the quoted text onto that word.
        Assert.Equal(new[] { "ab c" }, CommandLineTokenizer.Split("a\"b c\""));
        Assert.Empty(CommandLineTokenizer.Split("   "));
        // Null input gives no tokens, like blank input.
        Assert.Empty(CommandLineTokenizer.Split(null));
    }
}
