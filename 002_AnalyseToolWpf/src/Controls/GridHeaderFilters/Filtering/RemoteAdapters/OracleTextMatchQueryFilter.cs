/*
 * Builds one parameterized Oracle WHERE fragment for a text column. Equals and NotEquals compare
 * directly, the other modes use a LIKE pattern, and case-insensitive matching wraps both the
 * column and the parameter in UPPER.
 */
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.RemoteAdapters;

public sealed class OracleTextMatchQueryFilter : QueryFilter
{
    public string SrcText { get; set; } = "";
    public TextMatchMode MatchMode { get; set; } = TextMatchMode.Contains;
    public bool CaseSensitive { get; set; }

    public override (string clause, Oracle.ManagedDataAccess.Client.OracleParameter) GetWhere(int parmIndex)
    {
        if (string.IsNullOrWhiteSpace(SrcText)) return (null, null);

        var name = $":p{parmIndex}";
        var val = SrcText;

        // SrcText is used untrimmed here, so trailing spaces take part in the comparison.
        if (MatchMode is TextMatchMode.Equals or TextMatchMode.NotEquals)
        {
            var op = MatchMode == TextMatchMode.Equals ? "=" : "<>";
            var expr = CaseSensitive ? Column : $"UPPER({Column})";
            var param = CaseSensitive ? name : $"UPPER({name})";
            return ($"{expr} {op} {param}", new Oracle.ManagedDataAccess.Client.OracleParameter(name, val));
        }

        // Contains / StartsWith / EndsWith: build a SQL LIKE pattern (with ESCAPE '\')
        string core = EscapeLike(val);
        // For "ab", StartsWith gives "ab%", EndsWith gives "%ab", and every other mode gets the
        // Contains form "%ab%".
        string like = MatchMode switch
        {
            TextMatchMode.StartsWith => core + "%",
            TextMatchMode.EndsWith => "%" + core,
            _ => "%" + core + "%"
        };

        var left = CaseSensitive ? Column : $"UPPER({Column})";
        var right = CaseSensitive ? name : $"UPPER({name})";
        var clause = $"{left} LIKE {right} ESCAPE '\\'";

        return (clause, new Oracle.ManagedDataAccess.Client.OracleParameter(name, like));
    }

    /// <summary>
    /// Backslash is doubled first so that the backslashes added for % and _ are not doubled again;
    /// "5%_x" becomes "5\%\_x".
    /// </summary>
    private static string EscapeLike(string input) =>
       input == null ? "" : input.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_");
}
