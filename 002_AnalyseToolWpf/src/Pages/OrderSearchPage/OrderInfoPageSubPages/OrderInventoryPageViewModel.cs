/*
 * Loads and pages the inventory units of one order for a grid, with a unit-state switch and remote
 * column filters. A reload can start from a page command, from the grid's filter/sort callback,
 * from a change of SelectedUnitState, or from InitDataAsync and RefreshDataAsync. ReloadPageAsync
 * merges the stored grid filters with the state filter, queries one page, and then updates the row
 * collection, the counters and the paging commands. Reloads can overlap. Each later reload cancels
 * the previous one's token and makes a new Query, so only the newest reload writes its results.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using AnalyseToolQueryExtension;
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.RemoteAdapters;
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Logging;
using AnalyseToolWpf.PopUps;
using AnalyseToolWpf.Services;
using CodingSeb.Localization;

namespace AnalyseToolWpf.Pages.OrderSearchPage.OrderInfoPageSubPages;

public class OrderInventoryPageViewModel : ViewModelBase
{
    public ICommand NextPageCommand { get; }
    public ICommand LastPageCommand { get; }
    public ICommand PrevPageCommand { get; }
    public ICommand FirstPageCommand { get; }
    public ICommand ExportToExcelCommand { get; }
    public ICommand OpenInListSearchCommand { get; }
    public ICommand DoubleClickCommand { get; }

    public bool LoadingBar
    {
        get; 
        set
        {
            field = value;
            OnPropertyChanged(nameof(LoadingBar));
        }
    } = false;

    public int CurrentPage
    {
        get;
        set
        {
            field = value;
            OnPropertyChanged(nameof(CurrentPage));
        }
    } = 1;

    public int MaxPage
    {
        get;
        set
        {
            field = value;
            OnPropertyChanged(nameof(MaxPage));
        }
    } = 1;

    /// <summary>
    /// Rounds up a partial last page, so 1234 rows at 500 per page give 3 pages, and 0 rows give 0.
    /// </summary>
    public int TotalPages => (int)Math.Ceiling((double)Page.TotalRows / Page.PageSize);

    /// <summary>
    /// 0 keeps units where at least one quantity is not "0", 2 keeps units where all four are "0",
    /// and any other value adds no state filter. Every assignment raises PropertyChanged, even an
    /// unchanged value, and so starts a reload.
    /// </summary>
    public int SelectedUnitState
    {
        get;
        set
        {
            field = value;
            OnPropertyChanged(nameof(SelectedUnitState));
        }
    } = 0;

    public string TotalResultString
    {
        get;
        set
        {
            field = value;
            OnPropertyChanged(nameof(TotalResultString));
        }
    } = "0";

    public string PageViewString
    {
        get;
        set
        {
            field = value;
            OnPropertyChanged(nameof(PageViewString));
        }
    } = "0 - 0";

    /// <summary>
    /// Holds only the current page's rows, and is cleared at the start of each reload.
    /// </summary>
    public ObservableCollection<OrderInventoryUnitViewModel> Rows { get; } = new();
    public RemoteGridFilterSet RemoteGridFilterSet { get; } = new();
    /// <summary>
    /// Replaced by the grid's filter callback. ReloadPageAsync copies it before adding the state
    /// filters, so those never build up here across reloads.
    /// </summary>
    public List<QueryFilter> Filters { get; set; } = new();
    public GridPage Page { get; } = new()
    {
        PageIndex = 1,
        PageSize = 500,
        TotalRows = 0
    };
    /// <summary>
    /// Sorts by UPDATED, newest first, until the grid sends its own sort.
    /// </summary>
    public QueryOrder OrderBy { get; set; } = new()
    {
        Column = "UPDATED",
        OrderType = QueryOrderType.Desc
    };
    
    /// <summary>
    /// Order whose units are shown. Null or empty means no query is run.
    /// </summary>
    private string? _order;
    /// <summary>
    /// Created on the first reload. Each later reload replaces it, so its token belongs to the
    /// newest reload.
    /// </summary>
    private Query? _queryBase;
    /// <summary>
    /// Cancelled and replaced at the start of each reload after the first one, which ends any query
    /// still running.
    /// </summary>
    private CancellationTokenSource _cts = new();

    public OrderInventoryPageViewModel()
    {
        RemoteGridFilterSet.RegisterText("UNIT_ID_IN", "UNIT_ID_IN");
        RemoteGridFilterSet.RegisterText("UNIT_ID_IN_TYPE", "UNIT_ID_IN_TYPE");
        RemoteGridFilterSet.RegisterText("PROCESS_STEP_ID", "PROCESS_STEP_ID");
        RemoteGridFilterSet.RegisterText("PROCESS_STEP", "PROCESS_STEP");
        RemoteGridFilterSet.RegisterText("EQUIPMENT", "EQUIPMENT");
        RemoteGridFilterSet.RegisterText("SUBSET_ID_L", "SUBSET_ID_L");
        RemoteGridFilterSet.RegisterText("USER_STR_DESCRIPT", "USER_STR_DESCRIPT");
        RemoteGridFilterSet.RegisterDateTime("CREATED", "CREATED");
        RemoteGridFilterSet.RegisterDateTime("UPDATED", "UPDATED");
        // Filter set errors are only logged, and the grid is left as it was.
        RemoteGridFilterSet.QueryErrorHandler = ex => LogManager.For("App").Error("QueryFilterSet", "Filter set exception", ex);
        // The grid's filters and sort are stored so that later page changes and state switches
        // reuse them. They change the rows, so the reload starts again from page 1.
        RemoteGridFilterSet.ExecuteQueryAsync = async (filters, orderBy) =>
        {
            OrderBy = orderBy;
            Filters = [..filters];
            await ReloadPageAsync(true);
        };
        
        #region _Commands

        // The command parameter must be the DataGrid itself, and any other argument does nothing.
        // The popup gets one extra column option for column 0 with the localized status header.
        ExportToExcelCommand = new RelayCommand(dg =>
        {
            if (dg is not DataGrid grid) return;
            
            var opts = new ExportColumnOption[]
            {
                new(0, Loc.Tr("Pages.OrderSearch.List.SearchOrdersGrid.Status", "Státusz"), null, true)
            };
            
            var popup = new DataGridExportPopUp("ORDER_INVENTORY_LIST", grid, opts);
            
            PopUpHelper.ShowPopUp(new InternalPopUpArgs
            {
                VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch,
                ExternalWindowButtons = PopUpExternalWindowButtons.All,
                ExternalWindowHeight = 600,
                ExternalWindowWidth = 900,
                MinHeight = 600,
                MinWidth = 600,
                Content = popup
            });
        });

        // Passes only the unit ids of the rows on the current page, not the whole result.
        OpenInListSearchCommand = new RelayCommand(_ =>
        {
            ListSearchPage.ListSearchPageHelper.GoToPageAndSearch(Rows.Select(x => x.UnitId).ToArray());
        });

        DoubleClickCommand = new RelayCommand(arg =>
        {
            if(arg is not OrderInventoryUnitViewModel obj) return;
            UnitSearchPage.UnitSearchPageHelper.GoToPageAndSearch(obj.UnitId);
        });
        
        // Enabled while rows remain past this page. On page 2 of 1234 rows, 2 × 500 = 1000 < 1234,
        // so it is enabled. On page 3, 1500 is not less than 1234, so it is disabled.
        NextPageCommand = new RelayCommand(//Forward page
            async _ =>
            {
                Page.PageIndex++;
                await ReloadPageAsync();
            },
            a => Page.PageIndex * Page.PageSize < Page.TotalRows);
        PrevPageCommand = new RelayCommand(//Prev page
            async void (_) =>
            {
                // Repeats the CanExecute check, because Execute can still be called directly.
                if (Page.PageIndex <= 1) return;

                Page.PageIndex--;
                await ReloadPageAsync();
            },
            a => Page.PageIndex > 1);
        LastPageCommand = new RelayCommand(//Last page
            async void (_) =>
            {
                // MaxPage comes from the last finished reload, so it matches the filters used
                // then.
                Page.PageIndex = MaxPage;
                await ReloadPageAsync();
            },
            a => Page.PageIndex < MaxPage);
        FirstPageCommand = new RelayCommand(
            async void (_) =>
            {
                Page.PageIndex = 1;
                await ReloadPageAsync();
            },
            a => Page.PageIndex > 1);
        
        #endregion

        // Switching the unit state changes which rows exist, so paging starts over at page 1.
        PropertyChanged += async (_, args) =>
        {
            if(args.PropertyName == nameof(SelectedUnitState))
            {
                await ReloadPageAsync(true);
            }
        };
    }

    /// <summary>
    /// Reloads only when the order changes, so reopening the same order keeps the loaded page.
    /// </summary>
    public async Task InitDataAsync(string order)
    {
        if (_order != order)
        {
            _order = order;
            await ReloadPageAsync();
        }
    }

    /// <summary>
    /// Clears _order so that InitDataAsync sees a change and reloads the same order. If no order
    /// was set, both are null and nothing loads.
    /// </summary>
    public async Task RefreshDataAsync()
    {
        var order = _order;
        _order = null;
        await InitDataAsync(order!);
    }

    /// <summary>
    /// resetToFirst is true when the result set itself changes, which happens with new filters, a
    /// new sort or a new state. Page commands set PageIndex themselves and pass false.
    /// </summary>
    public async Task ReloadPageAsync(bool resetToFirst = false)
    {
        LoadingBar = true;
        OrderInfoPageHelper.SetPageProgressIndicator(true);
        
        // Empties the grid right away, so the old page does not stay visible while the query runs.
        Rows.Clear();
        
        if (resetToFirst)
            Page.PageIndex = 1;
        
        // With no order there is nothing to query, so the cleared grid and the hidden indicators
        // are final.
        if (string.IsNullOrEmpty(_order))
        {
            LoadingBar = false;
            OrderInfoPageHelper.SetPageProgressIndicator(false);
            return;
        }
        
        // Copies the stored grid filters, so the state filters below apply to this query only.
        var filters = new List<QueryFilter>(Filters);
        switch (SelectedUnitState)
        {
            case 0: // Inventory locked unit
                // The four conditions are ORed inside a single group, which matches a unit with
                // any nonzero quantity. Comparisons are on the text "0".
                filters.Add(new QueryFilterGroup
                {
                    Filters =
                    [
                        new OracleTextMatchQueryFilter
                        {
                            CaseSensitive = true,
                            Column = "QTY_CHECKIN",
                            MatchMode = TextMatchMode.NotEquals,
                            SrcText = "0",
                        },
                        new OracleTextMatchQueryFilter
                        {
                            CaseSensitive = true,
                            Column = "QTY_YIELD",
                            MatchMode = TextMatchMode.NotEquals,
                            SrcText = "0",
                        },
                        new OracleTextMatchQueryFilter
                        {
                            CaseSensitive = true,
                            Column = "QTY_LOSS",
                            MatchMode = TextMatchMode.NotEquals,
                            SrcText = "0",
                        },
                        new OracleTextMatchQueryFilter
                        {
                            CaseSensitive = true,
                            Column = "QTY_FAIL",
                            MatchMode = TextMatchMode.NotEquals,
                            SrcText = "0",
                        },
                    ],
                    UseOr = true,
                    SeparatedWhere = true
                });
                break;
            case 2: // Inventory finished unit
                // These are added as separate filters, so a unit must have all four quantities
                // equal to "0".
                filters.AddRange([
                    new OracleTextMatchQueryFilter
                    {
                        CaseSensitive = true,
                        Column = "QTY_CHECKIN",
                        MatchMode = TextMatchMode.Equals,
                        SrcText = "0",
                    },
                    new OracleTextMatchQueryFilter
                    {
                        CaseSensitive = true,
                        Column = "QTY_YIELD",
                        MatchMode = TextMatchMode.Equals,
                        SrcText = "0",
                    },
                    new OracleTextMatchQueryFilter
                    {
                        CaseSensitive = true,
                        Column = "QTY_LOSS",
                        MatchMode = TextMatchMode.Equals,
                        SrcText = "0",
                    },
                    new OracleTextMatchQueryFilter
                    {
                        CaseSensitive = true,
                        Column = "QTY_FAIL",
                        MatchMode = TextMatchMode.Equals,
                        SrcText = "0",
                    },
                ]);
                break;
            default:
                break;
        }
        
        var page = new QueryPage
        {
            PageIndex = Page.PageIndex,
            PageSize = Page.PageSize
        };

        // The first reload has nothing to cancel, so it uses the initial token straight away.
        if (_queryBase == null) _queryBase = new Query(_cts.Token);
        else
        {
            _cts.Cancel();
            _cts = new CancellationTokenSource();
            _queryBase = new Query(_cts.Token);
        
            // Waits briefly so the cancelled call can unwind first. A newer reload started in the
            // meantime runs in this one's place. The bar is then shown again for this reload.
            var cts = _cts;
            await Task.Delay(100);
            if (cts.IsCancellationRequested) return;
            LoadingBar = true;
        }
        
        // Captured after any replacement, so the check after the query tests this reload's own
        // token.
        var token = _cts.Token;
        int total = 0;
        ArrayResult<OrderInventoryUnit>? result = null;
        try
        {
            (total, result) = await _queryBase.GetOrderInventoryPageAsync(_order, filters, page, OrderBy);
        }
        catch (OperationCanceledException)
        {
            // A newer reload cancelled this one and shows its own page.
            return;
        }
        catch (Exception ex)
        {
            // A failed query shows as the library's failed result does: no rows, a total of 0.
            LogManager.For("App").Error("OrderInventory", ex.Message, ex);
        }
        
        // A newer reload started while this query ran, so its rows are stale.
        if (token.IsCancellationRequested) return;
        
        // Stays 0 after a failed query, which disables Next and sets MaxPage to 0.
        Page.TotalRows = total;
        
        TotalResultString = $"{total}";
        // Shows the range of this page as "start - end". On page 2 with 120 rows returned, this
        // gives "500 - 620". A full page 2 gives "500 - 1000".
        PageViewString = $"{Page.PageSize * (Page.PageIndex - 1)} - {(result?.Values?.Count < Page.PageSize ? ((Page.PageSize * (Page.PageIndex - 1)) + result.Values.Count).ToString() : (Page.PageSize * Page.PageIndex).ToString())}";
        
        // Cleared again, so the grid holds only this reload's rows before they are added.
        Rows.Clear();
        if(result?.Values != null) foreach (var r in result.Values) Rows.Add(new OrderInventoryUnitViewModel(r));
        
        MaxPage = TotalPages;
        CurrentPage = Page.PageIndex;
        
        OrderInfoPageHelper.SetPageProgressIndicator(false);
        LoadingBar = false;
        
        (PrevPageCommand as RelayCommand)?.RaiseCanExecuteChanged();
        (NextPageCommand as RelayCommand)?.RaiseCanExecuteChanged();
        (FirstPageCommand as RelayCommand)?.RaiseCanExecuteChanged();
        (LastPageCommand as RelayCommand)?.RaiseCanExecuteChanged();
    }
}
