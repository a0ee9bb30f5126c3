/*
 * Holds the debug tool's settings as one process-wide map from string keys to string values, with
 * keys matched ignoring case. Typed readers parse the stored string on every call. Command-line
 * parsing, profiles, console commands and storage all write here, and storage can copy or replace
 * the whole map.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace AnalyseToolWpf.DebugTooling
{
    public static class DebugOptions
    {
        static readonly object _lock = new object();
        static readonly Dictionary<string, string> _values =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public static bool DebugToolMode { get; internal set; } = false;
        public static bool DebugToolInitialized { get; set; } = false;
        /// <summary>
        /// Exposes the live map itself rather than a copy, so readers see later changes.
        /// </summary>
        public static IReadOnlyDictionary<string, string> Values => _values;

        public static void Set(string key, string value)
        {
            // Blank keys are dropped, keys are trimmed and null values become empty strings. That
            // way " Log.Ui " and "log.ui" reach the same entry, while Remove and TryGet use the
            // key as given, without trimming.
            if (string.IsNullOrWhiteSpace(key)) return;
            _values[key.Trim()] = value ?? string.Empty;
        }

        public static bool Remove(string key) => _values.Remove(key);

        public static bool TryGet(string key, out string value) => _values.TryGetValue(key, out value);

        public static string GetString(string key, string fallback = "") => TryGet(key, out var v) ? v : fallback;

        /// <summary>
        /// bool.TryParse first accepts "True" or "false" in any case; failing that, the trimmed
        /// lowercase text is matched against the short words below. For example, "Yes " gives true,
        /// "0" gives false and "maybe" gives the fallback.
        /// </summary>
        public static bool GetBool(string key, bool fallback = false)
        {
            if (!_values.TryGetValue(key, out var v)) return fallback;

            if (bool.TryParse(v, out var b)) return b;

            v = v.Trim().ToLowerInvariant();
            if (v == "1" || v == "yes" || v == "y" || v == "on" || v == "true") return true;
            if (v == "0" || v == "no" || v == "n" || v == "off" || v == "false") return false;

            return fallback;
        }

        public static int GetInt(string key, int fallback = 0)
        {
            if (!_values.TryGetValue(key, out var v)) return fallback;
            // Parsing uses the invariant culture, so "2000" and "-5" parse, while "2,000" or "2k"
            // give the fallback.
            return int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : fallback;
        }
        public static void Toggle(string key, bool defaultIfMissing = false)
        {
            // A missing key with defaultIfMissing false reads as false and is stored as "True",
            // the form bool.ToString produces, which GetBool reads back.
            var cur = GetBool(key, defaultIfMissing);
            Set(key, (!cur).ToString());
        }
        public static IReadOnlyDictionary<string, string> Snapshot()
        {
            lock (_lock) return new Dictionary<string, string>(_values, StringComparer.OrdinalIgnoreCase);
        }

        public static void ReplaceAll(IDictionary<string, string> values)
        {
            lock (_lock)
            {
                // The map is cleared before the null check, so passing null empties every option.
                _values.Clear();
                if (values == null) return;
                foreach (var kv in values) _values[kv.Key] = kv.Value ?? "";
            }
        }
        public static void Clear() => _values.Clear();
    }
}
