/*
 * Handles the "log" debug console command, which shows or changes logging options kept in
 * DebugOptions. Execute dispatches on the lowercased first argument, either to show the values or
 * to write one key. Switches are stored as the strings "true" or "false", and the level is stored
 * as a normalized name. Every path, including missing or bad arguments, prints a message and
 * returns Continue.
 */
using System;

namespace AnalyseToolWpf.DebugTooling.Commands
{
    internal sealed class LogCommand : IDebugCommand
    {
        public string Name { get { return "log"; } }
        public string Help { get { return "log show | log on/off | log level <trace|debug|info|warn|error|critical> | log console on/off | log file on/off | log ui on/off | log api on/off"; } }

        public CommandResult Execute(string[] args)
        {
            // With no arguments the command behaves like "log show".
            if (args.Length == 0) { Show(); return CommandResult.Continue; }

            // Lowercasing lets "SHOW" or "On" match the cases below.
            var sub = args[0].ToLowerInvariant();
            switch (sub)
            {
                case "show":
                    Show();
                    return CommandResult.Continue;

                case "on":
                case "off":
                    // Writes the key directly rather than through SetBool, so the echo reads
                    // ON/OFF instead of True/False.
                    DebugOptions.Set("Log.Enabled", sub == "on" ? "true" : "false");
                    SafeConsole.WriteLine("Log.Enabled = " + (sub == "on" ? "ON" : "OFF"));
                    return CommandResult.Continue;

                case "level":
                    if (args.Length < 2) return Fail("log level <trace|debug|info|warn|error|critical>");
                    // The echo reads the stored value back, so a typo such as "log level verbose"
                    // visibly becomes Info.
                    DebugOptions.Set("Log.MinLevel", NormalizeLevel(args[1]));
                    SafeConsole.WriteLine("Log.MinLevel = " + DebugOptions.GetString("Log.MinLevel", "Info"));
                    return CommandResult.Continue;

                case "console":
                    if (args.Length < 2) return Fail("log console on/off");
                    // Any second argument outside the on-words counts as off, so "log console
                    // maybe" stores false.
                    SetBool("Log.Console", ParseOnOff(args[1]), "Log.Console");
                    return CommandResult.Continue;

                case "file":
                    if (args.Length < 2) return Fail("log file on/off");
                    SetBool("Log.File", ParseOnOff(args[1]), "Log.File");
                    return CommandResult.Continue;

                case "ui":
                    if (args.Length < 2) return Fail("log ui on/off");
                    SetBool("Log.Ui", ParseOnOff(args[1]), "Log.Ui");
                    return CommandResult.Continue;

                case "api":
                    if (args.Length < 2) return Fail("log api on/off");
                    SetBool("Log.Api", ParseOnOff(args[1]), "Log.Api");
                    return CommandResult.Continue;

                default:
                    SafeConsole.WriteLine("Usage: " + Help);
                    return CommandResult.Continue;
            }
        }

        /// <summary>
        /// The second argument of each Get call is the default passed for an unset key: true for
        /// Enabled and File, false for the rest, and Info for MinLevel.
        /// </summary>
        private static void Show()
        {
            SafeConsole.WriteLine("Log.Enabled   = " + DebugOptions.GetBool("Log.Enabled", true));
            SafeConsole.WriteLine("Log.MinLevel  = " + DebugOptions.GetString("Log.MinLevel", "Info"));
            SafeConsole.WriteLine("Log.Console   = " + DebugOptions.GetBool("Log.Console", false));
            SafeConsole.WriteLine("Log.File      = " + DebugOptions.GetBool("Log.File", true));
            SafeConsole.WriteLine("Log.Ui        = " + DebugOptions.GetBool("Log.Ui", false));
            SafeConsole.WriteLine("Log.Api       = " + DebugOptions.GetBool("Log.Api", false));
        }

        private static void SetBool(string key, bool val, string label)
        {
            DebugOptions.Set(key, val ? "true" : "false");
            SafeConsole.WriteLine(label + " = " + val);
        }

        /// <summary>
        /// Accepts on, true, 1, yes or y after trimming and lowercasing; anything else, null
        /// included, gives false.
        /// </summary>
        private static bool ParseOnOff(string s)
        {
            s = (s ?? "").Trim().ToLowerInvariant();
            return s == "on" || s == "true" || s == "1" || s == "yes" || s == "y";
        }

        /// <summary>
        /// Maps aliases to one spelling: warning becomes Warn, crit becomes Critical, and unknown
        /// or empty input becomes Info.
        /// </summary>
        private static string NormalizeLevel(string s)
        {
            s = (s ?? "").Trim().ToLowerInvariant();
            switch (s)
            {
                case "trace": return "Trace";
                case "debug": return "Debug";
                case "info": return "Info";
                case "warn":
                case "warning": return "Warn";
                case "error": return "Error";
                case "critical":
                case "crit": return "Critical";
                default: return "Info";
            }
        }

        /// <summary>
        /// Prints the expected usage and returns Continue, like every other path in this command.
        /// </summary>
        private static CommandResult Fail(string usage)
        {
            SafeConsole.WriteLine("Usage: " + usage);
            return CommandResult.Continue;
        }
    }
}
