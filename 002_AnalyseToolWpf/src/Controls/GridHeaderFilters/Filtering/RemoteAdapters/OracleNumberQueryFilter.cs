/*
 * Builds one parameterized Oracle WHERE fragment for a numeric column. Depending on Mode, it
 * either compares the column directly against NumberValue or runs a LIKE match on the column's
 * text form using TextValue.
 */
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Utils;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.RemoteAdapters;

public sealed class OracleNumberQueryFilter : QueryFilter
{
    public NumberMatchMode Mode { get; set; } = NumberMatchMode.Equals;

    // Szöveges esetben érvényes a TextValue, numerikusnál pedig a NumberValue
    public string TextValue { get; set; } = "";
    public int? NumberValue { get; set; }

    public override (string clause, Oracle.ManagedDataAccess.Client.OracleParameter) GetWhere(int parmIndex)
    {
        var name = $":p{parmIndex}";

        // Numerikus összehasonlítások
        if (Mode is NumberMatchMode.Equals
                 or NumberMatchMode.NotEquals
                 or NumberMatchMode.Greater
                 or NumberMatchMode.GreaterOrEqual
                 or NumberMatchMode.Less
                 or NumberMatchMode.LessOrEqual)
        {
            // Comparison modes need NumberValue; without it the filter contributes no clause, even
            // when TextValue is set.
            if (!NumberValue.HasValue) return (null, null);

            var op = Mode switch
            {
                NumberMatchMode.Equals => "=",
                NumberMatchMode.NotEquals => "<>",
                NumberMatchMode.Greater => ">",
                NumberMatchMode.GreaterOrEqual => ">=",
                NumberMatchMode.Less => "<",
                NumberMatchMode.LessOrEqual => "<=",
                _ => "="
            };

            // For example, GreaterOrEqual with NumberValue 10 and parmIndex 2 gives "COL >= :p2"
            // bound to 10.
            return ($"{Column} {op} {name}",
                    new Oracle.ManagedDataAccess.Client.OracleParameter(name, NumberValue.Value));
        }

        // Szöveges/ LIKE-os keresés
        if (string.IsNullOrWhiteSpace(TextValue)) return (null, null);

        // The text is trimmed before escaping, so " 12 " becomes "12". Every mode other than
        // StartsWith or EndsWith, Contains included, wraps it in % on both sides.
        var core = OracleLike.Escape(TextValue.Trim());
        var likeVal = Mode switch
        {
            NumberMatchMode.StartsWith => core + "%",
            NumberMatchMode.EndsWith => "%" + core,
            _ /* Contains */ => "%" + core + "%"
        };

        // TO_CHAR lets the number be matched as text, and ESCAPE declares the backslash as the
        // LIKE escape character.
        return ($"TO_CHAR({Column}) LIKE {name} ESCAPE '\\'",
                new Oracle.ManagedDataAccess.Client.OracleParameter(name, likeVal));
    }
}
