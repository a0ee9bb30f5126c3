/*
 * Reads startup arguments left to right and turns them into debug option changes through profile,
 * set, toggle, load and save switches, plus a compact -key=value form. Switch names match ignoring
 * case. Tokens taken as values are skipped by advancing the loop index, and anything unrecognised,
 * such as "-debugtool" or "-start", is passed over. Because each token acts in turn, later
 * arguments win: "-profile dev -set Log.Ui=false" leaves Log.Ui false, while a later -load
 * replaces everything set before it.
 */
using System;
using System.Linq;

namespace AnalyseToolWpf.DebugTooling
{
    internal static class DebugOptionsArgs
    {
        public static void Apply(string[] args)
        {
            if (args == null || args.Length == 0) return;

            for (int i = 0; i < args.Length; i++)
            {
                var a = args[i];

                if (string.IsNullOrWhiteSpace(a)) continue;

                // profile
                if (IsArg(a, "-profile"))
                {
                    // A profile name missing at the end of the arguments yields null and is
                    // skipped, and an unknown name changes nothing.
                    var p = ReadNextValue(args, ref i);
                    if (!string.IsNullOrWhiteSpace(p))
                        DebugProfiles.Apply(p);
                    continue;
                }

                // set
                if (IsArg(a, "-set"))
                {
                    var kv = ReadNextValue(args, ref i);
                    if (string.IsNullOrWhiteSpace(kv)) continue;

                    int idx = kv.IndexOf('=');
                    // The "=" must come after at least one character. "Log.Ui=true" splits into
                    // key "Log.Ui" and value "true", and "Log.Ui=" sets an empty value. A token
                    // that starts with "=" goes to the two-token branch instead.
                    if (idx > 0)
                    {
                        var key = kv.Substring(0, idx).Trim();
                        var val = kv.Substring(idx + 1);
                        if (!string.IsNullOrWhiteSpace(key))
                            DebugOptions.Set(key, val);
                    }
                    else
                    {
                        // -set key value
                        var key = kv.Trim();
                        // For "-set Log.Ui true" the following token becomes the value; when no
                        // token is left, the key is set to an empty string.
                        var val = ReadNextValue(args, ref i) ?? "";
                        if (!string.IsNullOrWhiteSpace(key))
                            DebugOptions.Set(key, val);
                    }
                    continue;
                }

                // toggle
                if (IsArg(a, "-toggle"))
                {
                    var key = ReadNextValue(args, ref i);
                    if (!string.IsNullOrWhiteSpace(key))
                        DebugOptions.Toggle(key, defaultIfMissing: false);
                    continue;
                }

                // load
                if (IsArg(a, "-load"))
                {
                    // opcionális név: ha a következő token nem kapcsoló, akkor azt használjuk
                    var maybeName = PeekOptionalName(args, i);
                    // PeekOptionalName does not advance i, so the index is moved past the name
                    // here. "-load -start" loads the default file and leaves "-start" in place.
                    if (maybeName != null) i++;

                    DebugToolStorage.TryLoad(maybeName, out _, out _);
                    continue;
                }

                // save
                if (IsArg(a, "-save"))
                {
                    var maybeName = PeekOptionalName(args, i);
                    // Saves the options built by the arguments before it, so "-set A=1 -save x"
                    // stores A in debugtool.x.json.
                    if (maybeName != null) i++;

                    DebugToolStorage.TrySave(maybeName, out var _);
                    continue;
                }

                // kompakt forma: -k=v  (ha vannak ilyenjeid)
                if (a.StartsWith("-", StringComparison.Ordinal) && a.Contains("="))
                {
                    // -Log.Ui=true
                    var core = a.Substring(1);
                    // For "-Log.Ui=true", core is "Log.Ui=true" and idx is 6, which gives key
                    // "Log.Ui" and value "true". For "-=x", idx is 0 and nothing is set.
                    var idx = core.IndexOf('=');
                    if (idx > 0)
                    {
                        var key = core.Substring(0, idx).Trim();
                        var val = core.Substring(idx + 1);
                        if (!string.IsNullOrWhiteSpace(key))
                            DebugOptions.Set(key, val);
                    }
                }
            }
        }

        private static bool IsArg(string a, string token) =>
            string.Equals(a, token, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Returns the following token, even one starting with "-", and moves i onto it so the loop
        /// does not read it again. At the last token it returns null and leaves i unchanged.
        /// </summary>
        private static string ReadNextValue(string[] args, ref int i)
        {
            if (args == null) return null;
            if (i + 1 >= args.Length) return null;
            i++;
            return args[i];
        }

        /// <summary>
        /// Returns the next token only when it is non-blank and does not start with "-", and never
        /// moves the index itself.
        /// </summary>
        private static string PeekOptionalName(string[] args, int i)
        {
            if (args == null) return null;
            if (i + 1 >= args.Length) return null;

            var next = args[i + 1];
            if (string.IsNullOrWhiteSpace(next)) return null;
            if (next.StartsWith("-", StringComparison.Ordinal)) return null;

            return next;
        }
    }
}
