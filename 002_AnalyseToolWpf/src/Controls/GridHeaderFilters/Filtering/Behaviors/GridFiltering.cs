/*
 * Attached-property behavior that turns on filtering and sorting headers for a DataGrid set up in
 * XAML. Grid-level properties trigger OnChanged, which hooks Loaded, Unloaded and ItemsSource
 * changes and then runs Apply. Column-level properties (Key, UseFilter, UseSort, ThreeStateSort,
 * DefaultOrder) are only read by Apply. Apply attaches the filter set to the grid's default
 * collection view, creates one GridHeaderFilter per keyed column, stores it in the column's
 * HeaderVm property and swaps in a shared header template, then applies a single default sort.
 * Every enabled grid is also kept in a weak registry, so RefreshAllRegisteredGrids can redraw them
 * all without keeping closed views alive.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Header;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Behaviors {
    public static class GridFiltering {
        /// <summary>
        /// Guards every read and write of _registeredGrids.
        /// </summary>
        private static readonly object _gridsSync = new();
        /// <summary>
        /// Weak references mean registration never keeps a grid alive. Entries whose grid was
        /// collected are pruned on each register and refresh call.
        /// </summary>
        private static readonly List<WeakReference<DataGrid>> _registeredGrids = new();

        /// <summary>
        /// Each grid looks this key up with TryFindResource. If a DataTemplate is found, it
        /// replaces the HeaderTemplate of every column that has or gets a header view model.
        /// </summary>
        public const string ColumnHeaderTemplateResourceKey = "GridHeaderFilterColumnHeaderTemplate";

        /// <summary>
        /// Snapshots the live grids under the lock and redraws them outside it, so no UI work runs
        /// while the lock is held. A grid owned by another dispatcher gets its redraw queued
        /// through BeginInvoke instead of being touched from the calling thread.
        /// </summary>
        public static void RefreshAllRegisteredGrids() {
            List<DataGrid> grids;
            lock (_gridsSync) {
                grids = new List<DataGrid>(_registeredGrids.Count);
                // Iterates backwards so RemoveAt does not shift entries not yet visited. Collected
                // grids are dropped here as a side effect of refreshing.
                for (int i = _registeredGrids.Count - 1; i >= 0; i--) {
                    if (_registeredGrids[i].TryGetTarget(out DataGrid? grid) && grid != null)
                        grids.Add(grid);
                    else
                        _registeredGrids.RemoveAt(i);
                }
            }

            foreach (DataGrid grid in grids) {
                if (grid.Dispatcher.CheckAccess()) {
                    grid.InvalidateVisual();
                    grid.UpdateLayout();
                } else {
                    grid.Dispatcher.BeginInvoke(new System.Action(() => {
                        grid.InvalidateVisual();
                        grid.UpdateLayout();
                    }));
                }
            }
        }

        /// <summary>
        /// Prunes collected entries, then adds the grid only if no live entry already points to the
        /// same instance. Repeated Apply calls from Loaded or ItemsSource changes therefore
        /// register it once.
        /// </summary>
        private static void RegisterGrid(DataGrid grid) {
            if (grid == null) return;

            lock (_gridsSync) {
                for (int i = _registeredGrids.Count - 1; i >= 0; i--) {
                    if (!_registeredGrids[i].TryGetTarget(out DataGrid? g) || g == null)
                        _registeredGrids.RemoveAt(i);
                }

                foreach (WeakReference<DataGrid> weak in _registeredGrids) {
                    if (weak.TryGetTarget(out DataGrid? g) && ReferenceEquals(g, grid))
                        return;
                }

                _registeredGrids.Add(new WeakReference<DataGrid>(grid));
            }
        }

        // Attached behavior properties for more convenient setup during wiring (implemented in .xaml, for examples look at
        // the implemented views)
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(GridFiltering),
                new PropertyMetadata(false, OnChanged));

        public static readonly DependencyProperty FilterSetProperty =
            DependencyProperty.RegisterAttached("FilterSet", typeof(IGridFilterSet), typeof(GridFiltering),
                new PropertyMetadata(null, OnChanged));

        /// <summary>
        /// Set on a column to name its filter in the filter set. Apply ignores any column whose key
        /// is null or whitespace, both for headers and for the default sort.
        /// </summary>
        public static readonly DependencyProperty KeyProperty =
            DependencyProperty.RegisterAttached("Key", typeof(string), typeof(GridFiltering),
                new PropertyMetadata(null, OnChanged));
        
        /// <summary>
        /// Nullable so Apply can tell "not set" from false. When null, the filter button is shown
        /// only if the filter set returned a filter for the column's key.
        /// </summary>
        public static readonly DependencyProperty UseFilterProperty =
            DependencyProperty.RegisterAttached("UseFilter", typeof(bool?), typeof(GridFiltering),
                new PropertyMetadata(null, OnChanged));
        
        /// <summary>
        /// When null, sorting is enabled only if a sort member path could be resolved for the
        /// column.
        /// </summary>
        public static readonly DependencyProperty UseSortProperty =
            DependencyProperty.RegisterAttached("UseSort", typeof(bool?), typeof(GridFiltering),
                new PropertyMetadata(null, OnChanged));

        // https://learn.microsoft.com/en-us/dotnet/desktop/wpf/data/how-to-group-sort-filter-data-in-view?view=netframeworkdesktop-4.8
        public static readonly DependencyProperty ThreeStateSortProperty =
            DependencyProperty.RegisterAttached("ThreeStateSort", typeof(bool), typeof(GridFiltering),
                new PropertyMetadata(true, OnChanged));

        public static readonly DependencyProperty MultiSortProperty =
            DependencyProperty.RegisterAttached("MultiSort", typeof(bool), typeof(GridFiltering),
                new PropertyMetadata(false, OnChanged));

        // The filter header view model applied to the header of a column, each column has it's own. 
        public static readonly DependencyProperty HeaderVmProperty =
            DependencyProperty.RegisterAttached("HeaderVm", typeof(GridHeaderFilter), typeof(GridFiltering),
                new PropertyMetadata(propertyChangedCallback: null));

        /// <summary>
        /// Read per column. Only the first keyed column in Columns order with a value other than
        /// None has its default sort applied.
        /// </summary>
        public static readonly DependencyProperty DefaultOrderProperty =
            DependencyProperty.RegisterAttached("DefaultOrder", typeof(OrderType), typeof(GridFiltering),
                new PropertyMetadata(OrderType.None, OnChanged));

        /// <summary>
        /// Read from the grid, not the column, and passed unchanged to every header created for
        /// that grid.
        /// </summary>
        public static readonly DependencyProperty HeaderLayoutModeProperty =
            DependencyProperty.RegisterAttached("HeaderLayoutMode", typeof(HeaderLayoutMode), typeof(GridFiltering),
                new PropertyMetadata(HeaderLayoutMode.Docked, OnChanged));

        public static readonly DependencyProperty HeaderButtonsVisibilityProperty =
            DependencyProperty.RegisterAttached("HeaderButtonsVisibility", typeof(HeaderButtonsVisibility), typeof(GridFiltering),
                new PropertyMetadata(HeaderButtonsVisibility.Always, OnChanged));
        
        public static void SetIsEnabled(DependencyObject element, bool value) => element.SetValue(IsEnabledProperty, value);
        public static bool GetIsEnabled(DependencyObject element) => (bool)element.GetValue(IsEnabledProperty);

        public static void SetFilterSet(DependencyObject element, IGridFilterSet value) => element.SetValue(FilterSetProperty, value);
        public static IGridFilterSet? GetFilterSet(DependencyObject element) => (IGridFilterSet?)element.GetValue(FilterSetProperty);

        public static void SetKey(DependencyObject element, string value) => element.SetValue(KeyProperty, value);
        public static string? GetKey(DependencyObject element) => (string?)element.GetValue(KeyProperty);

        public static void SetUseFilter(DependencyObject element, bool? value) => element.SetValue(UseFilterProperty, value);
        public static bool? GetUseFilter(DependencyObject element) => (bool?)element.GetValue(UseFilterProperty);

        public static void SetUseSort(DependencyObject element, bool? value) => element.SetValue(UseSortProperty, value);
        public static bool? GetUseSort(DependencyObject element) => (bool?)element.GetValue(UseSortProperty);

        public static void SetThreeStateSort(DependencyObject element, bool value) => element.SetValue(ThreeStateSortProperty, value);
        public static bool GetThreeStateSort(DependencyObject element) => (bool)element.GetValue(ThreeStateSortProperty);

        public static void SetMultiSort(DependencyObject element, bool value) => element.SetValue(MultiSortProperty, value);
        public static bool GetMultiSort(DependencyObject element) => (bool)element.GetValue(MultiSortProperty);

        public static void SetHeaderVm(DependencyObject element, GridHeaderFilter value) => element.SetValue(HeaderVmProperty, value);
        public static GridHeaderFilter? GetHeaderVm(DependencyObject element) => (GridHeaderFilter?)element.GetValue(HeaderVmProperty);

        public static void SetDefaultOrder(DependencyObject element, OrderType value) => element.SetValue(DefaultOrderProperty, value);
        public static OrderType GetDefaultOrder(DependencyObject element) => (OrderType)element.GetValue(DefaultOrderProperty);

        public static void SetHeaderLayoutMode(DependencyObject element, HeaderLayoutMode value) => element.SetValue(HeaderLayoutModeProperty, value);
        public static HeaderLayoutMode GetHeaderLayoutMode(DependencyObject element) => (HeaderLayoutMode)element.GetValue(HeaderLayoutModeProperty);

        public static void SetHeaderButtonsVisibility(DependencyObject element, HeaderButtonsVisibility value) => element.SetValue(HeaderButtonsVisibilityProperty, value);
        public static HeaderButtonsVisibility GetHeaderButtonsVisibility(DependencyObject element) => (HeaderButtonsVisibility)element.GetValue(HeaderButtonsVisibilityProperty);

        /// <summary>
        /// This runs for every attached property set on a grid or a column. Only grids are handled,
        /// so a change to a column property does not re-run Apply by itself. Each handler is
        /// removed before it is added, so it stays attached once. The ItemsSource descriptor holds
        /// the grid strongly, so its handler is removed on Unloaded and added again on Loaded.
        /// </summary>
        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is DataGrid grid) {
                grid.Loaded -= GridOnLoaded;
                grid.Loaded += GridOnLoaded;
                grid.Unloaded -= GridOnUnloaded;
                grid.Unloaded += GridOnUnloaded;

                var descriptor = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid));
                descriptor.RemoveValueChanged(grid, GridOnItemsSourceChanged);
                descriptor.AddValueChanged(grid, GridOnItemsSourceChanged);

                // Runs on every grid-level property change and on each Loaded, so Apply must
                // tolerate being called repeatedly. It does this by skipping columns that already
                // have a header view model.
                Apply(grid);
            }
        }

        // Goes through OnChanged so the ItemsSource handler that Unloaded removed is added again.
        private static void GridOnLoaded(object sender, RoutedEventArgs e) {
            if (sender is DataGrid grid)
                OnChanged(grid, default);
        }

        private static void GridOnUnloaded(object sender, RoutedEventArgs e) {
            if (sender is DataGrid grid)
                DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid))
                    .RemoveValueChanged(grid, GridOnItemsSourceChanged);
        }

        /// <summary>
        /// Re-runs Apply so the filter set is attached to the default view of the new ItemsSource.
        /// Existing column headers are kept.
        /// </summary>
        private static void GridOnItemsSourceChanged(object? sender, System.EventArgs e) {
            if (sender is DataGrid grid)
                Apply(grid);
        }

        private static void Apply(DataGrid grid) {
            // Disabled grids are neither registered nor touched, so their headers stay plain.
            if (!GetIsEnabled(grid))
                return;
            
            // Registered before the FilterSet check, so an enabled grid without a filter set is
            // still redrawn by RefreshAllRegisteredGrids.
            RegisterGrid(grid);

            IGridFilterSet? filterSet = GetFilterSet(grid);
            if (filterSet == null) 
                return;

            // The default view is shared by every control bound to the same source collection, so
            // attaching here affects them as well. With a null ItemsSource the view is null and
            // attaching is skipped.
            ICollectionView view = CollectionViewSource.GetDefaultView(grid.ItemsSource);
            if (view != null)
                filterSet.AttachToView(view);

            // TryFindResource searches the grid, its ancestors and the application resources. A
            // missing resource, or one that is not a DataTemplate, leaves the column templates as
            // they are.
            DataTemplate? customHeaderTemplate =
                grid.TryFindResource(ColumnHeaderTemplateResourceKey) as DataTemplate;

            // Bind filters + sort paths
            foreach (DataGridColumn column in grid.Columns) {
                string? key = GetKey(column);
                if (string.IsNullOrWhiteSpace(key))
                    continue;

                // Header already created: only make sure the template is assigned
                if (GetHeaderVm(column) != null) {
                    // Only the template is refreshed for a column that already has a header.
                    // Options changed after the first Apply (UseFilter, UseSort, layout, button
                    // visibility) therefore do not reach the existing GridHeaderFilter.
                    if (customHeaderTemplate != null && !ReferenceEquals(column.HeaderTemplate, customHeaderTemplate))
                        column.HeaderTemplate = customHeaderTemplate;
                    continue;
                }

                // The return value is ignored; what matters below is only whether columnFilter
                // comes back non-null.
                filterSet.TryGetFilter(key, out IGridFilter? columnFilter);

                // Determine a sort path: explicit SortMemberPath wins, otherwise try Binding.Path.Path
                string? sortMemberPath = ResolveSortMemberPath(column);
                // Writing the resolved path back means the default-sort loop later gets the same
                // path straight from SortMemberPath.
                if (!string.IsNullOrWhiteSpace(sortMemberPath))
                    column.SortMemberPath = sortMemberPath;

                bool useFilter = GetUseFilter(column) ?? (columnFilter != null); // if filter exists -> show by default
                bool useSort = GetUseSort(column) ?? !string.IsNullOrWhiteSpace(sortMemberPath); // if SortMemberPath resolved -> sort by default
                var layoutMode = GetHeaderLayoutMode(grid);
                var buttonsVisibility = GetHeaderButtonsVisibility(grid);
                
                // Example: no filter for the key and a template column without SortMemberPath give
                // false and false. The column keeps its plain header with no HeaderVm, so a later
                // Apply evaluates it again.
                if (!useFilter && !useSort) // has 0 enabled functions, skip it
                    continue;

                // Receives the column's current header content and any binding on its Header
                // property. ThreeStateSort is read from the column; layout and button visibility
                // are read from the grid.
                GridHeaderFilter header = new GridHeaderFilter(filterSet, key, column.Header, columnFilter, 
                    useFilter, useSort, GetThreeStateSort(column), sortMemberPath, layoutMode, buttonsVisibility,
                    BindingOperations.GetBindingBase(column, DataGridColumn.HeaderProperty), column.Header);

                // Its presence marks the column as handled for later Apply calls, and it is what
                // FilterHeaderLocalizationHelper refreshes.
                SetHeaderVm(column, header);

                if (customHeaderTemplate != null)
                    column.HeaderTemplate = customHeaderTemplate;
            }

            // Default sorting: apply the first column that has DefaultOrder != None
            foreach (DataGridColumn column in grid.Columns) {
                string? key = GetKey(column);
                if (string.IsNullOrWhiteSpace(key))
                    continue;

                OrderType order = GetDefaultOrder(column);
                if (order == OrderType.None)
                    continue;

                // May be null, for example for a template column without an explicit path; it is
                // passed on as is.
                string? sortMemberPath = ResolveSortMemberPath(column);

                if (filterSet is IDefaultSortApplier applier)
                    applier.ApplyDefaultSort(key, order, sortMemberPath);
                else
                    filterSet.SetSort(key, order, sortMemberPath); // fallback if filterset doesn’t implement applier           

                break; // apply only one default sort
            }
        }

        /// <summary>
        /// Example: a DataGridTextColumn bound with Binding="{Binding Customer.Name}" and no
        /// SortMemberPath yields "Customer.Name". Template columns, a MultiBinding, or a Binding
        /// without a Path yield null.
        /// </summary>
        private static string? ResolveSortMemberPath(DataGridColumn col) {
            if (!string.IsNullOrWhiteSpace(col.SortMemberPath))
                return col.SortMemberPath;

            var bound = col as DataGridBoundColumn;
            var b = bound?.Binding as Binding;

            if (b?.Path != null)
                return b.Path.Path;

            return null;
        }
    }
}
