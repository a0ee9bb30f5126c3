/*
 * Writes each formatted line to Console; if that throws, it ensures a console exists and tries
 * once more, otherwise drops the line.
 */
using System;

namespace AnalyseToolWpf.Logging
{
    public sealed class ConsoleSink : ILogSink
    {
        public void Write(LogEvent e, string formattedLine)
        {
            try
            {
                Console.WriteLine(formattedLine);
            }
            catch
            {
                try { AnalyseToolWpf.DebugTooling.ConsoleHelper.EnsureConsole(); Console.WriteLine(formattedLine); } catch { }
            }
        }

        public void Flush() { }
        public void Shutdown() { }
    }
}
