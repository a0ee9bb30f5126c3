/*
 * Central static logger. Configure swaps in a whole new LogConfig. Emit filters each event by the
 * enabled flag, minimum level and category switch, formats it once, stores the line in a bounded
 * in-memory buffer, and hands it to every sink. Flush and FlushAndShutdown pass through to the
 * sinks. The config reference and the buffer are guarded by one lock; sink calls happen outside
 * it.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace AnalyseToolWpf.Logging
{
    public static class LogManager
    {
        private static readonly object _lock = new();
        private static LogConfig _cfg = new();
        /// <summary>
        /// The capacity is only an initial size; the real bound is KeepLastEvents, enforced in
        /// Emit.
        /// </summary>
        private static readonly Queue<string> _lastLines = new(capacity: 512);

        public static ILogger For(string source) => new Logger(source);

        /// <summary>
        /// Each call starts from a fresh LogConfig, so sinks and category switches from earlier
        /// calls are no longer used.
        /// </summary>
        public static void Configure(Action<LogConfig> configure)
        {
            lock (_lock)
            {
                var cfg = new LogConfig();
                configure?.Invoke(cfg);
                _cfg = cfg;
            }
        }

        public static void Emit(string source, LogLevel level, string category, string message, Exception ex)
        {
            LogConfig cfg;
            // The config is read once under the lock and then used unlocked, so a concurrent
            // Configure cannot change the rules halfway through this event.
            lock (_lock) cfg = _cfg;

            if (!cfg.Enabled) return;
            if (level < cfg.MinLevel) return;

            // Only a category explicitly set to false is suppressed; unknown categories pass.
            // LogConfig's dictionary ignores case when matching.
            if (!string.IsNullOrWhiteSpace(category) &&
                cfg.CategoryEnabled.TryGetValue(category, out var enabled) &&
                !enabled)
                return;

            var e = new LogEvent
            {
                Timestamp = DateTime.Now,
                ThreadId = Thread.CurrentThread.ManagedThreadId,
                Level = level,
                Category = string.IsNullOrWhiteSpace(category) ? "General" : category,
                Source = string.IsNullOrWhiteSpace(source) ? "App" : source,
                Message = message ?? "",
                Exception = ex
            };

            var formatted = LogFormatter.Format(e, includeException: true);

            // utolsó sorok crash kiíráshoz
            lock (_lock)
            {
                // With KeepLastEvents 300, the 301st line evicts the oldest one. A value of 0 or
                // less stops buffering, and lines already held stay until a later config trims
                // them.
                if (cfg.KeepLastEvents > 0)
                {
                    _lastLines.Enqueue(formatted);
                    while (_lastLines.Count > cfg.KeepLastEvents)
                        _lastLines.Dequeue();
                }
            }

            foreach (var sink in cfg.Sinks)
            {
                // A failing sink is skipped so the remaining sinks still receive the line.
                try { sink.Write(e, formatted); }
                catch { /* sink ne dobja meg az appot */ }
            }
        }

        public static string[] GetLastLinesSnapshot()
        {
            lock (_lock) return _lastLines.ToArray();
        }

        /// <summary>
        /// Waits for the sinks to write what they hold; they keep accepting lines.
        /// </summary>
        public static void Flush()
        {
            LogConfig cfg;
            lock (_lock) cfg = _cfg;

            foreach (var s in cfg.Sinks)
            {
                try { s.Flush(); } catch { }
            }
        }

        /// <summary>
        /// Flush runs first, so queued lines get a chance to be written before the sinks are
        /// stopped.
        /// </summary>
        public static void FlushAndShutdown()
        {
            Flush();

            LogConfig cfg;
            lock (_lock) cfg = _cfg;

            foreach (var s in cfg.Sinks)
            {
                try { s.Shutdown(); } catch { }
            }
        }
    }
}
