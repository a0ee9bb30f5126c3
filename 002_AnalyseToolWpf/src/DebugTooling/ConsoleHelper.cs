using System;
using System.IO;
using System.Runtime.InteropServices;

namespace AnalyseToolWpf.DebugTooling
{
    /// <summary>
    /// Gives a WPF process a usable console, which it does not have by default.
    /// </summary>
    internal static class ConsoleHelper
    {
        private const int ATTACH_PARENT_PROCESS = -1;

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool AttachConsole(int dwProcessId);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool AllocConsole();

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetConsoleWindow();

        /// <summary>
        /// Returns false only when the process has no console window, cannot attach to the parent's
        /// console and cannot allocate its own.
        /// </summary>
        public static bool EnsureConsole()
        {
            // Ha van console ablak, minimális "stream reset"
            if (GetConsoleWindow() == IntPtr.Zero)
            {
                // Kísérlet: parent process consoleját fölvenni (ha cmd-ből indult)
                if (!AttachConsole(ATTACH_PARENT_PROCESS))
                {
                    // Ha nem sikerül, saját consolt csinálunk
                    if (!AllocConsole())
                        return false;
                }
            }

            // Runs even when a console window already existed, so Console always writes to the
            // current standard handles.
            ResetStreams();
            return true;
        }

        private static void ResetStreams()
        {
            // Failures are ignored on purpose, and the method still counts as successful.
            try
            {
                // std handle-ok visszakötése .NET streamhez
                var stdOutStream = Console.OpenStandardOutput();
                // AutoFlush makes prompts appear right away instead of staying in the writer's
                // buffer.
                Console.SetOut(new StreamWriter(stdOutStream) { AutoFlush = true });

                var stdErrStream = Console.OpenStandardError();
                Console.SetError(new StreamWriter(stdErrStream) { AutoFlush = true });

                var stdInStream = Console.OpenStandardInput();
                Console.SetIn(new StreamReader(stdInStream));
            }
            catch
            {
                // ha valami mégsem sikerül, hagyjuk; Console API akkor is tud menni
            }
        }
    }
}
