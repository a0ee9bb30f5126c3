/*
 * Turns a LogEvent into a single bracketed line: timestamp with milliseconds, thread id, a
 * three-letter level, category, source, then the message. If requested, the exception text follows
 * on new lines. Null category, source or message fall back to "General", "App" and empty.
 */
using System;
using System.Collections.Concurrent;
using System.Text;

namespace AnalyseToolWpf.Logging
{
    internal static class LogFormatter
    {
        public static string Format(LogEvent e, bool includeException)
        {
            var sb = new StringBuilder(256);
            sb.Append('[').Append(e.Timestamp.ToString("yyyy-MM-dd HH:mm:ss.fff")).Append(']');
            // The "00" format pads to at least two digits: thread 7 gives "T07", and thread 123
            // stays "T123".
            sb.Append("[T").Append(e.ThreadId.ToString("00")).Append(']');
            sb.Append('[').Append(LevelShort(e.Level)).Append(']');
            sb.Append('[').Append(e.Category ?? "General").Append(']');
            sb.Append('[').Append(e.Source ?? "App").Append(']');
            sb.Append(' ').Append(e.Message ?? "");

            if (includeException && e.Exception != null)
            {
                sb.AppendLine();
                sb.Append(e.Exception.ToString());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Any level value outside the named ones prints as "UNK" rather than throwing.
        /// </summary>
        private static string LevelShort(LogLevel l) => l switch
        {
            LogLevel.Trace => "TRC",
            LogLevel.Debug => "DBG",
            LogLevel.Info => "INF",
            LogLevel.Warn => "WRN",
            LogLevel.Error => "ERR",
            LogLevel.Critical => "CRT",
            _ => "UNK"
        };
    }
}
