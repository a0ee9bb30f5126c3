/*
 * Escapes LIKE wildcards so text matches literally. Backslash is doubled first so the escapes
 * added afterwards stay single: "50%_" becomes "50\%\_", and null becomes empty.
 */
namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Utils;

public static class OracleLike {
    public static string Escape(string input)
        => (input ?? "")
            .Replace("\\", "\\\\")
            .Replace("%", "\\%")
            .Replace("_", "\\_");
}
