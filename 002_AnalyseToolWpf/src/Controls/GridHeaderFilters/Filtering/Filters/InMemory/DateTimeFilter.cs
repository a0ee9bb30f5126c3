/*
 * Matches rows against the applied state of a DateTimeFilterEditor, using a selector to read a
 * nullable timestamp from each row.
 */
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Editors;
using System;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Filters.InMemory
{
    public sealed class DateTimeFilter<TItem> : InMemoryFilterBase<DateTimeFilterEditor, TItem>
    {
        private readonly Func<TItem, DateTime?> _selector;

        public DateTimeFilter(Func<TItem, DateTime?> selector) : base(new DateTimeFilterEditor()) => _selector = selector ?? throw new ArgumentNullException(nameof(selector));

        protected override bool IsMatchTyped(TItem item)
        {
            var value = _selector(item);
            // Rows without a timestamp never match.
            if (!value.HasValue) return false;

            // Apply turns a date-only single value into a whole-day range, so this exact-tick
            // comparison is reached only when a time was given as well.
            if (!EditorVm.AppliedUseRange)
                return value.Value == EditorVm.AppliedFrom.Value;

            if (EditorVm.AppliedFrom.HasValue && value.Value < EditorVm.AppliedFrom.Value) return false;
            if (EditorVm.AppliedTo.HasValue && value.Value > EditorVm.AppliedTo.Value) return false;
            return true;
        }
    }
}
