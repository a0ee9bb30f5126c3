/*
 * Matches rows by comparing a selected string to the applied text of a TextFilterEditor, following
 * its match mode and case-sensitivity setting.
 */
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Editors;
using System;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Filters.InMemory
{
    public sealed class TextStringFilter<TItem> : InMemoryFilterBase<TextFilterEditor, TItem>
    {
        private readonly Func<TItem, string> _selector;

        public TextStringFilter(Func<TItem, string> selector) : base(new TextFilterEditor()) => _selector = selector ?? throw new ArgumentNullException(nameof(selector));

        protected override bool IsMatchTyped(TItem item)
        {
            // Null row values and null applied text both become empty strings. An empty applied
            // text therefore makes StartsWith, EndsWith and the default substring arm match every
            // row, while Equals matches only empty or null values.
            var value = _selector(item) ?? "";
            var applied = EditorVm.AppliedText ?? "";
            var cmp = EditorVm.AppliedCaseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
            return EditorVm.AppliedMatchMode switch
            {
                TextMatchMode.Equals => string.Equals(value, applied, cmp),
                TextMatchMode.NotEquals => !string.Equals(value, applied, cmp),
                TextMatchMode.StartsWith => value.StartsWith(applied, cmp),
                TextMatchMode.EndsWith => value.EndsWith(applied, cmp),
                _ => value.IndexOf(applied, cmp) >= 0
            };
        }
    }
}
