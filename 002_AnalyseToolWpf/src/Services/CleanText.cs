using System;
using System.Linq;

namespace AnalyseToolWpf.Services;

/// <summary>
/// Clean strips trailing whitespace from every line and drops blank lines at both ends; inner blank
/// lines stay.
/// </summary>
public static class CleanText
{
    /// <summary>
    /// Cleaning of string, remove the top empty new line, and remove the bottom empty new lines
    /// </summary>
    public static string Clean(this string text)
    {
        // Null and empty both give an empty string.
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }

        // "\r\n" is listed before "\n" and "\r" so Windows line ends split once and give no extra
        // empty lines.
        var lines = text.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None)
                        .Select(line => line.TrimEnd())
                        .ToList();

        // Remove the whole empty lines from begin
        while (lines.Count > 0 && string.IsNullOrWhiteSpace(lines.First()))
            lines.RemoveAt(0);

        // Remove the whole empty lines from end
        while (lines.Count > 0 && string.IsNullOrWhiteSpace(lines.Last()))
            lines.RemoveAt(lines.Count - 1);

        // Output always uses Environment.NewLine, whatever line ends the input had.
        return string.Join(Environment.NewLine, lines);
    }

    /// <summary>
    /// Cleaning of string, remove the top empty new line, and remove the bottom empty new lines like in Clean()
    /// </summary>
    /// <param name="text">Cleaning text</param>
    /// <param name="separator">Separator, what split the string to lines</param>
    /// <returns>Cleaned string</returns>
    /// <exception cref="ArgumentNullException"></exception>
    public static string Clean(this string text, string[] separator)
    {
        if (separator == null)
            throw new ArgumentNullException(nameof(separator));

        // With no separators the text is returned unchanged, not trimmed.
        if (separator.Length == 0)
            return text;

        if (string.IsNullOrEmpty(text))
            return string.Empty;

        var lines = text.Split(separator, StringSplitOptions.None)
                        .Select(line => line.TrimEnd())
                        .ToList();

        while (lines.Count > 0 && string.IsNullOrWhiteSpace(lines.First()))
            lines.RemoveAt(0);

        while (lines.Count > 0 && string.IsNullOrWhiteSpace(lines.Last()))
            lines.RemoveAt(lines.Count - 1);

        return string.Join(Environment.NewLine, lines);
    }
}
