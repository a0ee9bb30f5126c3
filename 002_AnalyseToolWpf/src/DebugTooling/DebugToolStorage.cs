/*
 * Saves, loads, lists and deletes snapshots of DebugOptions as small JSON-shaped text files under
 * the user's application data folder. Each operation turns the given name into a file name through
 * MakeFileName, so the same name reaches the same file in save, load and delete. Serialize writes
 * one key-value pair per line, and Deserialize relies on that layout, reading line by line instead
 * of parsing general JSON. Loading replaces the whole option map rather than merging into it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace AnalyseToolWpf.DebugTooling
{
    internal static class DebugToolStorage
    {
        /// <summary>
        /// Used as the file name for a blank name and as the prefix for every other name.
        /// </summary>
        private const string DefaultName = "debugtool";

        // Hova mentünk: %AppData%\AnalyseTool\DebugStorage\debugtool.json
        public static string StorageFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                            "AnalyseTool", "DebugStorage");

        public static bool TrySave(string name, out string path)
        {
            // Folder creation sits outside the try, so an error there reaches the caller instead
            // of becoming false. The path is set before the try, so the caller learns the target
            // even when the write fails.
            Directory.CreateDirectory(StorageFolder);

            var fileName = MakeFileName(name);
            path = Path.Combine(StorageFolder, fileName);

            try
            {
                // Snapshot copies the map, and the copy is what gets serialized.
                var dict = DebugOptions.Snapshot();
                var json = Serialize(dict);
                File.WriteAllText(path, json, Encoding.UTF8);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool TryLoad(string name, out string path, out int count)
        {
            Directory.CreateDirectory(StorageFolder);

            var fileName = MakeFileName(name);
            path = Path.Combine(StorageFolder, fileName);

            count = 0;

            // A missing file returns false with count 0 and leaves the options unchanged.
            if (!File.Exists(path)) return false;

            try
            {
                var json = File.ReadAllText(path, Encoding.UTF8);
                var dict = Deserialize(json);

                // aktuális DebugOptions teljes lecserélése a mentett állapotra
                DebugOptions.ReplaceAll(dict);

                // A file with no parseable lines still counts as loaded: the options are cleared,
                // count is 0 and the result is true.
                count = dict.Count;
                return true;
            }
            catch
            {
                return false;
            }
        }



        public static IEnumerable<string> ListSaves()
        {
            // With no folder the sequence is empty.
            if (!Directory.Exists(StorageFolder)) yield break;

            // Lists the names that load and del take: the default file as "debugtool", others
            // without the "debugtool." that MakeFileName adds.
            foreach (var f in Directory.GetFiles(StorageFolder, "*.json"))
            {
                var n = Path.GetFileNameWithoutExtension(f);
                yield return n.StartsWith(DefaultName + ".", StringComparison.OrdinalIgnoreCase) ? n.Substring(DefaultName.Length + 1) : n;
            }
        }

        public static bool TryDelete(string name, out string path)
        {
            Directory.CreateDirectory(StorageFolder);

            var fileName = MakeFileName(name);
            path = Path.Combine(StorageFolder, fileName);

            // A missing file gives false; the catch below also gives false when the file exists
            // but File.Delete throws.
            if (!File.Exists(path)) return false;

            try
            {
                File.Delete(path);
                return true;
            }
            catch
            {
                return false;
            }
        }

        // --- helpers ---

        private static string MakeFileName(string name)
        {
            // null, "  " or "DebugTool" all give "debugtool.json", and "dev" gives
            // "debugtool.dev.json". The default-name check happens before sanitizing.
            var n = string.IsNullOrWhiteSpace(name) ? DefaultName : name.Trim();

            // az alap névvel ne legyen suffix
            if (string.Equals(n, DefaultName, StringComparison.OrdinalIgnoreCase))
                return DefaultName + ".json";

            n = Sanitize(n);
            return DefaultName + "." + n + ".json";
        }

        private static string Sanitize(string s)
        {
            var invalid = Path.GetInvalidFileNameChars();
            // Drops every character that is invalid in file names on the current platform. On
            // Windows "a:b" becomes "ab", and a name made only of such characters becomes
            // "unnamed".
            var clean = new string(s.Where(ch => !invalid.Contains(ch)).ToArray());

            // ne legyen üres
            clean = clean.Trim();
            return string.IsNullOrWhiteSpace(clean) ? "unnamed" : clean;
        }

        private static string Serialize(IReadOnlyDictionary<string, string> dict)
        {
            // Megjegyzés: nem akarunk JSON könyvtárat behúzni, ezért egyszerű JSON-szerű formát írunk.
            // Fájl “JSON” jellegű, de nem teljesen generikus.
            var sb = new StringBuilder();
            sb.Append("{\n");

            bool first = true;
            // Keys are sorted ignoring case, so the output order stays stable between saves. A
            // single option is written as {, then  "Log.Ui": "true", then }, each on its own line.
            foreach (var kv in dict.OrderBy(k => k.Key, StringComparer.OrdinalIgnoreCase))
            {
                // A comma goes before every pair except the first, so the last pair has no
                // trailing comma.
                if (!first) sb.Append(",\n");
                first = false;

                sb.Append("  \"")
               .Append(Escape(kv.Key))
               .Append("\": \"")
               .Append(Escape(kv.Value))
               .Append("\"");
            }

            sb.Append("\n}");
            return sb.ToString();
        }

        private static Dictionary<string, string> Deserialize(string json)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            if (string.IsNullOrWhiteSpace(json))
                return result;

            using (var sr = new StringReader(json))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    line = line.Trim();
                    // Skips the brace lines and any other line that does not begin with a quote.
                    if (!line.StartsWith("\"", StringComparison.Ordinal))
                        continue;

                    // formátum: "key": "value"
                    var keyEnd = line.IndexOf("\":", StringComparison.Ordinal);
                    // keyEnd is the first quote-colon pair, so the key is the text between the
                    // opening quote and that pair.
                    if (keyEnd < 0)
                        continue;

                    var keyStart = 1;
                    var key = Unescape(line.Substring(keyStart, keyEnd - keyStart));

                    // For the line "Log.Ui": "true", the rest is "true", including the trailing
                    // comma.
                    var rest = line.Substring(keyEnd + 2).Trim(); // után jön a value rész
                    if (!rest.StartsWith("\"", StringComparison.Ordinal))
                        continue;

                    // The value runs from just after its opening quote to the last quote on the
                    // line, so a trailing comma is left out. For "true", lastQuote is 5 and the
                    // value is true. When lastQuote is 0, only the opening quote exists.
                    var lastQuote = rest.LastIndexOf("\"", StringComparison.Ordinal);
                    if (lastQuote <= 0)
                        continue;

                    var value = Unescape(rest.Substring(1, lastQuote - 1));

                    // A repeated key, compared ignoring case, keeps the last value in the file.
                    result[key] = value;
                }
            }

            return result;
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, so the backslash added in front of a
        /// quote is not doubled again.
        /// </summary>
        private static string Escape(string s)
            => (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"");

        /// <summary>
        /// Escaped quotes are restored first and doubled backslashes after that, which reverses
        /// Escape for values Escape wrote.
        /// </summary>
        private static string Unescape(string s)
            => (s ?? "").Replace("\\\"", "\"").Replace("\\\\", "\\");
    }
}
