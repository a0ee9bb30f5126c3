/*
 * Output target for log events that writes formatted lines, flushes and shuts down.
 */
namespace AnalyseToolWpf.Logging
{
    public interface ILogSink
    {
        void Write(LogEvent e, string formattedLine);
        void Flush();
        void Shutdown();
    }
}
