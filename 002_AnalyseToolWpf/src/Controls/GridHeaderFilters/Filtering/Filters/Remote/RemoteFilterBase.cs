using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Filters.Remote
{
    public abstract class RemoteFilterBase<TEditor> : GridFilterBase<TEditor>, IQueryFilterFactory
        where TEditor : class, IFilterEditor
    {
        public abstract QueryFilter CreateQueryFilter(string dbColumn);

        /// <summary>
        /// A remote filter is a server-side query filter, never applied
        /// client-side, so every in-memory item matches.
        /// </summary>
        public sealed override bool IsMatch(object item) => true;

        protected RemoteFilterBase(TEditor editor) : base(editor) { }
    }
}
