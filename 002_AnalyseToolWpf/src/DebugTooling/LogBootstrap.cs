/*
 * Turns the current DebugOptions values into the application's logging setup: level, categories
 * and sinks for the logger, a crash reporter installed once, forwarding of database terminal
 * messages into a logger, and query logging detail. Each setting is read with its own default, so
 * an absent key does not always mean off. Logging and file output default to on, while console and
 * debug output default to off. Apply can run again after options change; only the crash reporter
 * install is guarded so it happens once.
 */
using System;
using System.IO;
using System.Text;

namespace AnalyseToolWpf.DebugTooling
{
    // NEW
    using AnalyseToolWpf.Logging;
    using AnalyseToolWpf.Logging.Sinks;

    // QueryExtension
    using AnalyseToolQueryExtension; // QueryLogging.cs + LogConfig + Detail + Terminal stuff

    // Ha kell: APP ApplicationDirectories
    using AnalyseToolWpf.Workers;



    internal static class LogBootstrap
    {
        /// <summary>
        /// Process-wide flag, so later Apply calls skip CrashReporter.Install.
        /// </summary>
        private static bool _crashInstalled;

        public static void Apply()
        {
            // 1) Directories (AnalyseTool)
            string logDir = Path.Combine(Workers.DirectoryInfo.AppDataFolder, "Logs");
            // Logs and crash files go into separate "Logs" and "Crash" subfolders of the Workers
            // DirectoryInfo AppDataFolder.
            string crashDir = Path.Combine(Workers.DirectoryInfo.AppDataFolder, "Crash");

            // 2) NEW logging: sinkek + kategóriák
            LogManager.Configure(cfg =>
            {
                // An absent Log.Enabled reads as true, unlike the category keys below, which
                // default to false.
                cfg.Enabled = DebugOptions.GetBool("Log.Enabled", true);
                // The level name is matched ignoring case, so "debug" gives Debug, while a name
                // that does not parse, such as "xyz", gives Info.
                cfg.MinLevel = ParseLevel(DebugOptions.GetString("Log.MinLevel", "Info"));

                cfg.SetCategory("UI", DebugOptions.GetBool("Log.Ui", false));
                cfg.SetCategory("API", DebugOptions.GetBool("Log.Api", false));
                cfg.SetCategory("Query", DebugOptions.GetBool("Log.Query", false));
                // Uses 300 when Log.KeepLast is missing or is not an integer.
                cfg.KeepLastEvents = DebugOptions.GetInt("Log.KeepLast", 300);

                // Each sink is added only when its flag is on, so with Log.Console, Log.File and
                // Log.DebugOutput all false no sink is added.
                if (DebugOptions.GetBool("Log.Console", false))
                    cfg.Sinks.Add(new NativeConsoleSink());

                if (DebugOptions.GetBool("Log.File", true))
                    cfg.Sinks.Add(new AsyncFileSink(logDir));

                if (DebugOptions.GetBool("Log.DebugOutput", false))
                    cfg.Sinks.Add(new DebugOutputSink());
            });

            // 3) Crash dump (NEW)
            if (!_crashInstalled)
            {
                // Installs the crash reporter only on the first Apply; later calls reuse the one
                // already installed.
                CrashReporter.Install(crashDir);
                _crashInstalled = true;
            }

            // 4) DB-TERMINAL bridge -> NEW logger
            var dbLog = LogManager.For("QueryExtension");

            // The same Log.Query key switches both the logger's "Query" category above and this
            // terminal's IsEnabled.
            DebugTerminal.IsEnabled = DebugOptions.GetBool("Log.Query", false);
            DebugTerminal.TimeVisible = false; // időbélyeg prefix ne legyen

            // Each terminal message is forwarded to the "QueryExtension" logger, with its level
            // mapped through MapLevel and its category passed through unchanged.
            DebugTerminal.Bind((lvl, category, msg, ex) =>
            {
                dbLog.Log(MapLevel(lvl), category, msg, ex);
            });

            // This message is sent after Bind, so it can travel through the delegate just bound.
            DebugTerminal.Send("DB-TERMINAL", "Terminal attached");

            // 5) LogQuery (query log) config
            QueryLogging.Configure(new QueryLogConfig
            {
                MesEnabled = DebugOptions.GetBool("Log.Query.Mes", false),
                MesDetail = ParseDetail(DebugOptions.GetString("Log.Query.Mes.Detail", "Basic")),

                PaEnabled = DebugOptions.GetBool("Log.Query.Pa", false),
                PaDetail = ParseDetail(DebugOptions.GetString("Log.Query.Pa.Detail", "Basic")),

                MaxSqlLen = DebugOptions.GetInt("Log.Query.MaxSqlLen", 2000),
            });

            LogManager.For("App").Info("General", "Logging applied.");
        }

        private static LogLevel ParseLevel(string s)
        {
            // Enum.TryParse ignores case here; any text that does not parse falls back to Info.
            if (Enum.TryParse<LogLevel>(s, ignoreCase: true, out var lvl)) return lvl;
            return LogLevel.Info;
        }

        /// <summary>
        /// Maps each terminal level to the log level with the same name, and any other value to
        /// Info.
        /// </summary>
        private static LogLevel MapLevel(TerminalLevel l)
        {
            switch (l)
            {
                case TerminalLevel.Trace: return LogLevel.Trace;
                case TerminalLevel.Debug: return LogLevel.Debug;
                case TerminalLevel.Info: return LogLevel.Info;
                case TerminalLevel.Warn: return LogLevel.Warn;
                case TerminalLevel.Error: return LogLevel.Error;
                case TerminalLevel.Critical: return LogLevel.Critical;
                default: return LogLevel.Info;
            }
        }

        // QueryLogDetail enumja a QueryExtensionben van (LogConfigből).
        private static QueryLogDetail ParseDetail(string s)
        {
            // The profile details "Basic", "Timing" and "Sql" parse only if QueryLogDetail has
            // members with those names; any text that does not parse becomes Basic.
            if (Enum.TryParse<QueryLogDetail>(s, ignoreCase: true, out var detail)) return detail;
            return QueryLogDetail.Basic;
        }
    }
}
