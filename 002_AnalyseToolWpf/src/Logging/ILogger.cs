/*
 * Named logger that writes a message with a level, a category and an optional exception.
 */
using System;

namespace AnalyseToolWpf.Logging
{
    public interface ILogger
    {
        string Source { get; }
        void Log(LogLevel level, string category, string message, Exception? ex = null);
    }

}
