/*
 * Checks a NumberFilterEditor's applied value and mode against an int that a selector reads from
 * each row. Comparison modes work on the numbers, and the other modes work on their
 * current-culture text.
 */
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Editors;
using System;
using System.Globalization;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Filters.InMemory
{
    public sealed class NumberFilter<TItem> : InMemoryFilterBase<NumberFilterEditor, TItem>
    {
        private readonly Func<TItem, int?> _selector;

        public NumberFilter(Func<TItem, int?> selector) : base(new NumberFilterEditor()) => _selector = selector ?? throw new ArgumentNullException(nameof(selector));

        protected override bool IsMatchTyped(TItem item)
        {
            if (!EditorVm.AppliedValue.HasValue) return true;

            var value = _selector(item);
            // Rows with no number are hidden whenever a value is applied.
            if (!value.HasValue) return false;

            var operandValue = EditorVm.AppliedValue.Value;
            var number = value.Value;
            // The default arm handles every mode not listed as a substring search. For example,
            // with AppliedText "23" the row value 1234 gives "1234", which contains "23" and
            // matches. StartsWith with "12" also matches it, but EndsWith with "12" does not.
            return EditorVm.AppliedMode switch
            {
                NumberMatchMode.Equals => number == operandValue,
                NumberMatchMode.NotEquals => number != operandValue,
                NumberMatchMode.Greater => number > operandValue,
                NumberMatchMode.GreaterOrEqual => number >= operandValue,
                NumberMatchMode.Less => number < operandValue,
                NumberMatchMode.LessOrEqual => number <= operandValue,
                NumberMatchMode.StartsWith => number.ToString(CultureInfo.CurrentCulture).StartsWith(EditorVm.AppliedText, StringComparison.CurrentCulture),
                NumberMatchMode.EndsWith => number.ToString(CultureInfo.CurrentCulture).EndsWith(EditorVm.AppliedText, StringComparison.CurrentCulture),
                _ => number.ToString(CultureInfo.CurrentCulture).IndexOf(EditorVm.AppliedText, StringComparison.CurrentCulture) >= 0
            };
        }
    }
}
