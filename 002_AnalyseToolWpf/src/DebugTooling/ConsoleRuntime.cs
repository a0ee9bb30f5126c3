/*
 * Attaches or creates a console for the process once, and can block on a key press when the
 * process exits.
 */
using System;
using System.Diagnostics;

namespace AnalyseToolWpf.DebugTooling
{
    public static class ConsoleRuntime
    {
        private static bool _enabled;

        public static bool IsEnabled => _enabled;

        /// <summary>
        /// Konzol kiírás bekapcsolása.
        /// </summary>
        public static void Enable(bool pauseOnExit = false)
        {
            // Repeat calls return here, so the console setup and the exit handler below happen at
            // most once per process.
            if (_enabled) return;
            _enabled = true;

            // (Windows Forms/WPF apphoz) konzol ablak hozzáadása runtime-ban
            ConsoleHelper.EnsureConsole();

            if (pauseOnExit)
            {
                // The ProcessExit handler blocks until a key is pressed before the process
                // finishes, and any error from reading the key, such as having no console input,
                // is swallowed.
                AppDomain.CurrentDomain.ProcessExit += (_, __) =>
                {
                    try { Console.ReadKey(true); }
                    catch { /* ignore */ }
                };
            }

            try { Console.WriteLine("ConsoleRuntime enabled."); } catch { }
        }
        /// <summary>
        /// Adds the listener only when no listener of the exact same runtime type is already in the
        /// collection; an instance of a subclass counts as a different type.
        /// </summary>
        static void AddListenerIfMissing(TraceListenerCollection col, TraceListener listener)
        {
            foreach (TraceListener l in col)
            {
                if (l.GetType() == listener.GetType())
                    return; // már van
            }
            col.Add(listener);
        }
    }
}
