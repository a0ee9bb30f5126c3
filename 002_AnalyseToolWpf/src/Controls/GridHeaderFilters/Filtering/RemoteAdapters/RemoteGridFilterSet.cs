/*
 * Keeps per-column grid filters and one active sort for a server-side grid, and turns them into
 * query objects handed to ExecuteQueryAsync. The Register methods map each case-insensitive key to
 * a filter, a filter column and optionally a sort column, and they relay filter activity changes
 * to AnyActiveFilters and the clear command. SetSort, Refresh and ClearAllFilters all go through
 * RequestQuery. RequestQuery either runs a query at once or, while SuspendQueries is in effect,
 * remembers a single pending query that runs when the last suspension ends. Each run rebuilds the
 * filter list and the order from the current state.
 */
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Filters.Remote;
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.RemoteAdapters;

public sealed class RemoteGridFilterSet : ViewModelBase, IGridFilterSet, IDefaultSortApplier
{
    /// <summary>
    /// Keys compare ordinally ignoring case, so "Name" and "name" address the same entry in all
    /// three maps, and a later registration replaces an earlier one.
    /// </summary>
    private readonly Dictionary<string, IGridFilter> _filters = new(StringComparer.OrdinalIgnoreCase);

    // filterKey -> DB column (filtering)
    private readonly Dictionary<string, string> _filterDbColumn = new(StringComparer.OrdinalIgnoreCase);

    // filterKey -> DB sort column (sorting, can equal filter column or differ)
    private readonly Dictionary<string, string> _sortDbColumn = new(StringComparer.OrdinalIgnoreCase);

    // aktuális rendezési állapot (nincs „úszó”)
    private OrderType _activeOrder = OrderType.None;
    private readonly RelayCommand _clearAllCmd;

    // Esemény a header UI-nak (nok nyilak)
    public event Action<string, OrderType> SortChanged;
    public bool HasActiveSort => _activeOrder != OrderType.None && !string.IsNullOrWhiteSpace(_activeKey);

    public string ActiveSortKey => _activeKey;
    public OrderType ActiveOrder => _activeOrder;


    /// <summary>
    /// Receives the active filters and the order, which is null when no usable sort exists. If this
    /// is unset, queries are skipped.
    /// </summary>
    public Func<IReadOnlyList<QueryFilter>, QueryOrder, Task> ExecuteQueryAsync { get; set; }
    public Action<Exception> QueryErrorHandler { get; set; }

    public RemoteGridFilterSet()
    {
        // The clear command can run only while some filter is active, which is why registrations
        // and filter changes raise CanExecuteChanged.
        _clearAllCmd = new RelayCommand(_ => ClearAllFilters(), _ => AnyActiveFilters);
    }

    public void RegisterText(string key, string dbColumn, bool alsoSortable = true, string dbSortColumn = null)
    {
        var f = new RemoteTextFilter();
        _filters[key] = f;
        _filterDbColumn[key] = dbColumn;

        // With alsoSortable false no sort column is written, but a sort column set earlier for the
        // key by RegisterSort stays in place.
        if (alsoSortable) _sortDbColumn[key] = dbSortColumn ?? dbColumn;

        f.PropertyChanged += (_, e) =>
        {
            // An empty or null property name signals that all properties changed. The handler only
            // updates the active state and does not request a query.
            if (e.PropertyName == nameof(f.IsActive) || string.IsNullOrEmpty(e.PropertyName))
            {
                OnPropertyChanged(nameof(AnyActiveFilters));
                _clearAllCmd.RaiseCanExecuteChanged();
            }
        };

        // Raised here because the new filter changes the set that AnyActiveFilters scans.
        OnPropertyChanged(nameof(AnyActiveFilters));
        _clearAllCmd.RaiseCanExecuteChanged();
    }

    public void RegisterSort(string key, string dbSortColumn)
    {
        // sort only, no filter for this key
        _sortDbColumn[key] = dbSortColumn;
    }

    public void RegisterDateTime(string key, string dbColumn, bool alsoSortable = true, string dbSortColumn = null)
    {
        var f = new RemoteDateTimeFilter();
        _filters[key] = f;
        _filterDbColumn[key] = dbColumn;

        if (alsoSortable) _sortDbColumn[key] = dbSortColumn ?? dbColumn;

        f.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(f.IsActive) || string.IsNullOrEmpty(e.PropertyName))
            {
                OnPropertyChanged(nameof(AnyActiveFilters));
                _clearAllCmd.RaiseCanExecuteChanged();
            }
        };

        OnPropertyChanged(nameof(AnyActiveFilters));
        _clearAllCmd.RaiseCanExecuteChanged();
    }

    public void RegisterNumber(string key, string dbColumn, bool alsoSortable = true, string dbSortColumn = null)
    {
        var f = new RemoteNumberFilter();
        _filters[key] = f;
        _filterDbColumn[key] = dbColumn;

        if (alsoSortable) _sortDbColumn[key] = dbSortColumn ?? dbColumn;

        f.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(f.IsActive) || string.IsNullOrEmpty(e.PropertyName))
            {
                OnPropertyChanged(nameof(AnyActiveFilters));
                _clearAllCmd.RaiseCanExecuteChanged();
            }
        };

        OnPropertyChanged(nameof(AnyActiveFilters));
        _clearAllCmd.RaiseCanExecuteChanged();
    }

    public bool TryGetFilter(string key, out IGridFilter filter) => _filters.TryGetValue(key, out filter);

    public void AttachToView(ICollectionView view)
    {
        // SERVER-SIDE: irreleváns, mindig visszatérő objektumokat kapunk
        // Use Refresh() or ExecuteQueryAsync() for data refresh
    }

    /// <summary>
    /// Goes through RequestQuery, so a refresh during a suspension is deferred.
    /// </summary>
    public void Refresh() => RequestQuery();

    // ===== SORTolás kezelése (szerver oldal) =====

    // ÚSZÓ ACTIVE KEY – UI kontrollok hozzák/törlik
    private string _activeKey = null;

    public void SetSort(string key, OrderType order, string sortMemberPath)
    {
        // Clearing the sort raises SortChanged with a null key so listeners reset, then requests a
        // query without an order.
        if (order == OrderType.None)
        {
            _activeKey = null;
            _activeOrder = OrderType.None;
            SortChanged?.Invoke(null, OrderType.None);
            RequestQuery();
        }
        else
        {
            // A non-None order with a blank key still leaves HasActiveSort false, so the query
            // runs unsorted.
            _activeKey = key;
            _activeOrder = order;
            SortChanged?.Invoke(_activeKey, _activeOrder);
            RequestQuery();
        }
    }

    // ===== Query pipeline (batching) =====

    private int _suspendQueryDepth = 0;
    private bool _pendingQuery = false;

    // Felfüggesztés alatt csak megjegyzi a kérést, egyébként azonnal FireQuery
    private void RequestQuery()
    {
        // Requests made during a suspension collapse into one flag, so five SetSort calls inside a
        // suspension produce a single query.
        if (_suspendQueryDepth > 0)
        {
            _pendingQuery = true;
            return;
        }
        FireQuery();
    }

    /// Közvetlen query végrehajtás térfelosztó api nélkül
    private async void FireQuery()
    {
        // Because this is async void, callers cannot await the query. Errors from building the
        // filters and faults of the awaited task both go to QueryErrorHandler.
        if (ExecuteQueryAsync == null) return;

        try
        {
            var filters = BuildQueryFilters();
            QueryOrder order = BuildQueryOrder();

            await ExecuteQueryAsync(filters, order);
        }
        catch (Exception ex)
        {
            QueryErrorHandler?.Invoke(ex);
        }
    }

    /// Aktív szűrőkből QueryFilter gyűjtemény
    private List<QueryFilter> BuildQueryFilters()
    {
        var list = new List<QueryFilter>();

        foreach (var kv in _filters)
        {
            // Inactive filters, keys without a filter column, filters that are not
            // IQueryFilterFactory, and factories that return null are all skipped.
            if (!kv.Value.IsActive) continue;

            if (!_filterDbColumn.TryGetValue(kv.Key, out var col))
                continue;

            if (kv.Value is IQueryFilterFactory qff)
            {
                var q = qff.CreateQueryFilter(col);
                if (q != null) list.Add(q);
            }
        }

        return list;
    }

    /// Aktív rendezési kérés -> QueryOrder
    private QueryOrder BuildQueryOrder()
    {
        if (!HasActiveSort) return null;

        // A key registered for filtering with alsoSortable false has no sort column, so no order
        // is sent.
        if (!_sortDbColumn.TryGetValue(_activeKey, out var dbOrderBy))
            return null;

        // Any active order other than Ascending maps to Desc.
        return new QueryOrder
        {
            Column = dbOrderBy,
            OrderType = _activeOrder == OrderType.Ascending
                ? QueryOrderType.Asc
                : QueryOrderType.Desc
        };
    }

    /// Betöltéskor/oszloplista-init végén alkalmazott alapértelmezett rendezés
    public void ApplyDefaultSort(string key, OrderType order, string sortMemberPath)
    {
        if (order == OrderType.None)
        {
            _activeKey = null;
            _activeOrder = OrderType.None;
        }
        else
        {
            _activeKey = key;
            _activeOrder = order;
        }

        // Unlike SetSort, this only updates state and notifies listeners; it does not request a
        // query.
        SortChanged?.Invoke(_activeKey, _activeOrder);
    }

    /// <summary>
    /// Both getters rebuild from the current state on each call without running a query.
    /// </summary>
    public QueryOrder GetCurrentOrder()
    {
        return BuildQueryOrder();
    }

    public IReadOnlyList<QueryFilter> GetCurrentFilters()
    {
        return BuildQueryFilters();
    }


    public bool AnyActiveFilters => _filters.Values.Any(f => f.IsActive);
    public ICommand ClearAllCommand => _clearAllCmd;

    /// <summary>
    /// Runs the given action on every Dispose call.
    /// </summary>
    private sealed class DisposableAction(Action a) : IDisposable
    {
        private readonly Action _a = a;
        public void Dispose() => _a();
    }

    public IDisposable SuspendQueries()
    {
        _suspendQueryDepth++;
        // The count is clamped at zero, and the pending flag is cleared before FireQuery so that a
        // later resume does not repeat the query.
        return new DisposableAction(() =>
        {
            _suspendQueryDepth--;

            if (_suspendQueryDepth <= 0)
            {
                _suspendQueryDepth = 0;
                if (_pendingQuery)
                {
                    _pendingQuery = false;
                    FireQuery();
                }
            }
        });
    }


    public void ClearAllFilters(bool refreshAfter = true)
    {
        // Clearing runs inside a suspension, so the requested refresh becomes pending and fires
        // once when the using block ends. With refreshAfter false, no query is requested here.
        using (SuspendQueries())
        {
            foreach (var f in _filters.Values) f.Clear();

            if (refreshAfter)
                RequestQuery(); // -> pending, a SuspendQueries végén egyszer fut le
        }

        // Notifies bindings once more after every filter has been cleared and any pending query
        // has started.
        OnPropertyChanged(nameof(AnyActiveFilters));
        _clearAllCmd.RaiseCanExecuteChanged();
    }
}
