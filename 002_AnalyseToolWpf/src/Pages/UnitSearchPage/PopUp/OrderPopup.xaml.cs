/*
 * Shows the details of a single order: order data and its operation flow are queried on a
 * background thread, the flow is turned into a diagram of nodes and arrows, and the order view
 * model is bound before the top menu handler is attached. Choosing the third menu entry calls
 * LoadInventory, which queries one page of the order's units using the shared
 * _inventoryQuerySettings (1-based page, 500 rows, state filter, sort), fills the grid and updates
 * the page counters. The paging buttons, the state selector and column sorting all change those
 * settings, clear _onFirstLoadInventory and call LoadInventory again. _inventoryLoadRun makes sure
 * only the newest of overlapping loads fills the grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using AnalyseToolQueryExtension;
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Controls;
using AnalyseToolWpf.PopUps;
using AnalyseToolWpf.Services;

namespace AnalyseToolWpf.Pages.UnitSearchPage.PopUp
{
    /// <summary>
    /// Interaction logic for OrderPopUp.xaml
    /// </summary>
    public partial class OrderPopUp : UserControl
    {
        /// <summary>
        /// Set by InitContent and used as the order key in every inventory query.
        /// </summary>
        public string OrderId { get; private set; }

        /// <summary>
        /// True once a load has filled the grid; while true, LoadInventory does nothing, so
        /// re-selecting the inventory tab keeps the current page. Every action that needs a new
        /// query clears it first.
        /// </summary>
        private bool _onFirstLoadInventory = false;

        /// <summary>
        /// Page count from the last InventoryPageCalculator call; the next and last buttons stop at
        /// it.
        /// </summary>
        private int _inventoryMaxPage = 0;
        /// <summary>
        /// Total matching rows from the last query's InitialCount, shown after the slash in the
        /// view count box.
        /// </summary>
        private int _inventoryCurrentCount = 0;
        /// <summary>
        /// Counts the inventory loads; only the latest one fills the grid.
        /// </summary>
        private int _inventoryLoadRun = 0;
        /// <summary>
        /// Page is 1-based with 500 rows per page; the initial filter keeps units with any nonzero
        /// quantity, the same filter as state selection index 0.
        /// </summary>
        private QuerySettings _inventoryQuerySettings =
            new QuerySettings()
            {
                Page = 1, ResultCount = 500,
                CustomWhere = " AND ( QTY_CHECKIN > 0 OR QTY_YIELD > 0 OR QTY_LOSS > 0 OR QTY_FAIL > 0 ) "
            };

        
        private OrderInfo _orderInfo;
        private bool _onSort = false;
        private bool _onDefSort = false;

        /// <summary>
        /// InitContent is async void, so the constructor returns while the order data is still
        /// loading.
        /// </summary>
        public OrderPopUp(string orderId)
        {
            InitializeComponent();
            InitContent(orderId);
        }

        /// <summary>
        /// A blank id returns right after the loading screen is shown, so no data is loaded and no
        /// menu handler is attached.
        /// </summary>
        public async void InitContent(string orderId)
        {
            LoadingScreen.Visibility = Visibility.Visible;
            this.OrderId = orderId;
            if (string.IsNullOrWhiteSpace(OrderId)) return;

            await Task.Delay(200);
            
            // Both queries run one after the other on a pool thread, and the step map is built
            // there too before anything touches the UI.
            await Task.Run(async () =>
            {
                var orderInfo = await new Query().GetOrderInfo(OrderId);
                var opFlow = await new Query().GetOrderOperationFlow(OrderId);
                var map = GenerateStepMap(opFlow.Values);
                
                // Controls may only be changed on the dispatcher thread, so the results are handed
                // over through Invoke.
                this.Dispatcher.Invoke(() =>
                {
                    OrderInfoTabPage.DataContext = new OrderViewModel(orderInfo, opFlow.Values);
                    FlowDiagramControl.Nodes = map.Nodes;
                    FlowDiagramControl.Arrows = map.Arrows;
                    FlowDiagramControl.SafeDraw();
                });
            });
            
            
            // The menu handler is attached only after the view model is bound, so the inventory
            // tab, which reads QtyStarted and Inventory from it, cannot be opened earlier.
            this.Dispatcher.Invoke(() =>
            {
                LoadingScreen.Visibility = Visibility.Collapsed;
                TopMenuListBox.SelectionChanged += (sender, args) =>
                {
                    // Only index 2 starts a load; after the first completed load, selecting it
                    // again returns at once because of _onFirstLoadInventory.
                    switch (TopMenuListBox.SelectedIndex)
                    {
                        case 0:
                        {
                            break;
                        }
                        case 1:
                        {
                            break;
                        }
                        case 2:
                        {
                            LoadInventory();
                            break;
                        }
                        case 3:
                        {
                            break;
                        }
                    }
                };
            });
        }


        /// <summary>
        /// Fire-and-forget load of the current inventory page: it takes a run number, clears the
        /// grid, runs both count queries on a pool thread, then fills the grid and the counters
        /// only if no newer load started meanwhile.
        /// </summary>
        private async void LoadInventory()
        {
            if (_onFirstLoadInventory) return;
            // Example: two quick sort clicks start runs 1 and 2; run 1 finishes, sees 1 != 2 and
            // leaves the grid to run 2.
            var run = ++_inventoryLoadRun;
            
            this.Dispatcher.Invoke(() =>
            {
                LoadingScreen.Visibility = Visibility.Visible;
                InventoryDataGrid.Items.Clear();
            });
            
            var invList = new List<OrderInventoryUnit>();
            var invAll = "0";
            
            await Task.Run(() =>
            {
                // Reading .Result blocks the pool thread until the page query completes; the
                // settings are read at this moment.
                var invQuery = new Query().GetOrderInventory(OrderId, _inventoryQuerySettings);

                invList = invQuery.Result.Values.ToList();

                // InitialCount is the total number of matching rows across all pages, not the
                // number of rows in this page.
                InventoryPageCalculator(_inventoryQuerySettings.ResultCount, invQuery.Result.InitialCount);
                // Counts all rows of the order by its JOB column without the query settings, so
                // the state filter does not change it; single quotes in the id are doubled to keep
                // it one SQL string literal, and a null count shows "0".
                invAll = new Query().GetResultCount("WIP.V_WIP_SUBSET_JOIN", "JOB", $"'{OrderId.Replace("'", "''")}'").Result?.ToString() ?? "0";
            });

            // A newer load started meanwhile: it cleared the grid and fills it itself.
            if (run != _inventoryLoadRun) return;

            this.Dispatcher.Invoke(() =>
            {
                foreach (var unit in invList)
                {
                    InventoryDataGrid.Items.Add(unit);
                }
                
                CurrentPageText.Text = _inventoryQuerySettings.Page.ToString();
                LoadingScreen.Visibility = Visibility.Collapsed;
                // Both values come from the view model bound in InitContent and fall back to "0"
                // if it is missing.
                RelativeInventoryBox.Text = (OrderInfoTabPage.DataContext as OrderViewModel)?.QtyStarted ?? "0";
                ActiveInventoryBox.Text = (OrderInfoTabPage.DataContext as OrderViewModel)?.Inventory ?? "0";
                AllInventoryBox.Text = invAll;
                var c = invList.Count;
                // Shows a zero-based offset range: on page 3 with 500 per page and 120 rows it
                // reads "1000 - 1120 / total".
                InventoryViewCountBox.Text = $"{_inventoryQuerySettings.ResultCount * (_inventoryQuerySettings.Page - 1)} - {_inventoryQuerySettings.ResultCount * (_inventoryQuerySettings.Page - 1) + c} / {_inventoryCurrentCount}";
            });
            
            // A superseded run has already returned above, so only the run that filled the grid
            // sets this flag.
            _onFirstLoadInventory = true;
        }
        
        /// <summary>
        /// Example: 1201 results at 500 per page gives ceil(2.402) = 3 pages; 0 results gives 0,
        /// raised to 1 so the pager never shows zero pages. It is called from the pool thread,
        /// hence the Invoke for MaxPageText.
        /// </summary>
        private void InventoryPageCalculator(int resultPerPage, int resultCount)
        {
            var pages = (int)Math.Ceiling((double)resultCount / resultPerPage);
            if (pages == 0) pages = 1;
            _inventoryMaxPage = pages;
            _inventoryCurrentCount = resultCount;
            
            this.Dispatcher.Invoke(() =>
            {
                MaxPageText.Text = pages.ToString();
            });
        }
        
        /// <summary>
        /// Each paging button skips a move that would not change the page, then sets the page,
        /// clears the flag and reloads.
        /// </summary>
        private void FirstInventoryPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (_inventoryQuerySettings.Page == 1) return;
            _inventoryQuerySettings.Page = 1;
            _onFirstLoadInventory = false;
            LoadInventory();
        }

        private void BeforeInventoryPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (_inventoryQuerySettings.Page <= 1) return;
            _inventoryQuerySettings.Page--;
            _onFirstLoadInventory = false;
            LoadInventory();
        }

        private void AfterInventoryPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The bound is the page count from the last completed load.
            if (_inventoryQuerySettings.Page == _inventoryMaxPage) return;
            _inventoryQuerySettings.Page++;
            _onFirstLoadInventory = false;
            LoadInventory();
        }

        private void LastInventoryPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (_inventoryQuerySettings.Page == _inventoryMaxPage) return;
            _inventoryQuerySettings.Page = _inventoryMaxPage;
            _onFirstLoadInventory = false;
            LoadInventory();
        }

        private void InvResultSel_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void InvStateSel_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // While the flag is false, that is before the first load or while a reload is pending,
            // a state change is ignored.
            if (!_onFirstLoadInventory) return;
            // Dropping OrderBy matches the column sort arrows being cleared below, so the grid
            // shows no sort that the query no longer applies.
            _inventoryQuerySettings.OrderBy = null;
            // The new filter may have fewer pages, so it starts again on the first.
            _inventoryQuerySettings.Page = 1;
            
            var sel = 0;

            this.Dispatcher.Invoke(() =>
            {
                sel = InvStateSel.SelectedIndex;
            });
            
            // Index 0 keeps units with any nonzero quantity, 1 removes the filter, 2 keeps units
            // whose four quantities are all zero; any other index keeps the previous filter.
            switch (sel)
            {
                case 0:
                {
                    _inventoryQuerySettings.CustomWhere = " AND ( QTY_CHECKIN > 0 OR QTY_YIELD > 0 OR QTY_LOSS > 0 OR QTY_FAIL > 0 ) ";
                    break;
                }
                case 1:
                {
                    _inventoryQuerySettings.CustomWhere = "";
                    break;
                }
                case 2:
                {
                    _inventoryQuerySettings.CustomWhere = " AND QTY_CHECKIN = 0 AND QTY_YIELD = 0 AND QTY_LOSS = 0 AND QTY_FAIL = 0 ";
                    break;
                }
            }

            this.Dispatcher.Invoke(() =>
            {
                foreach (DataGridColumn column in InventoryDataGrid.Columns)
                {
                    column.SortDirection = null;
                }
            });

            _onFirstLoadInventory = false;
            LoadInventory();
        }

        private void InventoryDataGrid_OnColumnReordering(object sender, DataGridColumnReorderingEventArgs e)
        {
        }

        /// <summary>
        /// Turns a header click into a server-side ORDER BY chosen by the column's display position
        /// and reloads the current page with it; positions above 10 leave the previous order in
        /// place.
        /// </summary>
        private void InventoryDataGrid_OnSorting(object sender, DataGridSortingEventArgs e)
        {
            var column = e.Column;
            var i = column.DisplayIndex;
            
            // At this event SortDirection still holds the direction from before this click; the
            // grid then turns Ascending into Descending and anything else into Ascending.
            var sortDirection = column.SortDirection == ListSortDirection.Ascending ? "DESC" : "ASC";
            
            switch (i)
            {
                case 0:
                {
                    // The first column sorts by yield, then fail, check-in and loss quantity, all
                    // in the same direction.
                    _inventoryQuerySettings.OrderBy = $"QTY_YIELD {sortDirection}, QTY_FAIL {sortDirection}, QTY_CHECKIN {sortDirection}, QTY_LOSS {sortDirection}";
                    break;
                }
                case 1:
                {
                    _inventoryQuerySettings.OrderBy = $"UNIT_ID_IN {sortDirection}";
                    break;
                }
                case 2:
                {
                    _inventoryQuerySettings.OrderBy = $"UNIT_ID_IN_TYPE {sortDirection}";
                    break;
                }
                case 3:
                {
                    _inventoryQuerySettings.OrderBy = $"PROCESS_STEP_ID {sortDirection}";
                    break;
                }
                case 4:
                {
                    _inventoryQuerySettings.OrderBy = $"PROCESS_STEP {sortDirection}";
                    break;
                }
                case 5:
                {
                    _inventoryQuerySettings.OrderBy = $"EQUIPMENT {sortDirection}";
                    break;
                }
                case 6:
                {
                    _inventoryQuerySettings.OrderBy = $"SUBSET_ID_L {sortDirection}";
                    break;
                }
                case 7:
                {
                    _inventoryQuerySettings.OrderBy = $"USER_STR_DESCRIPT {sortDirection}";
                    break;
                }
                case 8:
                {
                    _inventoryQuerySettings.OrderBy = $"LOCK_DESCRIPT {sortDirection}";
                    break;
                }
                case 9:
                {
                    _inventoryQuerySettings.OrderBy = $"CREATED {sortDirection}";
                    break;
                }
                case 10:
                {
                    _inventoryQuerySettings.OrderBy = $"UPDATED {sortDirection}";
                    break;
                }
            }
            
            // The page number is kept, so a sort reorders the rows of the same page position.
            _onFirstLoadInventory = false;
            _onSort = true;
            LoadInventory();
        }

        private void SearchSettingsButton_OnClick(object sender, RoutedEventArgs e)
        {
            InvSearchSettingsPopUp.IsPopupOpen = true;
        }

        private void InvOpenListSearchButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Gathers the unit ids of the rows now in the grid, which is only the current page.
            var unitIds = new List<string>();
            
            this.Dispatcher.Invoke(() =>
            {
                foreach (var item in InventoryDataGrid.Items)
                {
                    if (item is OrderInventoryUnit unit)
                    {
                        unitIds.Add(unit.UnitId);
                    }
                }
            });
        }

        private void InventorySearchButton_OnClick(object sender, RoutedEventArgs e)
        {
            _onFirstLoadInventory = false;
            LoadInventory();
        }

        private void InvExportToExcelButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The export popup gets a key, the grid's name and this control.
            PopUpHelper.ShowPopUp(new InternalPopUpArgs()
            {
                Title = "Készlet exportálás",
                Content = new DataGridExportPopUp("ORDER_INVENTORY", "InventoryDataGrid", this),
                VerticalContentAlignment = VerticalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Stretch
            });
        }

        private void OnPopUpInvSearchButton_OnClick(object sender, RoutedEventArgs e)
        {
            InvSearchSettingsPopUp.IsPopupOpen = false;
            _onFirstLoadInventory = false;
            LoadInventory();
        }

        private void OnPopUpResetButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Restores the search popup defaults: empty text, first field, both modifiers off and
            // all five state boxes checked.
            PopUpSearchInBox.Text = "";
            InvSearchFieldSel.SelectedIndex = 0;
            InvSearchFullMod.IsChecked = false;
            InvSearchIgnoreMod.IsChecked = false;
            InvPassSearch.IsChecked = true;
            InvFailSearch.IsChecked = true;
            InvCheckInSearch.IsChecked = true;
            InvScrapSearch.IsChecked = true;
            InvNoneSearch.IsChecked = true;
        }

        private void InventoryDataGrid_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Walks up from the clicked element to its DataGridRow; the visual tree is used for
            // Visual elements and the logical tree otherwise, because content elements such as a
            // Run inside a TextBlock are not Visuals.
            var t = e.OriginalSource as DependencyObject;

            while (t != null && !(t is DataGridRow))
                t = t is System.Windows.Media.Visual ? System.Windows.Media.VisualTreeHelper.GetParent(t) : System.Windows.LogicalTreeHelper.GetParent(t);

            if (t is DataGridRow row && InventoryDataGrid.SelectedItem is OrderInventoryUnit unit)
            {
            }
        }

        private void InventoryDataGrid_OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var d = (DependencyObject)e.OriginalSource;

            // Same upward walk as for double clicks, but it stops at the cell, so only cells whose
            // content is a TextBlock are copied.
            while (d != null && !(d is DataGridCell))
            {
                d = d is Visual ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d);
            }

            if (d is DataGridCell dataGridCell && dataGridCell.Content is TextBlock tb)
            {
                string textToCopy = tb.Text;
                Clipboard.SetText(textToCopy);
                Console.WriteLine("Copyed: " + textToCopy);
            }
        }

        /// <summary>
        /// Builds the flow diagram: one node per step with its StepIndex as id (0 when null), and
        /// one arrow per non-optional flow between different steps, red for Fail and green
        /// otherwise. It edits each step's Flow list in place, so the same steps later passed to
        /// OrderViewModel no longer hold None flows.
        /// </summary>
        private StepMapBase GenerateStepMap(List<OrderStep> steps)
        {
            var nodes = new List<FlowDiagramNode>();
            var arrows = new List<FlowDiagramArrow>();
            
            var readySteps = new List<OrderStep>();
            
            foreach (var step in steps)
            {
                step.Flow.RemoveAll(x => x.FlowType == OrderStepFlowType.None);
                
                // LineStartAlign is true when an earlier non-optional step has a flow to a step
                // after this one. Example: steps 1, 2, 3 where step 1 flows to 3; for step 2, 3 >
                // 2 makes it true, and for step 3, 3 > 3 leaves it false.
                nodes.Add(new FlowDiagramNode
                {
                    Id = step.StepIndex ?? 0,
                    Content = new OrderFlowInfoViewModel(step),
                    LineStartAlign = readySteps.FirstOrDefault(x => 
                        !x.IsOptionalStep && x.Flow.FirstOrDefault(
                            y => y.NextStep >  step.StepIndex) != null) != null
                });

                // Arrows are ordered by FlowType, so within a step they follow the enum order.
                var stepFlow = step.Flow
                    .FindAll(x => !x.IsOptionalStep)
                    .OrderBy(y => y.FlowType).ToList();
                
                // Flows that point back to their own step are dropped, so no arrow starts and ends
                // on the same node.
                stepFlow.RemoveAll(x => x.CurrentStep == x.NextStep);
                
                arrows.AddRange(
                    stepFlow.Select(f => 
                        new FlowDiagramArrow
                        {

                            From = f.CurrentStep,
                            To = f.NextStep,
                            Color = f.FlowType == OrderStepFlowType.Fail
                                ? Brushes.Red
                                : Brushes.LimeGreen
                            
                        })
                );
                
                readySteps.Add(step);
            }
            
            readySteps.Clear();
            readySteps = null;
            
            return new StepMapBase(nodes, arrows);
        }

        private void OrdersListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }

        private void StepListBox_OnSourceUpdated(object sender, DataTransferEventArgs e)
        {
            
        }

        private void StepsScrollViewer_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Each fade is shown only while content is hidden on its side: left once scrolled past
            // 0, right until the offset reaches ScrollableWidth.
            LeftFadeBorder.Visibility = e.HorizontalOffset > 0 ? Visibility.Visible : Visibility.Collapsed;
            RightFadeBorder.Visibility = e.HorizontalOffset < StepsScrollViewer.ScrollableWidth ? Visibility.Visible : Visibility.Collapsed;
        }

        private void CopyBox(object sender, MouseButtonEventArgs e)
        {
            if (sender is TextBox tb)
            {
                // Copies the whole text of the clicked TextBox to the clipboard.
                this.Dispatcher.Invoke(() =>
                {
                    Clipboard.SetText(tb.Text);
                    Console.WriteLine("Copied: " + tb.Text);
                    if (!string.IsNullOrEmpty(tb.Text))
                    {
                    }
                });
            }
        }

        private void OrderPopUp_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
    }
}
