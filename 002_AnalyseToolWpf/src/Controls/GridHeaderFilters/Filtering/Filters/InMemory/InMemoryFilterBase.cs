/*
 * Adapts the untyped IsMatch to a typed per-row check that subclasses implement.
 */
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Filters.InMemory
{
    public abstract class InMemoryFilterBase<TEditor, TItem> : GridFilterBase<TEditor>
        where TEditor : class, IFilterEditor
    {
        protected abstract bool IsMatchTyped(TItem item);

        protected InMemoryFilterBase(TEditor editor) : base(editor) { }

        public override bool IsMatch(object item)
        {
            // Inactive filters and items of another type pass through, so a filter never hides
            // rows it cannot judge.
            if (!IsActive) return true;
            if (item is not TItem typed) return true;
            return IsMatchTyped(typed);
        }
    }
}
