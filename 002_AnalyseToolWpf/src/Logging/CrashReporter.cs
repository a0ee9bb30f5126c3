using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

namespace AnalyseToolWpf.Logging
{
    public static class CrashReporter
    {
        private static string _dir = "";

        public static void Install(string crashDirectory)
        {
            _dir = crashDirectory;
            Directory.CreateDirectory(_dir);

            // Order matters here. The report snapshots the in-memory lines first, then the sinks
            // are flushed while the process is still alive.
            AppDomain.CurrentDomain.UnhandledException += (_, e) =>
            {
                var ex = e.ExceptionObject as Exception;
                WriteCrash("AppDomain.UnhandledException", ex);

                // crash esetén biztos ki is firkantjuk a logokat, ha üres lenne
                LogManager.FlushAndShutdown();
            };

            // SetObserved marks the task exception as handled, so the runtime's
            // unobserved-exception policy does not escalate it. The report is still written, and
            // the sinks are only flushed, since the process keeps running and logging.
            TaskScheduler.UnobservedTaskException += (_, e) =>
            {
                // ha nem figyeltél rá, különben csak úgy elnyeli a halál
                WriteCrash("TaskScheduler.UnobservedTaskException", e.Exception);
                e.SetObserved();
                LogManager.Flush();
            };

            // Only registered if a WPF Application already exists, so Install has to run after the
            // Application is created to cover UI-thread exceptions.
            if (Application.Current != null)
            {
                Application.Current.DispatcherUnhandledException += (_, e) =>
                {
                    WriteCrash("DispatcherUnhandledException", e.Exception);
                    LogManager.FlushAndShutdown();
                    // The exception stays unhandled and keeps propagating after the report and
                    // flush.
                    e.Handled = false;
                };
            }
        }

        /// <summary>
        /// Writes synchronously and never throws, because it runs inside crash handlers.
        /// </summary>
        private static void WriteCrash(string source, Exception ex)
        {
            // fontos: crashnál írjunk sync módon, mert ha most lőjük ki a processt,
            // akkor az async queue-ban lévő log simán elmegy "a végtelenbe" (Schrödinger log)
            try
            {
                var ts = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
                var path = Path.Combine(_dir, $"crash_{ts}.txt");

                // Appends, so a second crash within the same second keeps the first report.
                using var sw = new StreamWriter(path, append: true);
                sw.WriteLine("Source: " + source);
                sw.WriteLine("Time: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                sw.WriteLine("Machine: " + Environment.MachineName);
                sw.WriteLine("User: " + Environment.UserName);
                sw.WriteLine("OS: " + Environment.OSVersion);
                sw.WriteLine(".NET: " + Environment.Version);
                sw.WriteLine();
                sw.WriteLine("Exception:");
                sw.WriteLine(ex?.ToString() ?? "(null)");
                sw.WriteLine();
                sw.WriteLine("Last logs:");
                // Entries are separated by "----" because one entry can span several lines when it
                // includes an exception.
                foreach (var l in LogManager.GetLastLinesSnapshot())
                {
                    sw.WriteLine(l);
                    sw.WriteLine("----");
                }
            }
            catch
            {
                // ha fileba sem tudunk írni, akkor most tényleg mindegy
            }
        }
    }
}
