/*
 * Turns a date column filter into one parameterized Oracle WHERE fragment. Exact mode compares the
 * column with From, and interval mode emits a single lower or upper bound.
 */
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums;
using System;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.RemoteAdapters;

public sealed class OracleDateTimeQueryFilter : QueryFilter
{
    public DateTimeFilterMode Mode { get; set; } = DateTimeFilterMode.Exact;
    public DateTime? From { get; set; }
    public DateTime? To { get; set; }

    public override (string clause, Oracle.ManagedDataAccess.Client.OracleParameter) GetWhere(int parmIndex)
    {
        if (Mode == DateTimeFilterMode.Exact)
        {
            if (!From.HasValue) return (null, null);
            // The bind name comes from parmIndex, so index 3 yields ":p3" and the clause "COL =
            // :p3". To is ignored in this mode.
            var name = $":p{parmIndex}";
            return ($"{Column} = {name}", new Oracle.ManagedDataAccess.Client.OracleParameter(name, From.Value));
        }

        // Interval mode: only one bound can be carried by a single parameter
        if (From.HasValue && !To.HasValue)
        {
            var name = $":p{parmIndex}";
            return ($"{Column} >= {name}", new Oracle.ManagedDataAccess.Client.OracleParameter(name, From.Value));
        }
        if (!From.HasValue && To.HasValue)
        {
            var name = $":p{parmIndex}";
            return ($"{Column} <= {name}", new Oracle.ManagedDataAccess.Client.OracleParameter(name, To.Value));
        }
        // Reached when both bounds or neither bound is set, so interval mode yields no clause in
        // that case.
        return (null, null);
    }
}
