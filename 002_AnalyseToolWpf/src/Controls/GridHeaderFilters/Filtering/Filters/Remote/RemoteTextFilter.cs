/*
 * Builds a query filter for a database column from a TextFilterEditor's applied text, case
 * sensitivity and match mode.
 */
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Editors;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.RemoteAdapters;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Filters.Remote
{
    public sealed class RemoteTextFilter : RemoteFilterBase<TextFilterEditor>
    {
        public RemoteTextFilter() : base(new TextFilterEditor()) { }

        public override QueryFilter CreateQueryFilter(string dbColumn)
        {
            // An inactive filter returns null, which leaves the column out of the query. Otherwise
            // the applied values are passed through unchanged.
            if (!IsActive) return null;

            return new OracleTextMatchQueryFilter
            {
                Column = dbColumn,
                SrcText = EditorVm.AppliedText,
                CaseSensitive = EditorVm.AppliedCaseSensitive,
                MatchMode = EditorVm.AppliedMatchMode
            };
        }
    }
}
