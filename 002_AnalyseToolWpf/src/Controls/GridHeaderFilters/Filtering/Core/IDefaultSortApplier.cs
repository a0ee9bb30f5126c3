/*
 * Contract for applying an initial sort by key, direction and sort member path.
 */
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core
{
    public interface IDefaultSortApplier
    {
        void ApplyDefaultSort(string key, OrderType order, string sortMemberPath);
    }
}
