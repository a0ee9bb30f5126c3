/*
 * Adds a Contains overload that takes a StringComparison and returns false instead of throwing
 * when the source is null.
 */
using System;

namespace AnalyseToolWpf.Workers;

public static class StringExtensions
{
    public static bool Contains(this string? source, string toCheck, StringComparison comp)
    {
        if (source == null) return false;
        return source.IndexOf(toCheck, comp) >= 0;
    }
}
