/*
 * Maps profile names, matched ignoring case, to actions that write fixed sets of logging options
 * into DebugOptions. A profile overwrites only the keys it names and leaves all others as they
 * were, so profiles applied one after another layer on each other. The two query profiles first
 * run the "dev" action and then overwrite its query keys.
 */
using System;
using System.Collections.Generic;

namespace AnalyseToolWpf.DebugTooling
{
    internal static class DebugProfiles
    {
        /// <summary>
        /// The actions only run after the dictionary has been built and assigned, so the
        /// _profiles["dev"] lookups inside them find the dev entry.
        /// </summary>
        static readonly Dictionary<string, Action> _profiles =
            new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase)
            {
                ["dev"] = () =>
                {
                    // Fejlesztés: konzol be, log be, minden fontos info
                    DebugOptions.Set("KeepConsole", "true");
                    DebugOptions.Set("Log.Enabled", "true");
                    DebugOptions.Set("Log.Console", "true");
                    DebugOptions.Set("Log.File", "true");
                    DebugOptions.Set("Log.MinLevel", "Debug");

                    // Fontos categóriák
                    DebugOptions.Set("Log.Ui", "true");
                    DebugOptions.Set("Log.Api", "true");

                    DebugOptions.Set("Log.Query", "true");
                    DebugOptions.Set("Log.Query.Mes", "false");
                    DebugOptions.Set("Log.Query.Pa", "false");

                    // ne zúzzuk meg a log-ot extra részletekkel
                    DebugOptions.Set("Log.Query.Mes.Detail", "Basic");
                    DebugOptions.Set("Log.Query.Pa.Detail", "Basic");
                },

                ["dev-query-timing"] = () =>
                {
                    // After this step, Log.Query.Mes and Log.Query.Pa are "true" with detail
                    // "Timing". Every other key keeps the value dev gave it, such as Log.MinLevel
                    // "Debug" and Log.Query "true".
                    _profiles["dev"].Invoke();
                    DebugOptions.Set("Log.Query.Mes", "true");
                    DebugOptions.Set("Log.Query.Pa", "true");
                    DebugOptions.Set("Log.Query.Mes.Detail", "Timing");
                    DebugOptions.Set("Log.Query.Pa.Detail", "Timing");
                },

                ["dev-query-sql"] = () =>
                {
                    // Same layering as the timing profile, but with detail "Sql" and
                    // Log.Query.MaxSqlLen "2000", which is also the default LogBootstrap uses when
                    // that key is absent.
                    _profiles["dev"].Invoke();
                    DebugOptions.Set("Log.Query.Mes", "true");
                    DebugOptions.Set("Log.Query.Pa", "true");
                    DebugOptions.Set("Log.Query.Mes.Detail", "Sql");
                    DebugOptions.Set("Log.Query.Pa.Detail", "Sql");
                    DebugOptions.Set("Log.Query.MaxSqlLen", "2000");
                },

                ["silent"] = () =>
                {
                    // Csak mentsen, ne zajongjon
                    DebugOptions.Set("KeepConsole", "false");
                    // Turns console output off and keeps file logging at Info. silent does not set
                    // Log.Query or the detail keys, so after "dev" then "silent", Log.Query stays
                    // "true" from dev.
                    DebugOptions.Set("Log.Enabled", "true");
                    DebugOptions.Set("Log.Console", "false");
                    DebugOptions.Set("Log.File", "true");
                    DebugOptions.Set("Log.MinLevel", "Info");
                    DebugOptions.Set("Log.Ui", "true");
                    DebugOptions.Set("Log.Api", "true");
                    DebugOptions.Set("Log.Query.Mes", "false");
                    DebugOptions.Set("Log.Query.Pa", "false");
                },

                ["api-debug"] = () =>
                {
                    // Sets no query keys at all and turns UI logging off, so query settings from
                    // an earlier profile remain.
                    DebugOptions.Set("KeepConsole", "true");
                    DebugOptions.Set("Log.Enabled", "true");
                    DebugOptions.Set("Log.Console", "true");
                    DebugOptions.Set("Log.File", "true");
                    DebugOptions.Set("Log.MinLevel", "Debug");

                    DebugOptions.Set("Log.Api", "true");
                    DebugOptions.Set("Log.Ui", "false");
                },

                ["ui-debug"] = () =>
                {
                    // Matches api-debug except that UI logging is on and API logging is off.
                    DebugOptions.Set("KeepConsole", "true");
                    DebugOptions.Set("Log.Enabled", "true");
                    DebugOptions.Set("Log.Console", "true");
                    DebugOptions.Set("Log.File", "true");
                    DebugOptions.Set("Log.MinLevel", "Debug");

                    DebugOptions.Set("Log.Ui", "true");
                    DebugOptions.Set("Log.Api", "false");
                },
            };

        /// <summary>
        /// Yields the profile names in the dictionary's own enumeration order.
        /// </summary>
        public static IEnumerable<string> Names => _profiles.Keys;

        public static bool Apply(string name)
        {
            // Blank or unknown names return false with no option changed. The name is trimmed, so
            // " Dev " runs the dev profile.
            if (string.IsNullOrWhiteSpace(name)) return false;
            if (!_profiles.TryGetValue(name.Trim(), out var fn)) return false;

            fn();
            return true;
        }
    }
}
