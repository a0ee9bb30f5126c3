/*
 * Contract for a set of keyed filters bound to an ICollectionView: lookup by key, refresh, and
 * clearing all filters through a method or a command. It also holds one active sort, and changes
 * to that sort raise SortChanged with the key and order.
 */
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums;
using System.ComponentModel;
using System.Windows.Input;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core
{
    public interface IGridFilterSet
    {
        event System.Action<string, OrderType>? SortChanged;

        bool HasActiveSort { get; }
        string? ActiveSortKey { get; }
        OrderType ActiveOrder { get; }

        bool TryGetFilter(string key, out IGridFilter filter);
        void AttachToView(ICollectionView view);
        void Refresh();
        void SetSort(string key, OrderType order, string sortMemberPath);
        void ClearAllFilters(bool refreshAfter = true);
        ICommand ClearAllCommand { get; }
    }
}
