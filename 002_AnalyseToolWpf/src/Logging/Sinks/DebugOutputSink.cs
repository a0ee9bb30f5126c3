/*
 * Sends each formatted line to the debugger output through Debug.WriteLine and needs no flushing
 * or shutdown.
 */
using System.Diagnostics;

namespace AnalyseToolWpf.Logging.Sinks
{
    public sealed class DebugOutputSink : ILogSink
    {
        public void Write(LogEvent e, string formattedLine)
            => Debug.WriteLine(formattedLine);

        public void Flush() { }
        public void Shutdown() { }
    }
}
