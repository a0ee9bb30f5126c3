using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums;
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Services;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Header
{
    /// <summary>
    /// Reusable header cell: standard header over a button-driven filter
    /// host. The header content and filter editor are supplied by the
    /// caller; this view model wires the host to <see cref="IGridFilterSet"/>
    /// (so filtering coordinates across the whole grid) and carries the
    /// <see cref="OrderType"/> the column needs to draw its sort indicator.
    /// </summary>
    public sealed class GridHeaderFilter : ViewModelBase
    {
        private readonly IGridFilterSet _set;
        private readonly IGridFilter _filter;
        private readonly string _sortMemberPath;
        private readonly RelayCommand _clearCmd;
        private readonly RelayCommand _applyCmd;

        public string Key { get; }

        /// <summary>Header content rendered by the standard header.</summary>
        private object _headerContent;
        public object HeaderContent { get => _headerContent; private set { _headerContent = value; OnPropertyChanged(nameof(HeaderContent)); } }

        /// <summary>
        /// Binding the header content is evaluated from through a
        /// <see cref="BindingValueHost"/>. <c>null</c> when the caller
        /// supplied no binding.
        /// </summary>
        private readonly BindingBase _headerBinding;
        private readonly BindingValueHost _headerEvalHost = new BindingValueHost();
        private readonly object _headerFallback;

        /// <summary>Filter editor (popup content) as chosen by the caller.</summary>
        public object FilterEditor { get; }

        /// <summary>True when filtering is enabled and a filter was supplied.</summary>
        public bool UseFiltering { get; }

        /// <summary>True when sorting is enabled and a sort member path was supplied.</summary>
        public bool UseOrder { get; }

        /// <summary>True for asc → desc → none cycling, false for asc → desc only.</summary>
        public bool ThreeStateOrder { get; }

        /// <summary>Whether this column currently carries an applied filter.</summary>
        public bool IsActive => _filter?.IsActive == true;

        private bool _isPopupOpen;

        public bool IsPopupOpen { get => _isPopupOpen; set { _isPopupOpen = value; OnPropertyChanged(nameof(IsPopupOpen)); } }

        /// <summary>
        /// What the standard header renders in its sort-direction slot,
        /// kept in sync with the filter set's current sort state.
        /// </summary>
        private OrderType _order = OrderType.None;

        public OrderType Order { get => _order; private set { _order = value; OnPropertyChanged(nameof(Order)); } }

        /// <summary>How much chrome the header renders. See <see cref="HeaderLayoutMode"/>.</summary>
        public HeaderLayoutMode LayoutMode { get; }

        /// <summary>Which buttons the header offers. See <see cref="HeaderButtonsVisibility"/>.</summary>
        public HeaderButtonsVisibility ButtonsVisibility { get; }

        /// <summary>Commit the editor's input and refresh the dataset.</summary>
        public ICommand ApplyCommand { get; }

        /// <summary>Reset the filter and refresh.</summary>
        public ICommand ClearCommand { get; }

        /// <summary>
        /// Cycle the sort direction: none → asc (first click) → desc (second)
        /// → none (third), while <see cref="ThreeStateOrder"/> is on; asc ⇄ desc
        /// only when it is off. A parameter carrying an explicit
        /// <see cref="OrderType"/> is applied directly instead.
        /// </summary>
        public ICommand OrderCommand { get; }

        public GridHeaderFilter(IGridFilterSet set, string key, object headerContent, IGridFilter filter,
                                bool useFilter, bool useSort, bool threeStateOrder, string sortMemberPath,
                                HeaderLayoutMode layoutMode, HeaderButtonsVisibility buttonsVisibility,
                                BindingBase headerBinding, object headerFallback)
        {
            _set = set;
            Key = key;
            // Set before the filter and binding fields are assigned; RefreshHeader at the end of
            // the constructor overwrites it, with the fallback when no binding is given (the header
            // content itself when no fallback is given).
            HeaderContent = headerContent;
            _filter = filter;
            // Filtering needs a filter instance, so a missing filter turns filtering off even when
            // useFilter is true.
            UseFiltering = useFilter && filter != null;
            FilterEditor = filter?.Editor;
            _sortMemberPath = sortMemberPath;
            // Sorting needs a member path to sort by; a blank or whitespace path turns the sort
            // button off.
            UseOrder = useSort && !string.IsNullOrWhiteSpace(sortMemberPath);
            ThreeStateOrder = threeStateOrder;
            LayoutMode = layoutMode;
            ButtonsVisibility = buttonsVisibility;
            if (_filter != null) _filter.PropertyChanged += (_, __) => OnPropertyChanged(nameof(IsActive));

            // Another column taking the sort raises SortChanged here too, so this header resets
            // its indicator to None.
            _set.SortChanged += (_, __) => SyncOrderFromSet();
            // Picks up a sort that was already active before this header was created.
            SyncOrderFromSet();

            _applyCmd = new RelayCommand(_ =>
            {
                if (!UseFiltering) return;
                _filter.Apply();
                _set.Refresh();
                IsPopupOpen = false;
                OnPropertyChanged(nameof(IsActive));
                // The null-conditional is needed because _clearCmd is assigned only after this
                // lambda is built; by the time Apply runs it is set.
                _clearCmd?.RaiseCanExecuteChanged();
            });
            _clearCmd = new RelayCommand(_ =>
            {
                // Clear checks the filter itself rather than UseFiltering, so a filter supplied
                // with filtering disabled can still be reset.
                if (_filter == null) return;
                _filter.Clear();
                _set.Refresh();
                IsPopupOpen = false;
                OnPropertyChanged(nameof(IsActive));
                _clearCmd?.RaiseCanExecuteChanged();
            }, _ => IsActive);

            ApplyCommand = _applyCmd;
            ClearCommand = _clearCmd;
            OrderCommand = new RelayCommand(op =>
            {
                if (!UseOrder) return;

                // An explicit OrderType is applied as given, skipping the cycle, for example to
                // jump straight to Descending.
                if (op is OrderType explicitOrder)
                {
                    _set.SetSort(Key, explicitOrder, _sortMemberPath);

                    return;
                }

                // Only the active sort key holds a direction; any other column starts its cycle
                // from None, so the first click gives Ascending.
                var current = _set.ActiveSortKey == Key ? _set.ActiveOrder : OrderType.None;
                var next = NextOrder(current);
                _set.SetSort(Key, next, _sortMemberPath);
            });

            if (_filter != null)
            {
                _filter.PropertyChanged += (_, e) =>
                {
                    // An empty or null property name means all properties changed, so IsActive is
                    // re-read then as well.
                    if (e.PropertyName == nameof(IsActive) || string.IsNullOrEmpty(e.PropertyName))
                    {
                        OnPropertyChanged(nameof(IsActive));
                        _clearCmd?.RaiseCanExecuteChanged();
                    }
                };
            }

            _headerBinding = headerBinding;
            _headerFallback = headerFallback ?? headerContent;
            RefreshHeader();
        }

        public override string ToString() => HeaderContent?.ToString() ?? base.ToString();

        /// <summary>
        /// Re-evaluates the header binding and updates
        /// <see cref="HeaderContent"/>, falling back to the supplied fallback
        /// when the binding yields nothing. Without a binding the fallback
        /// is used as the content.
        /// </summary>
        public void RefreshHeader()
        {
            if (_headerBinding == null)
            {
                HeaderContent = _headerFallback;

                return;
            }

            _headerEvalHost.BindingBase = _headerBinding;
            // Forces the binding to read its source again right now, so Value reflects the current
            // source before it is used.
            BindingOperations.GetBindingExpressionBase(_headerEvalHost, BindingValueHost.ValueProperty)?.UpdateTarget();
            HeaderContent = _headerEvalHost.Value ?? _headerFallback;
        }

        /// <summary>
        /// Only one column is sorted at a time: every other header shows None.
        /// </summary>
        private void SyncOrderFromSet() => Order = _set.ActiveSortKey == Key ? _set.ActiveOrder : OrderType.None;

        private OrderType NextOrder(OrderType current)
        {
            if (ThreeStateOrder)
            {
                return current switch
                {
                    OrderType.Ascending => OrderType.Descending,
                    OrderType.Descending => OrderType.None,
                    _ => OrderType.Ascending
                };
            }

            // Two-state mode never returns None: None or Descending gives Ascending, Ascending
            // gives Descending.
            return current == OrderType.Ascending ? OrderType.Descending : OrderType.Ascending;
        }
    }
}
