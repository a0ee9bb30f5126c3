/*
 * Handles the "q" debug command. It switches query logging for the MES and PA sources on or off,
 * sets how much detail each one logs, and caps the logged SQL length. Each setting is written to
 * DebugOptions under a Log.Query key as a normalized string and then echoed. Missing or bad
 * arguments print usage and, like every other path, return Continue.
 */
using System;
using System.Globalization;

namespace AnalyseToolWpf.DebugTooling.Commands
{
    internal sealed class QCommand : IDebugCommand
    {
        public string Name { get { return "q"; } }
        public string Help { get { return "q show | q mes on/off | q pa on/off | q mesdetail off/basic/timing/sql | q padetail off/basic/timing/sql | q maxlen <N>"; } }

        public CommandResult Execute(string[] args)
        {
            // Unlike "log", running this with no arguments prints usage instead of showing the
            // values; "q show" shows them.
            if (args.Length == 0)
            {
                PrintUsage();
                return CommandResult.Continue;
            }

            var sub = args[0].ToLowerInvariant();
            switch (sub)
            {
                case "show":
                    Show();
                    return CommandResult.Continue;

                case "mes":
                    if (args.Length < 2) return Fail("q mes on/off");
                    // The on-words are the same ones used by log, and anything else turns the
                    // source off.
                    SetBool("Log.Query.Mes", ParseOnOff(args[1]), "MES");
                    return CommandResult.Continue;

                case "pa":
                    if (args.Length < 2) return Fail("q pa on/off");
                    SetBool("Log.Query.Pa", ParseOnOff(args[1]), "PA");
                    return CommandResult.Continue;

                case "mesdetail":
                    if (args.Length < 2) return Fail("q mesdetail off/basic/timing/sql");
                    // Detail goes through NormalizeDetail, so "q mesdetail TIMING" stores Timing.
                    SetDetail("Log.Query.Mes.Detail", args[1], "MES");
                    return CommandResult.Continue;

                case "padetail":
                    if (args.Length < 2) return Fail("q padetail off/basic/timing/sql");
                    SetDetail("Log.Query.Pa.Detail", args[1], "PA");
                    return CommandResult.Continue;

                case "maxlen":
                    if (args.Length < 2) return Fail("q maxlen <N>");
                    int n;
                    // Invariant parsing with NumberStyles.Integer accepts "500" or " 500 " but
                    // rejects "1,000" and "abc". "-5" parses but fails the n < 0 check, while 0
                    // passes.
                    if (!int.TryParse(args[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out n) || n < 0)
                        return Fail("q maxlen <N>  (N >= 0)");
                    // The value is formatted with the invariant culture, so the stored text has no
                    // culture-specific separators.
                    DebugOptions.Set("Log.Query.MaxSqlLen", n.ToString(CultureInfo.InvariantCulture));
                    SafeConsole.WriteLine(string.Format("Query SQL MaxLen = {0}", n));
                    return CommandResult.Continue;

                default:
                    PrintUsage();
                    return CommandResult.Continue;
            }
        }

        private static void Show()
        {
            // These are the defaults passed for unset keys: both sources off, detail Basic and SQL
            // length 2000.
            var mesOn = DebugOptions.GetBool("Log.Query.Mes", false);
            var mesDetail = DebugOptions.GetString("Log.Query.Mes.Detail", "Basic");
            var paOn = DebugOptions.GetBool("Log.Query.Pa", false);
            var paDetail = DebugOptions.GetString("Log.Query.Pa.Detail", "Basic");
            var maxLen = DebugOptions.GetInt("Log.Query.MaxSqlLen", 2000);

            SafeConsole.WriteLine("MES: " + (mesOn ? "ON" : "OFF") + ", detail=" + mesDetail);
            SafeConsole.WriteLine("PA : " + (paOn ? "ON" : "OFF") + ", detail=" + paDetail);
            SafeConsole.WriteLine(string.Format("SQL MaxLen: {0}", maxLen));
        }

        private static void SetBool(string key, bool value, string label)
        {
            DebugOptions.Set(key, value ? "true" : "false");
            SafeConsole.WriteLine(label + " Query log: " + (value ? "ON" : "OFF"));
        }

        private static void SetDetail(string key, string val, string label)
        {
            var normalized = NormalizeDetail(val);
            DebugOptions.Set(key, normalized);
            SafeConsole.WriteLine(label + " Query detail: " + normalized);
        }

        private static bool ParseOnOff(string s)
        {
            s = (s ?? "").Trim().ToLowerInvariant();
            return s == "on" || s == "true" || s == "1" || s == "yes" || s == "y";
        }

        /// <summary>
        /// Unknown or empty detail falls back to Basic, so "full" stores Basic instead of raising
        /// an error.
        /// </summary>
        private static string NormalizeDetail(string s)
        {
            s = (s ?? "").Trim().ToLowerInvariant();
            switch (s)
            {
                case "off": return "Off";
                case "basic": return "Basic";
                case "timing": return "Timing";
                case "sql": return "Sql";
                default: return "Basic";
            }
        }

        private static CommandResult Fail(string usage)
        {
            SafeConsole.WriteLine("Usage: " + usage);
            return CommandResult.Continue;
        }

        /// <summary>
        /// Help is an instance property, so this static helper builds a throwaway instance to read
        /// it.
        /// </summary>
        private static void PrintUsage()
        {
            SafeConsole.WriteLine("Usage: " + new QCommand().Help);
        }
    }
}
