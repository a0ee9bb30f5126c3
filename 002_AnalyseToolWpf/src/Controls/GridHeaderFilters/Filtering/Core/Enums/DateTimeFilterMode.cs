/*
 * Declares the two date filter modes: an exact value or a range.
 */
using System;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums
{
    public enum DateTimeFilterMode
    {
        Exact,
        Range
    }
}
