/*
 * Configures the logger with a minimum level, a disabled category, a two-line history and a file
 * sink. It writes events that should and should not pass, then reads the single log file.
 * FlushAndShutdown comes before the file is read. Afterwards the test reconfigures with logging
 * disabled.
 */
using AnalyseToolWpf.Logging;
using AnalyseToolWpf.Logging.Sinks;
using Xunit;

namespace AnalyseToolWpf.Tests;

public class LoggingTests
{
    [Fact]
    public void FileSinkGetsTheLinesThatPassLevelAndCategory()
    {
        // A fresh directory for each run, so the one .log file found belongs to this test.
        var dir = Path.Combine(DebugConsole.ConfigHome, "Logs-" + Guid.NewGuid().ToString("N"));
        LogManager.Configure(cfg =>
        {
            cfg.MinLevel = LogLevel.Warn;
            cfg.SetCategory("UI", false);
            cfg.KeepLastEvents = 2;
            cfg.Sinks.Add(new AsyncFileSink(dir));
        });

        var log = LogManager.For("");
        log.Info("General", "too low");
        // Category matching ignores case, so this "ui" error is dropped by the disabled "UI"
        // category.
        log.Error("ui", "category off");
        // An empty category is written as General. The pattern pins the line layout: timestamp
        // with milliseconds, thread id, level tag, category, then [App] and the message.
        log.Warn("", "first");
        log.Warn("Mes", "second");
        log.Error("Mes", "third", new InvalidOperationException("boom"));
        LogManager.FlushAndShutdown();

        var text = File.ReadAllText(Directory.GetFiles(dir, "*.log").Single());
        Assert.DoesNotContain("too low", text);
        Assert.DoesNotContain("category off", text);
        Assert.Matches(@"\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}\]\[T\d+\]\[WRN\]\[General\]\[App\] first", text);
        Assert.Contains("[ERR][Mes][App] third", text);
        Assert.Contains("System.InvalidOperationException: boom", text);

        // The first Warn is gone: with two kept events the history holds "second" and "third",
        // oldest first.
        var last = LogManager.GetLastLinesSnapshot();
        Assert.Equal(2, last.Length);
        Assert.Contains("second", last[0]);

        LogManager.Configure(cfg => cfg.Enabled = false);
        log.Critical("Mes", "disabled");
        // Once logging is disabled, even a Critical event is not recorded.
        Assert.DoesNotContain(LogManager.GetLastLinesSnapshot(), l => l.Contains("disabled"));
    }
}
