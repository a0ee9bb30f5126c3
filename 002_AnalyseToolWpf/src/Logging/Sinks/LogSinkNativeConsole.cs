using System;
using System.Runtime.InteropServices;

namespace AnalyseToolWpf.Logging.Sinks
{
    public sealed class NativeConsoleSink : ILogSink
    {
        public void Write(LogEvent e, string formattedLine)
        {
            NativeConsole.WriteLine(formattedLine);
        }

        public void Flush() { }
        public void Shutdown() { }
    }
    /// <summary>
    /// If STD handle is NOT a real console (e.g. when hosted by an IDE),
    /// WriteConsoleW fails with ERROR_INVALID_HANDLE (6).
    /// So: we first ensure a proper console and then attempt to write.
    /// </summary>
    internal static class NativeConsole
    {
        /// <summary>
        /// GetStdHandle returns null when there is no handle, and INVALID_HANDLE_VALUE (-1) on
        /// error.
        /// </summary>
        private const int STD_OUTPUT_HANDLE = -11;

        /// <summary>
        /// Consoles report as character devices. Other character devices pass this check too, then
        /// fail WriteConsoleW and end in the fallback.
        /// </summary>
        private const uint FILE_TYPE_CHAR = 0x0002;

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetStdHandle(int nStdHandle);

        [DllImport("kernel32.dll")]
        private static extern uint GetFileType(IntPtr hFile);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool WriteConsoleW(
            IntPtr hConsoleOutput,
            string lpBuffer,
            uint nNumberOfCharsToWrite,
            out uint lpNumberOfCharsWritten,
            IntPtr lpReserved);

        public static void WriteLine(string text)
        {
            // Ensure a console exists when the host doesn't have one (VS/plugins)
            AnalyseToolWpf.DebugTooling.ConsoleHelper.EnsureConsole();

            IntPtr h = GetStdHandle(STD_OUTPUT_HANDLE);
            if (h == IntPtr.Zero || h == new IntPtr(-1))
            {
                SafeFallback(text);
                return;
            }

            // If redirected to pipe/file, WriteConsoleW would fail -> handle=6 typically.
            uint ft = GetFileType(h);
            // Pipes and files are not consoles, so output goes through Console.WriteLine instead.
            if (ft != FILE_TYPE_CHAR)
            {
                // Not a console => just use Console.WriteLine fallback
                SafeFallback(text);
                return;
            }

            string payload = (text ?? string.Empty) + Environment.NewLine;

            // The length is counted in UTF-16 units, which is what the Unicode WriteConsoleW
            // expects.
            if (!WriteConsoleW(h, payload, (uint)payload.Length, out _, IntPtr.Zero))
            {
                // retry once after a forced EnsureConsole (paranoia guard)
                AnalyseToolWpf.DebugTooling.ConsoleHelper.EnsureConsole();
                // The handle is fetched again because EnsureConsole may have replaced it.
                h = GetStdHandle(STD_OUTPUT_HANDLE);
                if (!WriteConsoleW(h, payload, (uint)payload.Length, out _, IntPtr.Zero))
                {
                    SafeFallback(text);
                }
            }
        }

        private static void SafeFallback(string text)
        {
            try { Console.WriteLine(text); } catch { }
        }
    }
}
