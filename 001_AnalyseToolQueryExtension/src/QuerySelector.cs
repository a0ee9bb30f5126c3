/*
 * Reads SQL text embedded as assembly resources under the
 * AnalyseToolQueryExtension.Resources.Queries prefix. The out-parameter Get loads a whole file,
 * and the other two overloads build on it. One returns the whole file with placeholder keys
 * replaced. The other takes out the block between "-- BLS name" and "-- BLE", drops its semicolons
 * and then replaces the keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Text.RegularExpressions;

namespace AnalyseToolQueryExtension
{
    public static class QuerySelector
    {
        public static void Get(string query, out string data)
        {
            if (string.IsNullOrEmpty(query))
            {
                data = null;
                return;
            }
            else
            {
                // Every ".sql" is removed, so "Foo" and "Foo.sql" both resolve to the resource
                // ending in ".Foo.sql".
                query = query.Replace(".sql", "");

                var resourceName = $"AnalyseToolQueryExtension.Resources.Queries.{query}.sql";

                var assembly = Assembly.GetExecutingAssembly();

                using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                {
                    // A missing resource is reported on the console and gives null; nothing is
                    // thrown.
                    if (stream == null)
                    {
                        Console.WriteLine(String.Format("Resource not found! Time : {0} | File : {1} | Query : {2}", DateTime.Now, resourceName, query));

                        data = null;
                        return;
                    }
                    else
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            string result = reader.ReadToEnd();

                            data = result;
                        }
                    }
                }
            }
        }


        public static string Get(string query, Dictionary<string, string> properties = null, bool useStringSeparator = true)
        {
            if (string.IsNullOrEmpty(query))
            {
                return null;
            }

            Get(query, out var data);

            if (properties != null && properties.Count > 0)
            {
                // Keys are replaced one after another as plain text, so replacement order can
                // matter when keys overlap. By default each value is wrapped in single quotes,
                // with its own quotes doubled; for example, a'b becomes 'a''b'.
                properties.Keys.ToList().ForEach
                    (
                        ps =>
                        {
                            data = data?.Replace(ps, useStringSeparator ? $"'{properties[ps]?.Replace("'", "''")}'" : properties[ps]);
                        }
                    );
            }

            return data;
        }

        public static string Get(string query, string blockName, Dictionary<string, string> properties = null, bool useStringSeparator = true, bool throws = true)
        {
            string outStr;

            if (string.IsNullOrEmpty(query))
            {
                return null;
            }

            string queries;
            Get(query, out queries);

            // The block name is placed into the pattern unescaped, and the lazy match takes the
            // text up to the first "-- BLE" after it. Case is ignored.
            string pattern = $@"-- BLS\s*{blockName}\s*([\s\S]*?)-- BLE";

            var regex = new Regex(pattern, RegexOptions.IgnoreCase);

            // When the resource is missing, the empty string fails to match and the exception
            // below is thrown.
            var match = regex.Match(queries ?? string.Empty);

            // A missing block always throws; callers that pass throws: true rely on that.
            if (!match.Success)
                throw new Exception($"Lekérdezés '{blockName}' nem található.");

            // group[1] a blokk belső szövege
            outStr = match.Groups[1].Value.Trim().Replace(";", "");

            // Semicolons are stripped before this step, so any semicolons inside the replacement
            // values are kept.
            if (properties != null && properties.Count > 0)
            {
                properties.Keys.ToList().ForEach
                    (
                        ps =>
                        {
                            outStr = outStr.Replace(ps, useStringSeparator ? $"'{properties[ps]?.Replace("'", "''")}'" : properties[ps]);
                        }
                    );
            }

            return outStr;
        }

        public static List<string> QueryNames()
        {
            var assembly = Assembly.GetExecutingAssembly();

            var resourceNames = assembly.GetManifestResourceNames();

            // These are full resource names, with the prefix and ".sql" suffix, not the short
            // names that Get accepts.
            return resourceNames
                   .Where(r => r.StartsWith("AnalyseToolQueryExtension.Resources.Queries") && r.EndsWith(".sql"))
                   .ToList();
        }
    }
}
