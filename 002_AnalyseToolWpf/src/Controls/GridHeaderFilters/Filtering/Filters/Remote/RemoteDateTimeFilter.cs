/*
 * Turns a DateTimeFilterEditor's applied bounds into a query filter for a database column instead
 * of matching rows in memory. A single point becomes an Exact filter. A range with both bounds
 * becomes an AND group of two one-sided filters, and a range with one bound becomes a single Range
 * filter.
 */
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Editors;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.RemoteAdapters;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Filters.Remote
{
    public sealed class RemoteDateTimeFilter : RemoteFilterBase<DateTimeFilterEditor>
    {
        public RemoteDateTimeFilter() : base(new DateTimeFilterEditor()) { }

        public override QueryFilter CreateQueryFilter(string dbColumn)
        {
            // Null means this column adds no condition.
            if (!IsActive) return null;

            var from = EditorVm.AppliedFrom;
            var to = EditorVm.AppliedTo;

            // The editor sets a single point only for a date with a time, so only From is used
            // here.
            if (!EditorVm.AppliedUseRange)
            {
                return new OracleDateTimeQueryFilter
                {
                    Column = dbColumn,
                    Mode = Core.Enums.DateTimeFilterMode.Exact,
                    From = from
                };
            }

            var hasFrom = from.HasValue;
            var hasTo = to.HasValue;

            // A date-only single value also arrives here, because the editor expands it into a
            // whole-day range with both bounds.
            if (hasFrom && hasTo)
            {
                var group = new QueryFilterGroup();

                var filters = new System.Collections.Generic.List<QueryFilter>
                {
                    new OracleDateTimeQueryFilter
                    {
                        Column = dbColumn,
                        Mode = Core.Enums.DateTimeFilterMode.Range,
                        From = from,
                        To = null
                    },
                    new OracleDateTimeQueryFilter
                    {
                        Column = dbColumn,
                        Mode = Core.Enums.DateTimeFilterMode.Range,
                        From = null,
                        To = to
                    }
                };

                group.UseOr = false;
                group.SeparatedWhere = true;
                group.Filters = filters.ToArray();

                return group;
            }

            return new OracleDateTimeQueryFilter
            {
                Column = dbColumn,
                Mode = Core.Enums.DateTimeFilterMode.Range,
                From = from,
                To = to
            };
        }
    }
}
