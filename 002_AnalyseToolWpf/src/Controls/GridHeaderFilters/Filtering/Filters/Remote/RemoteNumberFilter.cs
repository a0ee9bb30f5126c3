/*
 * Builds a query filter for a database column from a NumberFilterEditor's applied mode, number and
 * text.
 */
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Editors;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.RemoteAdapters;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Filters.Remote
{
    public sealed class RemoteNumberFilter : RemoteFilterBase<NumberFilterEditor>
    {
        public RemoteNumberFilter() : base(new NumberFilterEditor()) { }

        public override QueryFilter CreateQueryFilter(string dbColumn)
        {
            // Returns null when the filter is inactive, so the column adds no condition. Otherwise
            // the number and the text are both passed along, whatever the mode.
            if (!IsActive) return null;

            return new OracleNumberQueryFilter
            {
                Column = dbColumn,
                Mode = EditorVm.AppliedMode,
                NumberValue = EditorVm.AppliedValue,
                TextValue = EditorVm.AppliedText
            };
        }
    }
}
