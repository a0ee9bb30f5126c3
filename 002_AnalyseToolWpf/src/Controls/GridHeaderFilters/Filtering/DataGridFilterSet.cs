/*
 * Keeps named header filters and one active sort for a grid view over in-memory rows. Filters are
 * registered by key; a property change on any of them re-raises AnyActiveFilters and the clear-all
 * command's can-execute. AttachToView installs a view filter that asks every registered filter
 * about each row, then applies the current sort. SetSort may therefore come before or after
 * attaching; the sort reaches the view only once one is attached, and SortChanged reports every
 * SetSort.
 */
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Filters.InMemory;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Sorting;
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering;

/// <summary>
/// Header filters and sort of a grid whose rows are already in memory: the registered filters
/// filter the attached view and the active sort orders it. Keys marked with EnableNaturalSort sort
/// text naturally ("pos2" before "pos10").
/// </summary>
public sealed class DataGridFilterSet<T> : ViewModelBase, IGridFilterSet
{
    /// <summary>
    /// Keys compare ignoring case, so "Name" and "name" address the same filter; registering a key
    /// again replaces its filter.
    /// </summary>
    private readonly Dictionary<string, IGridFilter> _filters = new(StringComparer.OrdinalIgnoreCase);
    private readonly HashSet<string> _naturalSortKeys = new(StringComparer.OrdinalIgnoreCase);
    private readonly RelayCommand _clearAllCmd;
    private ICollectionView _view;
    private string _activeKey;
    private string _activeSortPath;
    private OrderType _activeOrder = OrderType.None;

    public event Action<string, OrderType> SortChanged;

    public DataGridFilterSet()
    {
        // Clear-all can run only while some filter is active; Register's handler and
        // ClearAllFilters raise CanExecuteChanged so buttons follow that.
        _clearAllCmd = new RelayCommand(_ => ClearAllFilters(), _ => AnyActiveFilters);
    }

    public bool HasActiveSort => _activeOrder != OrderType.None && !string.IsNullOrWhiteSpace(_activeKey);
    public string ActiveSortKey => _activeKey;
    public OrderType ActiveOrder => _activeOrder;
    public bool AnyActiveFilters => _filters.Values.Any(f => f.IsActive);
    public ICommand ClearAllCommand => _clearAllCmd;

    public void RegisterText(string key, Func<T, string> selector) => Register(key, new TextStringFilter<T>(selector));

    public void RegisterDateTime(string key, Func<T, DateTime?> selector) => Register(key, new DateTimeFilter<T>(selector));

    public void EnableNaturalSort(string key) => _naturalSortKeys.Add(key);

    private void Register(string key, IGridFilter filter)
    {
        _filters[key] = filter;
        filter.PropertyChanged += (_, _) =>
        {
            OnPropertyChanged(nameof(AnyActiveFilters));
            _clearAllCmd.RaiseCanExecuteChanged();
        };
    }

    public bool TryGetFilter(string key, out IGridFilter filter) => _filters.TryGetValue(key, out filter);

    /// <summary>A row is shown when every filter lets it through.</summary>
    public void AttachToView(ICollectionView view)
    {
        _view = view;
        // The lambda reads the dictionary on every check, so filters registered after attaching
        // take part too; with none registered, All is true and every row shows.
        _view.Filter = item => _filters.Values.All(f => f.IsMatch(item));
        ApplySort();
    }

    public void Refresh() => _view?.Refresh();

    public void SetSort(string key, OrderType order, string sortMemberPath)
    {
        // Order None drops the key, so HasActiveSort turns false and ApplySort leaves the view
        // unsorted, while the path is still stored.
        _activeKey = order == OrderType.None ? null : key;
        _activeOrder = order;
        _activeSortPath = sortMemberPath;
        ApplySort();
        SortChanged?.Invoke(_activeKey, _activeOrder);
    }

    /// <summary>Natural text order for the keys that ask for it, the values' own order otherwise.</summary>
    private void ApplySort()
    {
        if (_view == null) return;
        // DeferRefresh holds back the view's refresh until the using block ends, also on the early
        // return, so clearing and re-adding sort causes one refresh.
        using (_view.DeferRefresh())
        {
            _view.SortDescriptions.Clear();
            // A previous natural sort lives in CustomSort rather than in SortDescriptions, so it
            // is reset separately.
            if (_view is ListCollectionView list) list.CustomSort = null;
            if (!HasActiveSort || string.IsNullOrWhiteSpace(_activeSortPath)) return;

            bool descending = _activeOrder == OrderType.Descending;
            // Natural order needs a ListCollectionView; any other view falls back to a plain
            // SortDescription on the same path.
            if (_naturalSortKeys.Contains(_activeKey) && _view is ListCollectionView listView)
                listView.CustomSort = new ItemPropertyComparer(_activeSortPath, descending);
            else
                _view.SortDescriptions.Add(new SortDescription(_activeSortPath, descending ? ListSortDirection.Descending : ListSortDirection.Ascending));
        }
    }

    public void ClearAllFilters(bool refreshAfter = true)
    {
        foreach (var filter in _filters.Values) filter.Clear();
        // With refreshAfter false the view keeps showing the old rows until the next Refresh.
        if (refreshAfter) Refresh();
        OnPropertyChanged(nameof(AnyActiveFilters));
        _clearAllCmd.RaiseCanExecuteChanged();
    }
}
