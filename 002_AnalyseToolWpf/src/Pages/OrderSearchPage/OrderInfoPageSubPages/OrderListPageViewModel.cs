/*
 * Turns order records into ready-to-bind grid rows and drives a paged, filtered and sorted order
 * list. OrderInfoViewModel derives quantities, FPY, location and status once, in its constructor.
 * OrderListPageViewModel keeps paging state in a GridPage. It joins the grid header filters with
 * an optional search-bar filter group, queries one page through Query.GetOrderInfoPageAsync and
 * refills Rows. The page commands, the filter set callback, locator changes and the search bar all
 * end in ReloadPageAsync, which cancels the previous reload through a shared
 * CancellationTokenSource so that a superseded reload returns before it writes results.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using AnalyseToolQueryExtension;
using AnalyseToolQueryExtension.Objects;

using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.RemoteAdapters;
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Logging;
using AnalyseToolWpf.PopUps;
using AnalyseToolWpf.Services;

using CodingSeb.Localization;

using MaterialDesignThemes.Wpf;

namespace AnalyseToolWpf.Pages.OrderSearchPage.OrderInfoPageSubPages
{
    /// <summary>
    /// Provides a view model for displaying order information, including order identifiers, material details, quantities,
    /// timestamps, and formatted progress metrics.
    /// </summary>
    /// <remarks>OrderInfoViewModel exposes pre-formatted representations of order and material
    /// data to facilitate binding in user interface scenarios. It abstracts underlying OrderInfo details, offering ready-to-display
    /// values for quantities, yields, and timestamps. All string date representations are formatted as 'yyyy.MM.dd HH:mm:ss'.</remarks>
    public class OrderInfoViewModel
    {
        public string Order { get; set; }
        public string OrderType { get; set; }
        public string OrderNumber { get; set; }
        public string Material { get; set; }
        public string MaterialType { get; set; }
        public string MaterialGroup { get; set; }
        public string MaterialVersion { get; set; }

        //QtyCurrent
        public int CurrentQty { get; set; }

        //QtyRemaining
        public int InitialQty { get; set; }
        public int InitialTotalQty { get; set; }
        /// <summary>
        /// Shows the total in brackets only when it differs, e.g. InitialQty 100 and
        /// InitialTotalQty 95 give "100 (95)", while 100 and 100 give "100".
        /// </summary>
        public string InitialQtyString => InitialQty != InitialTotalQty ? $"{InitialQty} ({InitialTotalQty})" : $"{InitialQty}" ;

        //QtyMix
        public int StartedQty { get; set; }
        public int StartedTotalQty { get; set; }
        public int InProcessQty { get; set; }
        /// <summary>
        /// E.g. StartedQty 40 with InitialQtyString "100 (95)" gives "40 / 100 (95)".
        /// </summary>
        public string QtyMix => $"{StartedQty} / {InitialQtyString}";

        //QtyFpy
        public double Fpy { get; set; }
        /// <summary>
        /// Two decimals in the current culture, e.g. 97.5 becomes "97.50%".
        /// </summary>
        public string FpyString => $"{Fpy:F2}%";

        //Created
        public string? Created { get; set; }
        /// <summary>
        /// Puts the date and time parts of the formatted stamp on separate lines; a null stamp
        /// gives an empty string, not null.
        /// </summary>
        public string? CreatedSplit => string.Join(Environment.NewLine, Created?.Split(' ') ?? []);

        //Updated
        public string? Updated { get; set; }
        public string? UpdatedSplit => string.Join(Environment.NewLine, Updated?.Split(' ') ?? []);

        //Terminated
        public string? Terminated { get; set; }
        public string? TerminatedSplit => string.Join(Environment.NewLine, Terminated?.Split(' ') ?? []);

        //ProcessStart
        public string? ProcessStart { get; set; }
        public string? ProcessStartSplit => string.Join(Environment.NewLine, ProcessStart?.Split(' ') ?? []);

        //ProcessEnd
        public string? ProcessEnd { get; set; }
        public string? ProcessEndSplit => string.Join(Environment.NewLine, ProcessEnd?.Split(' ') ?? []);

        public OrderInfoLocationType LocationType { get; set; }
        public OrderInfoStatusType StatusType { get; set; }


        public OrderInfo OrderInfo { get; set; }


        /// <summary>
        /// Every derived value is computed here from the given record and is not recomputed if
        /// properties are later changed.
        /// </summary>
        public OrderInfoViewModel(OrderInfo orderInfo)
        {

            // Map basic fields
            Order = orderInfo.Job;
            OrderType = orderInfo.JobType;
            OrderNumber = orderInfo.OrderNumber;
            Material = orderInfo.Material;
            MaterialType = orderInfo.MaterialType;
            MaterialGroup = orderInfo.MaterialGroup;
            MaterialVersion = orderInfo.MaterialVersion;
            InitialQty = orderInfo.QtyTotal ?? 0;
            // Each nullable term defaults to 0 on its own, e.g. total 100, received 5, removed 10
            // gives 95.
            InitialTotalQty = (orderInfo.QtyTotal ?? 0) + (orderInfo.QtyReceived ?? 0) - (orderInfo.QtyRemoved ?? 0);
            // The ?? binds looser than the subtractions, so a null in any of the five counts makes
            // the whole result 0; e.g. started 60, received 0, removed 0, yield 50, loss 5 gives
            // 5.
            InProcessQty = (((orderInfo.QtyStarted + orderInfo.QtyReceived) - orderInfo.QtyRemoved) - orderInfo.QtyYieldTotal) - orderInfo.QtyLoss ?? 0;
            StartedTotalQty = (orderInfo.QtyStarted ?? 0) + (orderInfo.QtyReceived ?? 0) - (orderInfo.QtyRemoved ?? 0);
            StartedQty = orderInfo.QtyStarted ?? 0;

            // Later checks override earlier ones, so History wins over Terminated, which wins over
            // Online.
            LocationType = OrderInfoLocationType.Online;
            if (orderInfo.Terminated != null) LocationType = OrderInfoLocationType.Terminated;
            if (orderInfo.IsHistory) LocationType = OrderInfoLocationType.History;

            // Like InitialTotalQty, each term is defaulted on its own, so a null received or
            // removed count counts as 0 and CurrentQty stays the total.
            CurrentQty = (orderInfo.QtyTotal ?? 0) + (orderInfo.QtyReceived ?? 0) - (orderInfo.QtyRemoved ?? 0);
            // Returns 0 when CurrentQty is 0 or less, so it never divides by zero; e.g. CurrentQty
            // 200 and loss 10 give 95.0.
            Fpy = CurrentQty <= 0 ? 0.0 : ((CurrentQty - (orderInfo.QtyLoss ?? 0)) / (double)CurrentQty) * 100.0;

            // Stamps are stored as preformatted strings, which the *Split properties then break at
            // the space.
            Created = orderInfo.Created?.ToString("yyyy.MM.dd HH:mm:ss");
            Updated = orderInfo.Updated?.ToString("yyyy.MM.dd HH:mm:ss");
            Terminated = orderInfo.Terminated?.ToString("yyyy.MM.dd HH:mm:ss");
            ProcessStart = orderInfo.ProcessStart?.ToString("yyyy.MM.dd HH:mm:ss");
            ProcessEnd = orderInfo.ProcessEnd?.ToString("yyyy.MM.dd HH:mm:ss");

            // Checks run from lowest to highest priority: Locked beats Finished, which beats
            // Started, which beats None. Finished compares StartedQty with InitialQty, not with
            // the adjusted total.
            StatusType = OrderInfoStatusType.None;
            if (ProcessStart != null) StatusType = OrderInfoStatusType.Started;
            if (StartedQty >= InitialQty) StatusType = OrderInfoStatusType.Finished;
            // An empty LockId or the value "0" counts as not locked.
            if (!string.IsNullOrEmpty(orderInfo.LockId) && orderInfo.LockId != "0") StatusType = OrderInfoStatusType.Locked;



            OrderInfo = orderInfo;

        }

        /// <summary>
        /// Leaves every property at its default, including a null OrderInfo.
        /// </summary>
        public OrderInfoViewModel()
        {

        }
    }

    /// <summary>
    /// Represents a single page of paginated data, including the requested page index, page size, and the total number
    /// of available rows.
    /// </summary>
    /// <remarks>GridPage is typically used for displaying data in tabular formats or lists that require
    /// paging, where users can navigate between sets of results. All properties are mutable to support dynamic
    /// updates after construction.</remarks>
    public sealed class GridPage
    {
        /// <summary>
        /// One-based; ReloadPageAsync resets it to 1, and the shown range uses PageIndex - 1.
        /// </summary>
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public int TotalRows { get; set; }
    }

    public sealed class OrderListPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first reload and replaced on each later one, so it always carries the
        /// token of the current _cts.
        /// </summary>
        private Query _queryBase;

        public bool LoadingBar { get => _loadingBar; set { _loadingBar = value; OnPropertyChanged("LoadingBar"); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _loadingBar = false;

        public int CurrentPage { get => _currentPage; set { _currentPage = value; OnPropertyChanged("CurrentPage"); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _currentPage = 1;
        public int MaxPage { get => _maxPage; set { _maxPage = value; OnPropertyChanged("MaxPage"); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _maxPage = 1;
        /// <summary>
        /// Rounds up, e.g. 450 rows at 200 per page give 3 pages; 0 rows give 0.
        /// </summary>
        public int TotalPages => (int)Math.Ceiling((double)Page.TotalRows / Page.PageSize);

        public bool PageSelectorEnabled { get => _pageSelectorEnabled; set { _pageSelectorEnabled = value; OnPropertyChanged("PageSelectorEnabled"); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _pageSelectorEnabled = true;

        /// <summary>
        /// Holds a QueryLocator as int; a change fires the PropertyChanged handler, which reloads
        /// from page 1 unless _locSetInternal is set.
        /// </summary>
        public int SelectedLocator { get => _selectedLocator; set { _selectedLocator = value; OnPropertyChanged("SelectedLocator"); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _selectedLocator = (int)QueryLocator.Online;



        public string TotalResultString { get => _totalResultString; set { _totalResultString = value; OnPropertyChanged("TotalResultString"); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _totalResultString = "0";

        public string PageViewString { get => _pageViewString; set { _pageViewString = value; OnPropertyChanged("PageViewString"); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _pageViewString = "0 - 0";



        /// <summary>
        /// Shared by all reloads; each reload after the first cancels it and swaps in a new one.
        /// </summary>
        private CancellationTokenSource _cts = new();

        public ObservableCollection<OrderInfoViewModel> Rows { get; } = new();
        public RemoteGridFilterSet RowsFilterSet { get; } = new();
        /// <summary>
        /// Grid header filters only; replaced wholesale by the filter set callback and by
        /// InitializeAsync.
        /// </summary>
        public List<QueryFilter> Filters { get; set; } = [];
        /// <summary>
        /// Added to the query only while SearchBarFilterEnabled is true.
        /// </summary>
        private AnalyseToolQueryExtension.Objects.QueryFilterGroup? _searchBarFilter = null;
        public QueryOrder OrderBy { get; set; } = new() { Column = "UPDATED", OrderType = QueryOrderType.Desc };

        /// <summary>
        /// Page size of 200 rows per query.
        /// </summary>
        public GridPage Page { get; } = new() { PageIndex = 1, PageSize = 200, TotalRows = 0 };

        public ICommand NextPageCommand { get; }
        public ICommand LastPageCommand { get; }
        public ICommand PrevPageCommand { get; }
        public ICommand FirstPageCommand { get; }
        public ICommand ExportToExcelCommand { get; }
        public ICommand SearchBarTextClearCommand { get; }

        public OrderListPageViewModel()
        {
            // Grid columns of the remote filter set
            RowsFilterSet.RegisterText("JOB", "JOB");
            RowsFilterSet.RegisterText("JOB_TYPE", "JOB_TYPE");
            RowsFilterSet.RegisterText("ORDER_NUMBER", "ORDER_NUMBER");
            RowsFilterSet.RegisterText("PRODUCT_DEFINITION", "PRODUCT_DEFINITION");
            RowsFilterSet.RegisterText("PRODUCT_TYPE", "PRODUCT_TYPE");
            RowsFilterSet.RegisterText("PRODUCT_GROUP", "PRODUCT_GROUP");
            RowsFilterSet.RegisterText("PRODUCT_VERSION", "PRODUCT_VERSION");

            // Column names are passed through as query columns, the same names the search bar and
            // the default sort use.
            RowsFilterSet.RegisterDateTime("UPDATED", "UPDATED");
            RowsFilterSet.RegisterDateTime("CREATED", "CREATED");
            RowsFilterSet.RegisterDateTime("TERMINATED", "TERMINATED");
            RowsFilterSet.RegisterDateTime("PROCESS_START", "PROCESS_START");
            RowsFilterSet.RegisterDateTime("PROCESS_END", "PROCESS_END");

            // Filter set errors are logged only; the grid shows no message.
            RowsFilterSet.QueryErrorHandler = (ex) =>
            {
                LogManager.For("App").Error("QueryFilterSet", "Filter set exception", ex);
            };

            // Stores the grid's filters and sort order, then reloads from page 1, as the result set
            // changes.
            RowsFilterSet.ExecuteQueryAsync = async (IReadOnlyList<QueryFilter> filters, QueryOrder orderBy) =>
            {
                // Both are stored before the reload, because ReloadPageAsync reads them from the
                // properties.
                OrderBy = orderBy;
                Filters = filters.ToList();

                await ReloadPageAsync(true);
            };

            // Drops the search-bar filter but keeps the current page index, so the reload may land
            // past the new last page.
            SearchBarTextClearCommand = new RelayCommand(async p =>
            {
                SearchBarText = "";

                _searchBarFilter = null;
                SearchBarFilterEnabled = false;

                await ReloadPageAsync(false);
            });

            ExportToExcelCommand = new RelayCommand(dg =>
            {
                // The grid comes in as the command parameter; any other value makes the command do
                // nothing.
                if (dg is not DataGrid dataGrid) return;

                var columns = new[]
                {
                    new PopUps.ExportColumnOption(0, Loc.Tr("Pages.OrderSearch.List.SearchOrdersGrid.Status", "Státusz"), null, true),
                };

                var exportPopUp = new PopUps.DataGridExportPopUp("ORDER_SRC_LIST", dataGrid, columns);
                PopUpHelper.ShowPopUp(new InternalPopUpArgs
                {
                    VerticalContentAlignment = VerticalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    ExternalWindowButtons = PopUps.PopUpExternalWindowButtons.All,
                    ExternalWindowHeight = 600.0,
                    ExternalWindowWidth = 900.0,
                    MinHeight = 600.0,
                    MinWidth = 600.0,
                    Content = exportPopUp
                });
            });

            // Enabled while rows remain past this page, e.g. page 2 of 450 rows at 200 per page
            // gives 400 < 450, true; page 3 gives 600 < 450, false.
            NextPageCommand = new RelayCommand(async _ =>
            {
                Page.PageIndex++;
                await ReloadPageAsync(false);
            },
            _ => Page.PageIndex * Page.PageSize < Page.TotalRows && !LoadingBar );

            PrevPageCommand = new RelayCommand(async _ =>
            {
                // Repeats the CanExecute test, so a direct Execute on page 1 does nothing.
                if (Page.PageIndex > 1)
                {
                    Page.PageIndex--;
                    await ReloadPageAsync(false);
                }
            },
            _ => Page.PageIndex > 1 && !LoadingBar);

            LastPageCommand = new RelayCommand(async _ =>
            {
                // MaxPage is set from TotalPages after each reload, so it reflects the last
                // completed query.
                Page.PageIndex = MaxPage;
                await ReloadPageAsync(false);
            },
            _ => Page.PageIndex < MaxPage && !LoadingBar);

            FirstPageCommand = new RelayCommand(async _ =>
            {
                Page.PageIndex = 1;
                await ReloadPageAsync(false);
            },
            _ => Page.PageIndex > 1 && !LoadingBar);

            // The check and the flag reset run before the first await, so a programmatic locator
            // change is consumed synchronously.
            PropertyChanged += async (sender, args) =>
            {
                if( args.PropertyName == "SelectedLocator")
                {
                    // One-shot: the flag suppresses exactly one change notification and is then
                    // cleared.
                    if (_locSetInternal)
                    { 
                        // skip programmatic update
                        _locSetInternal = false;
                    } 
                    else
                    { 
                        await ReloadPageAsync(true);
                    }
                } 
            };
        }

        /// <summary>
        /// Initializes data for the page if needed.
        /// </summary>
        public async Task InitializeAsync()
        {
            // Only load if we haven't loaded yet
            if (Rows != null && Rows.Count > 0)
                return;

            // Prepare active filters
            Filters = RowsFilterSet.GetCurrentFilters().ToList();
            // Takes the filter set's current state so the first query matches what the grid
            // headers show.
            OrderBy = RowsFilterSet.GetCurrentOrder();

            await ReloadPageAsync(true);
        }


        /// <summary>
        /// With resetToFirst true the page index goes back to 1; otherwise the current PageIndex is
        /// reloaded. Commands stay disabled while LoadingBar is true, which is why CanExecute is
        /// raised at both start and end.
        /// </summary>
        public async Task ReloadPageAsync(bool resetToFirst = false)
        {
            PageSelectorEnabled = false;
            LoadingBar = true;

            (PrevPageCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (NextPageCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (FirstPageCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (LastPageCommand as RelayCommand)?.RaiseCanExecuteChanged();

            OrderInfoPageHelper.SetPageProgressIndicator(true);
            // Emptied before querying so the grid shows no stale rows while loading.
            Rows.Clear();

            if (resetToFirst)
                Page.PageIndex = 1;

            var locator = (QueryLocator)SelectedLocator;

            // Copied so that adding the search-bar filter never alters Filters.
            List<QueryFilter> filters = new(Filters);
            if (SearchBarFilterEnabled)
            {
                filters.Add(_searchBarFilter!);
            }

            var pageModel = new AnalyseToolQueryExtension.Objects.QueryPage
            {
                PageIndex = Page.PageIndex,
                PageSize = Page.PageSize
            };

            // The first reload has nothing to cancel; later ones cancel whatever query is still
            // running.
            if (_queryBase == null)
            {
                _queryBase = new Query(_cts.Token);
            }
            else
            {
                // cancel any running query
                _cts.Cancel();

                // create a new CTS
                _cts = new CancellationTokenSource();

                // recreate the query object with the new token
                _queryBase = new Query(_cts.Token);

                // small delay so the previous task can observe cancellation
                var cts = _cts;
                // A reload arriving during this wait cancels cts, and this one then stops here.
                await Task.Delay(100);

                // A newer reload started during the delay and runs in this one's place.
                if (cts.IsCancellationRequested)
                    return;
                
                // Shown again for this reload after the wait.
                LoadingBar = true;
            }

            // Captured before the query so a later reload's cancel is seen after the await.
            var token = _cts.Token;
            int totalRows = 0;
            ArrayResult<OrderInfo>? serviceModels = null;
            try
            {
                (totalRows, serviceModels) = await _queryBase.GetOrderInfoPageAsync(filters, pageModel, OrderBy, locator);
            }
            catch (OperationCanceledException)
            {
                // A newer reload cancelled this one and shows its own page.
                return;
            }
            catch (Exception ex)
            {
                // A failed query shows as the library's failed result does: no rows, a total of 0.
                LogManager.For("App").Error("OrderList", ex.Message, ex);
            }

            // A newer reload started while this query ran, so its rows are stale.
            if (token.IsCancellationRequested)
                return;

            // Written only by the reload whose token is still live.
            Page.TotalRows = totalRows;

            TotalResultString = $"{totalRows}";
            // Shows the zero-based row range, e.g. page 3 with 50 rows gives "400 - 450" and a
            // full page 2 gives "200 - 400"; with no result the null comparison is false and the
            // full-page upper bound is shown.
            PageViewString = $"{Page.PageSize * (Page.PageIndex - 1)} - {(serviceModels?.Values?.Count < Page.PageSize ? (Page.PageSize * (Page.PageIndex - 1)) + serviceModels.Values.Count : Page.PageSize * Page.PageIndex)}";

            // Cleared again because rows may have been added elsewhere since the first clear.
            Rows.Clear();

            if (serviceModels?.Values != null)
                foreach (var s in serviceModels.Values)
                    Rows.Add(new OrderInfoViewModel( s ));

            // Updated after the rows so LastPageCommand and the page selector use the new count.
            MaxPage = TotalPages;
            CurrentPage = Page.PageIndex;

            LoadingBar = false;
            OrderInfoPageHelper.SetPageProgressIndicator(false);

            (PrevPageCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (NextPageCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (FirstPageCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (LastPageCommand as RelayCommand)?.RaiseCanExecuteChanged();

            // Re-enabled last, once rows, totals and command states are all current.
            PageSelectorEnabled = true;
        }

        public bool SearchBarFilterEnabled { get => _searchBarFilterEnabled; set { _searchBarFilterEnabled = value; OnPropertyChanged("SearchBarFilterEnabled"); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _searchBarFilterEnabled = false;

        public string SearchBarText { get => _searchBarText; set { _searchBarText = value; OnPropertyChanged("SearchBarText"); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _searchBarText = "";

        /// <summary>
        /// Set by ReloadPageBySearchBar so its own locator change does not start a second reload.
        /// </summary>
        private bool _locSetInternal = false;

        /// <summary>
        /// Builds an OR group that matches srcText, case-insensitively and by the given mode, in
        /// any of four columns, then reloads from page 1 with it switched on.
        /// </summary>
        public async Task ReloadPageBySearchBar(string srcText, QueryLocator locator, TextMatchMode matchMode)
        {
            _searchBarFilter = new QueryFilterGroup()
            {
                UseOr = true,
                SeparatedWhere = true,
                 Filters = new QueryFilter[] { new OracleTextMatchQueryFilter { Column = "JOB", SrcText = srcText, MatchMode = matchMode, CaseSensitive = false }, 
                                   new OracleTextMatchQueryFilter { Column = "ORDER_NUMBER", SrcText = srcText, MatchMode = matchMode, CaseSensitive = false }, 
                                   new OracleTextMatchQueryFilter { Column = "PRODUCT_DEFINITION", SrcText = srcText, MatchMode = matchMode, CaseSensitive = false },
                                   new OracleTextMatchQueryFilter { Column = "PRODUCT_VERSION", SrcText = srcText, MatchMode = matchMode, CaseSensitive = false }
                                 }
            };

            SearchBarFilterEnabled = true;

            SearchBarText = srcText;
            // Assigning through the property would otherwise make the PropertyChanged handler
            // reload as well; the flag leaves only the explicit reload below.
            if (SelectedLocator != (int)locator)
            {
                _locSetInternal = true;
                SelectedLocator = (int)locator;
            }

            await ReloadPageAsync(true);
        }
    }
}
