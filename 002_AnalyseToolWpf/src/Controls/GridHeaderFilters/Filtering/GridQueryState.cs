using System.Collections.Generic;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering;

/// <summary>
/// Aggregated grid state, so that other components only need to react
/// to a single object.
/// </summary>
public sealed record GridQueryState(
    IReadOnlyList<GridFilterClause> Filters,
    IReadOnlyList<GridSortClause> Sorts);
