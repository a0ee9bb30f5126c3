using System.Collections.Generic;
using System.Text;

namespace AnalyseToolWpf.DebugTooling
{
    /// <summary>
    /// Splits a console line into words at white space; text in double quotes stays one word
    /// (without the quotes), so 'set Log.Dir "C:\My Logs"' gives three words.
    /// </summary>
    internal static class CommandLineTokenizer
    {
        public static IEnumerable<string> Split(string line)
        {
            var current = new StringBuilder();
            bool inQuotes = false, hasToken = false;

            foreach (char c in line ?? string.Empty)
            {
                if (c == '"')
                {
                    inQuotes = !inQuotes;
                    hasToken = true;
                }
                else if (char.IsWhiteSpace(c) && !inQuotes)
                {
                    if (hasToken) yield return current.ToString();
                    current.Clear();
                    hasToken = false;
                }
                else
                {
                    current.Append(c);
                    hasToken = true;
                }
            }

            if (hasToken) yield return current.ToString();
        }
    }
}
