/*
 * Writes a console line and swallows any exception the write throws.
 */
using System;

namespace AnalyseToolWpf.DebugTooling.Commands
{
    internal static class SafeConsole
    {
        public static void WriteLine(string text)
        {
            try { Console.WriteLine(text); } catch { }
        }
    }
}
