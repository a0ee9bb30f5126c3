/*
 * Shows one order across five switchable sub-pages. The control passes its Loaded event and any
 * OrderPageArgContext tag to its view model. The view model keeps the current order name, swaps
 * SelectedPage whenever SelectedIndex changes, and loads that page through InitPage. A search
 * command opens a pop-up. Each of its search, preview-select and refresh events first closes the
 * pop-up and then runs a query or reload. A single search hit on a non-list page loads that order
 * directly. Several hits switch to the list page and reload it with the same search.
 */
using AnalyseToolWpf.Pages.OrderInfoPageSubPages;
using AnalyseToolWpf.Pages.OrderSearchPage.OrderInfoPageSubPages;
using AnalyseToolWpf.Pages.OrderSearchPage.PopUp;
using AnalyseToolWpf.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AnalyseToolWpf.Pages.OrderSearchPage
{
    /// <summary>
    /// Interaction logic for OrderInfoPage.xaml
    /// </summary>
    public partial class OrderInfoPage : UserControl
    {
        public OrderInfoPage()
        {
            InitializeComponent();

            // Loaded can fire each time the control re-enters the visual tree, so InitContext
            // guards with _isLoaded. This relies on DataContext already being an
            // OrderInfoPageViewModel.
            Loaded += (s, a) =>
            {
                CurrentViewModel.InitContext();
            };
        }

        /// <summary>
        /// Set custom tag
        /// </summary>
        /// <param name="tag"></param>
        public void SetPageTab(object tag)
        {
            // Tags of any other type are ignored.
            if (tag is OrderPageArgContext context)
                CurrentViewModel.TagSet(context);
        }

        /// <summary>
        /// Get current view model
        /// </summary>
        private OrderInfoPageViewModel CurrentViewModel => DataContext as OrderInfoPageViewModel;
    }

    /// <summary>
    /// Order page view model
    /// </summary>
    public sealed class OrderInfoPageViewModel : DataObjects.ViewModelBase
    {
        /// <summary>
        /// Set after the first initialisation or by TagSet, so later Loaded events do not reset the
        /// view to the list page.
        /// </summary>
        private bool _isLoaded;

        /// <summary>
        /// Job of the order shown on the detail pages. It is set by a single search hit or a
        /// preview selection and passed to each page's InitDataAsync.
        /// </summary>
        private string _orderName;

        public OrderInfoPageViewModel()
        {
            // A new search bar view model is built on every click, seeded with the current order
            // name.
            SearchBarViewButtonCommand = new RelayCommand(async (_) =>
            {
                var searchBar = new OrderSearchBarViewModel(_orderName);
                
                searchBar.OnSearchExecute += async (o, args) =>
                {
                    // The pop-up is closed before the query is awaited, so the results load after
                    // it is gone.
                    PopUpHelper.ClosePopUp();

                    await SearchBarSrcData(args.SrcText, args.Locator, args.MatchMode);
                };

                searchBar.OnPreviewSelect += async (o, args) =>
                {
                    PopUpHelper.ClosePopUp();

                    await SearchBarSelData(args);
                };

                searchBar.OnRefresh += async (o, args) =>
                {
                    PopUpHelper.ClosePopUp();

                    await SearchBarRefresh();
                };

                var popupArgs = new PopUps.InternalPopUpArgs
                {
                    CustomContent = new OrderSearchBarPopUp(searchBar),
                    VerticalContentAlignment = VerticalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    ExternalModeEnabled = false
                };
  
                PopUpHelper.ShowPopUp(popupArgs);
            });
        }

        /// <summary>
        /// Initialize when loaded
        /// </summary>
        public async void InitContext()
        {
            // Runs only once. Setting index 0 already starts an unawaited InitPage through
            // SetPage, and the awaited call below then initialises the list page again.
            if (!_isLoaded)
            {
                SelectedIndex = 0;

                await InitPage();

                _isLoaded = true;
            }
        }
        #region Page managing

        /// <summary>
        /// Set tag
        /// </summary>
        /// <param name="argContext"></param>
        public async void TagSet(OrderPageArgContext argContext)
        {
            if (argContext == null)
                return;

            // Clamps the requested page and writes it back into the caller's object. For example,
            // -3 becomes 0, and 9 with five pages becomes 4.
            if (argContext.PageIndex < 0)
                argContext.PageIndex = 0;

            if (argContext.PageIndex >= _pages.Count)
                argContext.PageIndex = _pages.Count - 1;

            // A page opened by a tag gets its first Loaded only after this; counting it as loaded
            // keeps InitContext from switching back to the list.
            _isLoaded = true;
            SelectedIndex = argContext.PageIndex;

            // A tag search uses no locator and exact matching, so the tag must equal one of the
            // searched columns.
            if (!string.IsNullOrWhiteSpace(argContext.SrcTag))
            {
                await SearchBarSrcData(argContext.SrcTag, AnalyseToolQueryExtension.Objects.QueryLocator.None, Controls.GridHeaderFilters.Filtering.Core.Enums.TextMatchMode.Equals);
            }
        }

        /// <summary>
        /// Starts on the list page. The static _pages list is initialised before any instance field
        /// reads it.
        /// </summary>
        private object _selectedPage = _pages[0];

        public object SelectedPage
        {
            get => _selectedPage;
            set
            {
                _selectedPage = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #region Page index
        /// <summary>
        /// -1 means nothing has been chosen yet. The raw value is stored unclamped, so setting 7
        /// keeps 7 here while SetPage shows page 4, and the later SelectedIndex == 0 checks see 7.
        /// </summary>
        private int _selectedIndex = -1;

        /// <summary>
        /// Get/set selected menu index
        /// </summary>
        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                _selectedIndex = value;
                OnPropertyChanged();

                SetPage(value);
            }
        }

        #region Info page
        /// <summary>
        /// Cleared at the start of every search and set again by InitPage once a non-blank order
        /// name exists.
        /// </summary>
        private bool _orderInfoLoaded = false;

        /// <summary>
        /// Whether an order is loaded
        /// </summary>
        public bool OrderInfoLoaded
        {
            get => _orderInfoLoaded;
            set
            {
                _orderInfoLoaded = value;
                OnPropertyChanged();
            }
        }
        #endregion

        /// <summary>
        /// Set the actual page
        /// </summary>
        /// <param name="index"></param>
        private void SetPage(int index)
        {
            if (index < 0)
                index = 0;

            if (index >= _pages.Count)
                index = _pages.Count - 1;

            SelectedPage = _pages[index];

            // Fire-and-forget, so the SelectedIndex setter returns before the page's data has
            // loaded.
            _ = InitPage();
        }

        /// <summary>
        /// Set page index
        /// </summary>
        /// <param name="index"></param>
        public void PageSel(int index)
        {
            SelectedIndex = index;
        }
        #endregion
        #region Pages
        public ICommand SearchBarViewButtonCommand { get; }

        /// <summary>
        /// Menu pages
        /// </summary>
        private static List<object> _pages = new List<object>
        {
            new OrderListPage
            {
                // Static, so every view model shares the same page instances and their view
                // models. The search methods assume index 0 is the list page. OrderHistoryPage
                // gets no DataContext here, and InitPage skips it.
                DataContext = new OrderListPageViewModel()
            },
            new OrderDetailsPage
            {
                DataContext = new OrderDetailsPageViewModel()
            },
            new OrderOperationsPage
            {
                DataContext = new OrderOperationsPageViewModel()
            },
            new OrderInventoryPage
            {
                DataContext = new OrderInventoryPageViewModel()
            },
            new OrderHistoryPage()
        };
        #endregion

        #region Other      
        // Ha elindítjuk a keresőt
        public async Task SearchBarSrcData(string srcOrder, AnalyseToolQueryExtension.Objects.QueryLocator locator, Controls.GridHeaderFilters.Filtering.Core.Enums.TextMatchMode matchMode)
        {
            // Cleared before the query, so a search with no hit leaves it false.
            OrderInfoLoaded = false;

            // One OR group over JOB, ORDER_NUMBER, PRODUCT_DEFINITION and PRODUCT_VERSION, all
            // matched case-insensitively. A match in any one of these columns counts.
            var filter = new AnalyseToolQueryExtension.Objects.QueryFilter[]
            {
                new AnalyseToolQueryExtension.Objects.QueryFilterGroup
                {
                    UseOr = true,
                    Filters = new AnalyseToolQueryExtension.Objects.QueryFilter[]
                    {
                        new Controls.GridHeaderFilters.Filtering.RemoteAdapters.OracleTextMatchQueryFilter
                        {
                            Column = "JOB",
                            SrcText = srcOrder,
                            MatchMode = matchMode,
                            CaseSensitive = false
                        },

                        new Controls.GridHeaderFilters.Filtering.RemoteAdapters.OracleTextMatchQueryFilter
                        {
                            Column = "ORDER_NUMBER",
                            SrcText = srcOrder,
                            MatchMode = matchMode,
                            CaseSensitive = false
                        },

                        new Controls.GridHeaderFilters.Filtering.RemoteAdapters.OracleTextMatchQueryFilter
                        {
                            Column = "PRODUCT_DEFINITION",
                            SrcText = srcOrder,
                            MatchMode = matchMode,
                            CaseSensitive = false
                        },

                        new Controls.GridHeaderFilters.Filtering.RemoteAdapters.OracleTextMatchQueryFilter
                        {
                            Column = "PRODUCT_VERSION",
                            SrcText = srcOrder,
                            MatchMode = matchMode,
                            CaseSensitive = false
                        }
                    }
                }
            };

            var order = new AnalyseToolQueryExtension.Objects.QueryOrder
            {
                Column = "UPDATED",
                OrderType = AnalyseToolQueryExtension.Objects.QueryOrderType.Desc
            };

            // Two rows are enough to tell a single match from several.
            var queryPage = new AnalyseToolQueryExtension.Objects.QueryPage
            {
                PageSize = 2,
                PageIndex = 1
            };

            // CancellationToken.None means this query cannot be cancelled from here.
            var (count, orders) = await new AnalyseToolQueryExtension.Query(CancellationToken.None).GetOrderInfoPageAsync(filter, queryPage, order, locator);

            #region One result
            // If orders or Values is null, both comparisons are false and nothing happens. Zero
            // results also fall through without any change.
            if (orders?.Values?.Count() == 1)
            {
                // On the list page a single hit only reloads the list with the same search, and
                // _orderName stays unchanged.
                if (SelectedIndex == 0)
                {
                    if (_pages[0] is OrderListPage listPage)
                        if (listPage.DataContext is OrderListPageViewModel listModel)
                            await listModel.ReloadPageBySearchBar(srcOrder, locator, matchMode);
                }
                else
                {
                    // The hit's Job becomes the order name that the active detail page loads.
                    _orderName = orders.Values.First().Job;

                    await InitPage(false);
                }
            }
            #endregion
            #region Multiple results
            else if (orders?.Values?.Count() > 1)
            {
                // Switching to index 0 starts the list page's InitPage through SetPage before the
                // list is reloaded with the search terms.
                PageSel(0);

                if (_pages[0] is OrderListPage listPage)
                    if (listPage.DataContext is OrderListPageViewModel listModel)
                        await listModel.ReloadPageBySearchBar(srcOrder, locator, matchMode);
            }
            #endregion
        }

        public async Task SearchBarSelData(OrderSearchPreviewInfoViewModel model)
        {
            // The selected order replaces the current one even when the list page is showing.
            _orderName = model.Order;

            // Ha listában vagyunk, akkor egy plusz reload
            if (SelectedIndex == 0)
            {
                // The locator follows the preview's IsOnline flag: Online if true, otherwise
                // History. The direct casts assume _pages[0] is the list page with its list view
                // model.
                await ((OrderListPageViewModel)((OrderListPage)_pages[0]).DataContext).ReloadPageBySearchBar(model.Order, model.IsOnline ? AnalyseToolQueryExtension.Objects.QueryLocator.Online : AnalyseToolQueryExtension.Objects.QueryLocator.History, Controls.GridHeaderFilters.Filtering.Core.Enums.TextMatchMode.Equals);
            }
            else
            {
                // Rebuild active view
                await InitPage(false);
            }
        }

        /// <summary>
        /// Same as rebuilding the active page, but each page's refresh call also runs.
        /// </summary>
        public async Task SearchBarRefresh()
        {
            await InitPage(true);
        }

        /// <summary>
        /// Initialize the selected page
        /// </summary>
        public async Task InitPage(bool refreshContext = false)
        {
            // A blank name leaves OrderInfoLoaded as it is rather than clearing it.
            if (!string.IsNullOrWhiteSpace(_orderName))
                OrderInfoLoaded = true;

            // Chooses the work by page type. Each detail page gets _orderName, which is still null
            // before any search or selection.
            switch (SelectedPage)
            {
                case OrderListPage page:
                    // The list page initialises without the order name. With refreshContext true
                    // it also reloads its rows.
                    await (page.DataContext as OrderListPageViewModel).InitializeAsync();
                    
                    if (refreshContext)
                        await (page.DataContext as OrderListPageViewModel).ReloadPageAsync(true);
                    
                    break;

                case OrderDetailsPage page:
                    // InitDataAsync runs before RefreshDataAsync, so a refresh always acts on the
                    // current order.
                    await (page.DataContext as OrderDetailsPageViewModel).InitDataAsync(_orderName);

                    if (refreshContext)
                        await (page.DataContext as OrderDetailsPageViewModel).RefreshDataAsync();
                    
                    break;

                case OrderOperationsPage page:
              
                    await (page.DataContext as OrderOperationsPageViewModel).InitDataAsync(_orderName);

                    if (refreshContext)
                        await (page.DataContext as OrderOperationsPageViewModel).RefreshDataAsync();
                    
                    break;

                case OrderInventoryPage page:
                    await (page.DataContext as OrderInventoryPageViewModel).InitDataAsync(_orderName);

                    if (refreshContext)
                        await (page.DataContext as OrderInventoryPageViewModel).RefreshDataAsync();

                    break;

                // The history page has no loading step here.
                case OrderHistoryPage _:
                    break;
            }
        }
        #endregion
    }
}
