/*
 * Gives callers an ILogger bound to a source name; every call forwards to LogManager.Emit, where
 * filtering and writing happen. The extension methods fix the level so call sites pass only
 * category and message, plus an exception for Error and Critical.
 */
using System;

namespace AnalyseToolWpf.Logging
{
    internal sealed class Logger : ILogger
    {
        public string Source { get; }

        public Logger(string source)
        {
            // A blank source is stored as "App", which matches the fallback used in Emit.
            Source = string.IsNullOrWhiteSpace(source) ? "App" : source;
        }

        public void Log(LogLevel level, string category, string message, Exception ex = null)
        {
            LogManager.Emit(Source, level, category, message, ex);
        }
    }

    public static class LoggerExtensions
    {
        /// <summary>
        /// Trace, Debug, Info and Warn take no exception argument, so they always log without one.
        /// </summary>
        public static void Trace(this ILogger log, string category, string message) => log.Log(LogLevel.Trace, category, message);
        public static void Debug(this ILogger log, string category, string message) => log.Log(LogLevel.Debug, category, message);
        public static void Info(this ILogger log, string category, string message) => log.Log(LogLevel.Info, category, message);
        public static void Warn(this ILogger log, string category, string message) => log.Log(LogLevel.Warn, category, message);
        public static void Error(this ILogger log, string category, string message, Exception ex = null) => log.Log(LogLevel.Error, category, message, ex);
        public static void Critical(this ILogger log, string category, string message, Exception ex = null) => log.Log(LogLevel.Critical, category, message, ex);
    }
}
