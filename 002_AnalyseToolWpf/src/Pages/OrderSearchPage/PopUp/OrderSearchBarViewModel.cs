/*
 * Drives a search bar's live order preview and reports the user's choices through events. Setting
 * the locator or match mode, or calling SrcRefresh with new text, cancels any running preview
 * query and starts another that matches the text against four order columns. Its rows become
 * PreviewOrders, and PreviewVisibility shows or hides them. Setting SelectedItem to a preview row
 * raises OnPreviewSelect, the refresh command raises OnRefresh, and InvokeSearch raises
 * OnSearchExecute. The boolean Is... properties are radio-style views over LocatorType and Mode.
 */
using AnalyseToolQueryExtension;
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.RemoteAdapters;
using AnalyseToolWpf.Logging;
using AnalyseToolWpf.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace AnalyseToolWpf.Pages.OrderSearchPage.PopUp
{
    public class OrderSearchBarViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// There is no equality check, so assigning the same value still raises PropertyChanged and
        /// starts a new preview query.
        /// </summary>
        public OrderSearchBarLocatorType LocatorType
        {
            get => _locatorType;
            set
            {
                _locatorType = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Setting true selects All. Setting false does nothing, so unchecking this option leaves
        /// LocatorType unchanged until another option sets it.
        /// </summary>
        public bool IsAllLocator
        {
            get => LocatorType == OrderSearchBarLocatorType.All;
            set
            {
                if (value)
                {
                    LocatorType = OrderSearchBarLocatorType.All;
                }
            }
        }

        public bool IsOnlineLocator
        {
            get => LocatorType == OrderSearchBarLocatorType.Online;
            set
            {
                if (value)
                {
                    LocatorType = OrderSearchBarLocatorType.Online;
                }
            }
        }

        public bool IsHistoryLocator
        {
            get => LocatorType == OrderSearchBarLocatorType.History;
            set
            {
                if (value)
                {
                    LocatorType = OrderSearchBarLocatorType.History;
                }
            }
        }

        public OrderSearchBarMode Mode
        {
            get => _mode;
            set
            {
                _mode = value;
                OnPropertyChanged();

            }
        }

        /// <summary>
        /// Like the locator flags, only a true value changes Mode, and that change starts a new
        /// preview.
        /// </summary>
        public bool IsEqualMode
        {
            get => Mode == OrderSearchBarMode.Equal;
            set
            {
                if (value)
                {
                    Mode = OrderSearchBarMode.Equal;
                }
            }
        }

        public bool IsStartsWithMode
        {
            get => Mode == OrderSearchBarMode.StartsWith;
            set
            {
                if (value)
                {
                    Mode = OrderSearchBarMode.StartsWith;
                }
            }
        }

        public bool IsContainsMode
        {
            get => Mode == OrderSearchBarMode.Contains;
            set
            {
                if (value)
                {
                    Mode = OrderSearchBarMode.Contains;
                }
            }
        }

        public bool IsEndsWithMode
        {
            get => Mode == OrderSearchBarMode.EndsWith;
            set
            {
                if (value)
                {
                    Mode = OrderSearchBarMode.EndsWith;
                }
            }
        }

        /// <summary>
        /// Starts Collapsed and is only switched by PreviewSearchAsync, depending on whether the
        /// latest query returned rows.
        /// </summary>
        public Visibility PreviewVisibility
        {
            get => _previewVisibility;
            set
            {
                _previewVisibility = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Assigning this alone starts no query, because the PropertyChanged handler ignores it.
        /// SrcRefresh sets it and then searches.
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                OnPropertyChanged();
            }
        }

        public object SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds the text passed to the constructor, which may be null.
        /// </summary>
        public string LastSearchText
        {
            get => _lastSearchText;
            set
            {
                _lastSearchText = value;
                OnPropertyChanged();
            }
        }

        public List<OrderSearchPreviewInfoViewModel> PreviewOrders
        {
            get => _previewOrders;
            set
            {
                _previewOrders = value;
                OnPropertyChanged();
            }
        }

        public ICommand RefreshButtonCommand { get; }

        /// <summary>
        /// Preview queries start scoped to Online orders with Contains matching until the user
        /// picks otherwise.
        /// </summary>
        private OrderSearchBarLocatorType _locatorType = OrderSearchBarLocatorType.Online;

        private OrderSearchBarMode _mode = OrderSearchBarMode.Contains;

        private Visibility _previewVisibility = Visibility.Collapsed;

        private string _searchText = string.Empty;

        private string _lastSearchText = string.Empty;

        private object _selectedItem;

        private List<OrderSearchPreviewInfoViewModel> _previewOrders;

        /// <summary>
        /// Replaced together with _queryBase on every preview. A non-null _queryBase therefore
        /// means a _cts exists whose token the running query uses.
        /// </summary>
        private CancellationTokenSource _cts;

        private Query? _queryBase;

        public OrderSearchBarViewModel(string lastSearchText = null)
        {
            // The view model listens to its own notifications, so the property setters above
            // trigger the work. The async lambda runs fire-and-forget, and any other property
            // name, including LastSearchText set just below, is ignored.
            PropertyChanged += async (_, args) =>
            {
                switch (args.PropertyName)
                {
                    case nameof(LocatorType):
                    case nameof(Mode):
                        await PreviewSearchAsync();
                        break;
                    case nameof(SelectedItem):
                        // A null SelectedItem or any other type raises no event.
                        if (SelectedItem is OrderSearchPreviewInfoViewModel model)
                        {
                            InvokePreviewSelect(model);
                        }
                        break;
                }
            };
            LastSearchText = lastSearchText;
            RefreshButtonCommand = new RelayCommand(_ =>
            {
                InvokeRefresh();
            });
        }

        /// <summary>
        /// Being async void, callers cannot await the preview. The method returns at the first
        /// await, and rows arrive later.
        /// </summary>
        public async void SrcRefresh(string text)
        {
            SearchText = text;
            await PreviewSearchAsync();
        }

        private async Task PreviewSearchAsync()
        {
            // Cancelling the previous token makes that call either throw
            // OperationCanceledException or drop its result at the token check, so only the newest
            // query updates the preview.
            if (_queryBase != null)
            {
                _cts.Cancel();
            }
            _cts = new CancellationTokenSource();
            var token = _cts.Token;
            // Each preview gets a fresh Query bound to its own token.
            _queryBase = new AnalyseToolQueryExtension.Query(token);
            QueryFilter[]? filters =
            [
                new QueryFilterGroup
                {
                    // With UseOr, a row matches when any one of the four columns matches. For
                    // example, text "a12" in Contains mode matches a row whose ORDER_NUMBER is
                    // "XA123", since CaseSensitive is false. All four filters share the same text
                    // and mode.
                    UseOr = true,
                    Filters =
                    [
                        new OracleTextMatchQueryFilter
                        {
                            Column = "JOB",
                            SrcText = SearchText,
                            MatchMode = GetMode(),
                            CaseSensitive = false
                        },
                        new OracleTextMatchQueryFilter
                        {
                            Column = "ORDER_NUMBER",
                            SrcText = SearchText,
                            MatchMode = GetMode(),
                            CaseSensitive = false
                        },
                        new OracleTextMatchQueryFilter
                        {
                            Column = "PRODUCT_DEFINITION",
                            SrcText = SearchText,
                            MatchMode = GetMode(),
                            CaseSensitive = false
                        },
                        new OracleTextMatchQueryFilter
                        {
                            Column = "PRODUCT_VERSION",
                            SrcText = SearchText,
                            MatchMode = GetMode(),
                            CaseSensitive = false
                        }
                    ]
                }
            ];

            // Most recently updated orders come first, and one page of six rows is requested, so
            // the preview lists at most six matches.
            var order = new QueryOrder
            {
                Column = "UPDATED",
                OrderType = QueryOrderType.Desc
            };

            var page = new QueryPage
            {
                PageSize = 6,
                PageIndex = 1
            };

            (int count, ArrayResult<OrderInfo>? res) result = default;
            try
            {
                // GetLocator decides whether online, history or all orders are searched. After a
                // non-cancellation exception, result stays default: a count of 0 and a null res.
                result = await _queryBase.GetOrderInfoPageAsync(filters, page, order, GetLocator());
            }
            catch (OperationCanceledException)
            {
                // A newer preview cancelled this one and shows its own rows.
                return;
            }
            catch (Exception ex)
            {
                // A failed query reads as the library's failed result does: no rows.
                LogManager.For("App").Error("OrderSearchBar", ex.Message, ex);
            }
            // A newer preview started while this query ran, so its rows are stale.
            if (token.IsCancellationRequested) return;
            // A missing res or Values gives null here, which is handled like an empty result.
            var preview = result.res?.Values?.Select(x => new OrderSearchPreviewInfoViewModel(x)).ToList();
            // Only a non-empty result replaces PreviewOrders. An empty or failed result just
            // collapses the popup, and the earlier list stays in PreviewOrders while hidden.
            if (preview != null && preview.Count > 0)
            {
                PreviewOrders = preview;
                PreviewVisibility = Visibility.Visible;
            }
            else
            {
                PreviewVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Maps the bar's mode onto the library's match mode. Any value outside the four cases
        /// falls back to Contains.
        /// </summary>
        private TextMatchMode GetMode()
        {
            return Mode switch
            {
                OrderSearchBarMode.Equal => TextMatchMode.Equals,
                OrderSearchBarMode.StartsWith => TextMatchMode.StartsWith,
                OrderSearchBarMode.Contains => TextMatchMode.Contains,
                OrderSearchBarMode.EndsWith => TextMatchMode.EndsWith,
                _ => TextMatchMode.Contains
            };
        }

        private QueryLocator GetLocator()
        {
            // Any value outside the three cases maps to QueryLocator.None.
            return LocatorType switch
            {
                OrderSearchBarLocatorType.All => QueryLocator.All,
                OrderSearchBarLocatorType.Online => QueryLocator.Online,
                OrderSearchBarLocatorType.History => QueryLocator.History,
                _ => QueryLocator.None
            };
        }

        /// <summary>
        /// Raised only through InvokeSearch, so the owning page decides what a full search does.
        /// </summary>
        public event EventHandler<OrderSearchBarEventArgs>? OnSearchExecute;

        public event EventHandler<OrderSearchPreviewInfoViewModel>? OnPreviewSelect;

        public event EventHandler? OnRefresh;

        /// <summary>
        /// Uses the text argument, not SearchText. The locator and mode are taken at the moment of
        /// the call.
        /// </summary>
        public void InvokeSearch(string text)
        {
            OnSearchExecute?.Invoke(this, new OrderSearchBarEventArgs(text, GetLocator(), GetMode()));
        }

        /// <summary>
        /// Called from the SelectedItem handler whenever a preview row is selected.
        /// </summary>
        public void InvokePreviewSelect(OrderSearchPreviewInfoViewModel model)
        {
            OnPreviewSelect?.Invoke(this, model);
        }

        /// <summary>
        /// Called by RefreshButtonCommand; listeners receive EventArgs.Empty.
        /// </summary>
        public void InvokeRefresh()
        {
            OnRefresh?.Invoke(this, EventArgs.Empty);
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this with no
        /// argument.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises nothing and returns false when the new value equals the old one by the default
        /// comparer. Otherwise it stores the value, notifies and returns true.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }

    /// <summary>
    /// Primary-constructor parameters seed the settable properties, carrying one search request to
    /// OnSearchExecute handlers.
    /// </summary>
    public class OrderSearchBarEventArgs(string srcText, QueryLocator locator, TextMatchMode matchMode) : EventArgs
    {
        public string SrcText { get; set; } = srcText;

        public QueryLocator Locator { get; set; } = locator;

        public TextMatchMode MatchMode { get; set; } = matchMode;
    }
}
