/*
 * Drives the order information screen: five sub-pages, each a view paired with its own view model,
 * are switched by index, and the current order name is pushed into whichever page is shown. The
 * search bar command opens a popup whose view model reports a text search, a picked preview entry
 * or a refresh through events, and each handler closes the popup before querying. A text search
 * runs a small query, and the number of matches decides whether the list page reloads or the
 * single match's job becomes the current order. The sub-pages sit in a static list, so every
 * instance of this view model shares them and their view models.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AnalyseToolQueryExtension;
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.CustomControls.GridFilter.Filtering.Descriptors;
using AnalyseToolWpf.PopUps;
using AnalyseToolWpf.Services;

namespace AnalyseToolWpf.Pages
{
    public class OrderInfoPageViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Makes InitContext run once per instance, but it is set only after the first InitPage
        /// finishes, so a second call made while that await is pending runs again.
        /// </summary>
        private bool _isLoaded;
        
        public async void InitContext()
        {
            if (_isLoaded)
                return;

            // Because _selectedIndex starts at -1, this goes through the setter, which selects the
            // list page and starts an InitPage of its own without awaiting it, before the awaited
            // one below.
            SelectedIndex = 0;
            await InitPage();

            _isLoaded = true;
        }
        
        /// <summary>
        /// _pages is static, so it is filled before any instance exists; each instance therefore
        /// starts on the list page at index 0 while _selectedIndex still holds -1.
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

        private int _selectedIndex = -1;
        /// <summary>
        /// The order handed to the details, operations and inventory pages and used to seed the
        /// search popup; it changes on a picked preview or on a single-match search away from the
        /// list page.
        /// </summary>
        private string _orderName;

        /// <summary>
        /// The setter raises a change and swaps the page on every assignment, even when the value
        /// is the same.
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

        private bool _orderInfoLoaded = false;

        /// <summary>
        /// Cleared at the start of each text search and set again by InitPage only when an order
        /// name is present.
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


        /// <summary>
        /// Clamps into the five pages, e.g. 7 gives the history page at 4 and -3 gives the list
        /// page, while SelectedIndex keeps the unclamped value; the page's InitPage is started but
        /// not awaited.
        /// </summary>
        private void SetPage(int index)
        {
#pragma warning disable CS4014
            if (index < 0) index = 0;
            if (index >= _pages.Count) index = _pages.Count - 1;
            SelectedPage = _pages[index];
            InitPage(false);
#pragma warning restore CS4014
        }

        public void PageSel(int index)
        {
            SelectedIndex = index;
        }


        #region SearchBar

        public ICommand SearchBarViewButtonCommand { get; }

        public OrderInfoPageViewModel()
        {
            // Each execution builds a new search view model seeded with the current order name and
            // wires its three events onto that new object.
            SearchBarViewButtonCommand = new RelayCommand(async _ =>
            {
                var srcContext = new OrderSearchBarViewModel(_orderName);


                srcContext.OnSearchExecute += async (o, args) =>
                {
                    // The popup is closed first, so it is gone before the query awaits.
                    InternalPopUpHelper.ClosePopUp();
                    await SearchBarSrcData(args.SrcText, args.Locator, args.MatchMode);
                };
                
                srcContext.OnPreviewSelect += async (o, args) =>
                {
                    InternalPopUpHelper.ClosePopUp();
                    await SearchBarSelData(args);
                };

                srcContext.OnRefresh += async (o, args) =>
                {
                    InternalPopUpHelper.ClosePopUp();
                    await SearchBarRefresh();
                };
                
                InternalPopUpHelper.ShowPopUp(new InternalPopUpArgs()
                {
                    CustomContent =
                        new OrderSearchBarPopUp(srcContext),
                    VerticalContentAlignment = VerticalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    ExternalModeEnabled = false
                });
            });
        }

        #endregion


        /// <summary>
        /// The requested page index is clamped and written back into argContext, then a non-blank
        /// SrcTag runs an exact search with no locator, as if typed into the search bar.
        /// </summary>
        public async void TagSet(OrderPageArgContext argContext)
        {
            if (argContext == null) return;
            if (argContext.PageIndex < 0) argContext.PageIndex = 0;
            if (argContext.PageIndex >= _pages.Count) argContext.PageIndex = _pages.Count - 1;
            SelectedIndex = argContext.PageIndex;
            if (!string.IsNullOrWhiteSpace(argContext.SrcTag))
            {
                await SearchBarSrcData(argContext.SrcTag,
                    QueryLocator.None,
                    TextMatchMode.Equals);
            }
        }

        public async Task SearchBarSrcData(string srcOrder, QueryLocator locator, TextMatchMode matchMode)
        {
            // Any exception ends the search, with OrderInfoLoaded left false, and its message shows
            // in the snackbar.
            try
            {
                OrderInfoLoaded = false;

                // A single OR group: a row matches when any of the four columns matches the text
                // under the chosen mode, ignoring case.
                var filters = new[]
                {
                    new QueryFilterGroup
                    {
                        UseOr = true,
                        Filters = new QueryFilter[]
                        {
                            new TextFilterDescriptor()
                            {
                                Column = "JOB",
                                Text = srcOrder,
                                Mode = matchMode,
                                CaseSensitive = false,
                            },
                            new TextFilterDescriptor()
                            {
                                Column = "ORDER_NUMBER",
                                Text = srcOrder,
                                Mode = matchMode,
                                CaseSensitive = false,
                            },
                            new TextFilterDescriptor()
                            {
                                Column = "PRODUCT_DEFINITION",
                                Text = srcOrder,
                                Mode = matchMode,
                                CaseSensitive = false
                            },
                            new TextFilterDescriptor()
                            {
                                Column = "PRODUCT_VERSION",
                                Text = srcOrder,
                                Mode = matchMode,
                                CaseSensitive = false
                            },
                        }
                    }
                };

                var sort = new QueryOrder
                {
                    Column = "UPDATED",
                    OrderType = QueryOrderType.Desc
                };

                // Two rows are enough to tell no match, one match or several apart, which is all
                // the branches below need.
                var page = new QueryPage
                {
                    PageSize = 2,
                    PageIndex = 1
                };

                var result = await new Query()
                    .GetOrderInfoPageAsync(filters, page, sort, locator);

                // Several matches switch to the list page and let it run the full search; a null
                // result makes this and the count check below compare false, so zero or missing
                // results leave only OrderInfoLoaded false.
                if (result.Result?.Values?.Count() > 1)
                {
                    PageSel(0);
                    if (_pages[0] is OrderInfoPageSubPages.OrderListPage pg
                        && pg.DataContext is OrderInfoPageSubPages.OrderListPageViewModel ctx)
                    {
#pragma warning disable CS4014 // Mert a UI szál nem várja meg a lekérdezést, awaitelve lefagy a UI!
                        ctx.ReloadPageBySearchBar(srcOrder, locator, matchMode);
#pragma warning restore CS4014
                    }
                }
                else
                {
                    // With one match the list page, if showing, runs the search itself; any other
                    // page takes the row's Job as the new order name and reloads with it.
                    if (result.Result?.Values?.Count() == 1)
                    {
                        if (SelectedIndex == 0)
                        {
                            if (_pages[0] is OrderInfoPageSubPages.OrderListPage pg
                                && pg.DataContext is OrderInfoPageSubPages.OrderListPageViewModel ctx)
                            {
#pragma warning disable CS4014 // Mert a UI szál nem várja meg a lekérdezést, awaitelve lefagy a UI!
                                ctx.ReloadPageBySearchBar(srcOrder, locator, matchMode);
#pragma warning restore CS4014
                            }
                        }
                        else
                        {
                            _orderName = result.Result.Values.First().Job;
                            await InitPage();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                StaticSettings.InvokeSnackBar(ex.Message);
            }
        }

        public async Task SearchBarSelData(OrderSearchPreviewInfoViewModel model)
        {
            // The picked order becomes current on either branch, so later page switches use it.
            _orderName = model.Order;

            if (SelectedIndex == 0)
            {
                // On the list page the preview is searched exactly, online only when IsOnline is
                // true; false and null both give offline.
                await ((OrderInfoPageSubPages.OrderListPageViewModel)((OrderInfoPageSubPages.OrderListPage)_pages[0])
                    .DataContext).ReloadPageBySearchBar(
                    model.Order,
                    model.IsOnline == true ? QueryLocator.Online : QueryLocator.Offline,
                    TextMatchMode.Equals);
            }
            else
            {
                await InitPage();
            }
        }

        public async Task SearchBarRefresh()
        {
            // InitPage with refreshContext set first initialises the current page and then forces
            // it to reload.
            await InitPage(true);
        }

        public async Task InitPage(bool refreshContext = false)
        {
            // OrderInfoLoaded is only ever set true here, never cleared.
            if (!string.IsNullOrWhiteSpace(_orderName))
            {
                OrderInfoLoaded = true;
            }

            // Each page type is initialised through its own view model; the list page takes no
            // order name, the others take _orderName, and the history page does nothing.
            switch (SelectedPage)
            {
                case OrderInfoPageSubPages.OrderListPage page:
                    await ((OrderInfoPageSubPages.OrderListPageViewModel)page.DataContext).InitializeAsync();
                    if (refreshContext)
                        await ((OrderInfoPageSubPages.OrderListPageViewModel)page.DataContext).ReloadPageAsync(true);
                    break;
                case OrderInfoPageSubPages.OrderDetailsPage page:
                    await ((OrderInfoPageSubPages.OrderDetailsPageViewModel)page.DataContext).InitDataAsync(_orderName);
                    if (refreshContext)
                        await ((OrderInfoPageSubPages.OrderDetailsPageViewModel)page.DataContext).RefreshDataAsync();
                    break;
                case OrderInfoPageSubPages.OrderOperationsPage page:
                    await ((OrderInfoPageSubPages.OrderOperationsPageViewModel)page.DataContext).InitDataAsync(_orderName);
                    if (refreshContext)
                        await ((OrderInfoPageSubPages.OrderOperationsPageViewModel)page.DataContext).RefreshDataAsync();
                    break;
                case OrderInfoPageSubPages.OrderInventoryPage page:
                    await ((OrderInfoPageSubPages.OrderInventoryPageViewModel)page.DataContext).InitDataAsync(_orderName);
                    if (refreshContext)
                        await ((OrderInfoPageSubPages.OrderInventoryPageViewModel)page.DataContext).RefreshDataAsync();
                    break;
                case OrderInfoPageSubPages.OrderHistoryPage _:
                    break;
            }
        }


        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(
            [CallerMemberName] string propertyName = null)
        {
            // propertyName is filled in from the calling member's name when the caller passes
            // none.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        #endregion

        /// <summary>
        /// The order fixes the page indices: 0 list, 1 details, 2 operations, 3 inventory, 4
        /// history; only the history page gets no view model here.
        /// </summary>
        private static List<object> _pages = new List<object>(5)
        {
            new OrderInfoPageSubPages.OrderListPage()
            {
                DataContext = new OrderInfoPageSubPages.OrderListPageViewModel()
            },

            new OrderInfoPageSubPages.OrderDetailsPage()
            {
                DataContext = new OrderInfoPageSubPages.OrderDetailsPageViewModel()
            },

            new OrderInfoPageSubPages.OrderOperationsPage()
            {
                DataContext = new OrderInfoPageSubPages.OrderOperationsPageViewModel()
            },

            new OrderInfoPageSubPages.OrderInventoryPage()
            {
                DataContext = new OrderInfoPageSubPages.OrderInventoryPageViewModel()
            },

            new OrderInfoPageSubPages.OrderHistoryPage()
        };
    }
}
