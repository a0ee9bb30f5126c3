/*
 * One log record, which LogManager.Emit fills in and passes, together with its formatted text, to
 * every configured sink.
 */
using System;

namespace AnalyseToolWpf.Logging
{
    public sealed class LogEvent
    {
        public DateTime Timestamp { get; set; }
        public int ThreadId { get; set; }
        public LogLevel Level { get; set; }
        public string Category { get; set; } = "General";
        public string Source { get; set; } = "App";
        public string Message { get; set; } = "";
        public Exception Exception { get; set; }
    }
}
