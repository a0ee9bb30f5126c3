/*
 * Exercises the static DebugTerminal and QueryLogging through a sink, bound in the constructor,
 * that records every entry the terminal forwards. Dispose unbinds the sink and resets the enabled
 * flag, the time flag and the query-log configuration, because these statics outlive each test.
 * The shared collection keeps these tests from running alongside other tests that use the same
 * statics.
 */
using Xunit;

namespace AnalyseToolQueryExtension.Tests;

[Collection(StandIn.Collection)]
public class LoggingTests : IDisposable
{
    /// <summary>
    /// Each tuple is one forwarded call: level, category, message and exception.
    /// </summary>
    private readonly List<(TerminalLevel Level, string Category, string Message, Exception Ex)> _sink = new();

    public LoggingTests() => DebugTerminal.Bind((l, c, m, e) => _sink.Add((l, c, m, e)));

    public void Dispose()
    {
        DebugTerminal.Unbind();
        DebugTerminal.IsEnabled = false;
        DebugTerminal.TimeVisible = false;
        QueryLogging.Configure(null);
    }

    [Fact]
    public void WhileDisabledOnlyErrorsReachTheSink()
    {
        var ex = new InvalidOperationException("boom");
        DebugTerminal.Send("Sender", "info is dropped");
        DebugTerminal.Log(TerminalLevel.Warn, "MES", "warn is dropped");
        // While disabled, only this Error call reaches the sink, and it arrives with the category
        // General because none was given.
        DebugTerminal.Error("failed", ex);

        var entry = Assert.Single(_sink);
        Assert.Equal((TerminalLevel.Error, "General", "failed", ex), entry);
    }

    [Fact]
    public void WhenEnabledEveryLevelIsForwardedWithItsCategory()
    {
        DebugTerminal.IsEnabled = true;
        DebugTerminal.Send("plain");
        // A whitespace-only category becomes General, like an omitted one, and Send is forwarded
        // at Info.
        DebugTerminal.Log(TerminalLevel.Debug, "  ", "blank category");
        DebugTerminal.Log(TerminalLevel.Info, "MES", "three arguments");

        Assert.Equal(new[] { "General", "General", "MES" }, _sink.Select(s => s.Category));
        Assert.Equal(new[] { TerminalLevel.Info, TerminalLevel.Debug, TerminalLevel.Info }, _sink.Select(s => s.Level));
        Assert.Equal("three arguments", _sink[2].Message);
    }

    [Fact]
    public void TimeVisiblePrefixesTheMessage()
    {
        DebugTerminal.IsEnabled = true;
        DebugTerminal.TimeVisible = true;
        DebugTerminal.Send("x");

        // The prefix is the time in brackets (hours, minutes, seconds and milliseconds), then " -
        // ", then the message.
        Assert.Matches(@"^\[\d\d:\d\d:\d\d\.\d{3}\] - x$", Assert.Single(_sink).Message);
    }

    [Fact]
    public void AFailingSinkFallsBackWithoutThrowing()
    {
        // Rebinding replaces the recording sink, so this test passes only if Error swallows the
        // sink's exception.
        DebugTerminal.Bind((_, _, _, _) => throw new Exception("sink down"));
        DebugTerminal.Error("still logged");
    }

    [Fact]
    public void QueryLoggingIsOnOnlyWhenEnabledWithADetail()
    {
        // MES is enabled but its detail is Off, so MesOn is false: a log is on only when its flag
        // is set and its detail is not Off.
        QueryLogging.Configure(new QueryLogConfig { MesEnabled = true, MesDetail = QueryLogDetail.Off, PaEnabled = true, PaDetail = QueryLogDetail.Sql });
        Assert.False(QueryLogging.MesOn);
        Assert.True(QueryLogging.PaOn);
        Assert.Equal(QueryLogDetail.Sql, QueryLogging.PaDetail);

        // A null configuration switches the logs off and leaves the MES detail at Basic.
        QueryLogging.Configure(null);
        Assert.False(QueryLogging.PaOn);
        Assert.Equal(QueryLogDetail.Basic, QueryLogging.MesDetail);
    }

    [Fact]
    public void TrimSqlFlattensAndCutsLongStatements()
    {
        QueryLogging.Configure(new QueryLogConfig { MaxSqlLen = 14 });

        // With MaxSqlLen 14, the outer whitespace is trimmed and the \r and the \n each become a
        // space, which gives two spaces before FROM. The result is exactly 14 characters, so
        // nothing is cut.
        Assert.Equal("SELECT *  FROM", QueryLogging.TrimSql(" SELECT *\r\nFROM\n"));
        // The input has 18 characters. The first 14 are kept, ending in the space after FROM, and
        // " ...[truncated]" is appended.
        Assert.Equal("SELECT 1 FROM  ...[truncated]", QueryLogging.TrimSql("SELECT 1 FROM DUAL"));
        // Whitespace-only SQL comes back empty.
        Assert.Equal("", QueryLogging.TrimSql("  "));
    }
}
