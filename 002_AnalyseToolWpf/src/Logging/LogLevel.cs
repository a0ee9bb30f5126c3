/*
 * Severity levels are numbered 0 to 5, so numeric comparison ranks them by severity.
 */
namespace AnalyseToolWpf.Logging
{
    public enum LogLevel
    {
        Trace = 0,
        Debug = 1,
        Info = 2,
        Warn = 3,
        Error = 4,
        Critical = 5
    }
}
