/*
 * Code-behind for a WPF page that lists orders in a data grid. The mouse handlers climb from the
 * clicked element to the enclosing cell or row. A cell click copies the cell's text to the
 * clipboard and shows a snackbar. A row double-click opens OrderInfoPage for the selected item.
 * The export button builds a fixed column list and opens an export popup bound to the same grid.
 */
#pragma warning disable IDE0060

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AnalyseToolWpf.PopUps;
using AnalyseToolWpf.Services;
using SessionManager.Services.ExceptionHandlingService;

namespace AnalyseToolWpf.Pages.OrderInfoPageSubPages
{
    public partial class OrderListPage
    {
		public OrderListPage()
        {
			InitializeComponent();
        }

        /// <summary>
        /// Clicking on a Datagrid to copy the text on the clicked cell
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridCopyElement(object sender, MouseButtonEventArgs e)
        {
            var elementUnderMouse = (DependencyObject)e.OriginalSource;
            // Climbs until a DataGridCell or null is reached; non-Visual elements such as text
            // runs use LogicalTreeHelper, since VisualTreeHelper.GetParent accepts only visuals.
            while (elementUnderMouse != null && !(elementUnderMouse is DataGridCell))
                elementUnderMouse = elementUnderMouse is Visual ? VisualTreeHelper.GetParent(elementUnderMouse) : LogicalTreeHelper.GetParent(elementUnderMouse);

            var clickedCell = elementUnderMouse as DataGridCell;
            // Clicks on headers or empty grid space end here, leaving the clipboard untouched.
            if (clickedCell == null) return;

            var cellText = clickedCell.Content as TextBlock;
            // Only cells whose content is a TextBlock, as in text columns, are copied; templated
            // cells are skipped.
            if (cellText == null) return;

			var cellTextvalue = cellText.Text;
			Clipboard.SetText(cellTextvalue);

			Console.WriteLine("Copyed: " + cellTextvalue);

			// Empty text is still written to the clipboard, but the snackbar is shown only when
			// there is text to display.
			if (!string.IsNullOrEmpty(cellTextvalue)) {
				// Check empty 
				StaticSettings.InvokeSnackBar("Vágólapra másolva : " + cellTextvalue);
            }

			
        }

        private void DataGridDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var elementUnderMouse = e.OriginalSource as DependencyObject;
            while (elementUnderMouse != null && !(elementUnderMouse is DataGridRow))
                elementUnderMouse = elementUnderMouse is Visual ? VisualTreeHelper.GetParent(elementUnderMouse) : LogicalTreeHelper.GetParent(elementUnderMouse);

			// The row found by the walk only confirms that the double-click hit a row; the opened
			// item comes from SelectedItem and must be an OrderInfoViewModel.
			if (elementUnderMouse is DataGridRow cellClickeRow && OrdersListDataGrid.SelectedItem is OrderInfoViewModel item) {

                // The item's Order travels to OrderInfoPage as SrcTag, together with PageIndex 1.
                PagesHost.GoToPage(this, typeof(OrderInfoPage), new OrderPageArgContext()
                {
                    PageIndex = 1,
                    SrcTag = item.Order
                });
            }
        }


        /// <summary>
        /// When locator selection changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
	    private async void LocatorSelChanged(object sender, SelectionChangedEventArgs e)
	    {
	    }

        #region ViewModelConnection

        /// <summary>
        /// Yields null when DataContext is unset or of another type.
        /// </summary>
        private OrderListPageViewModel CurrentViewModel => DataContext as OrderListPageViewModel;

        #endregion

        private void InvExportToExcelButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Fifteen columns, indices 0 through 14, each given a header, a null third argument
            // and true as the fourth.
            var options = new List<ExportColumnOption>() {
                new ExportColumnOption(0, "Státusz", null, true),
                new ExportColumnOption(1, "Rendelés", null, true),
                new ExportColumnOption(2, "Rendelés típus", null, true),
                new ExportColumnOption(3, "Rendelés szám", null, true),
                new ExportColumnOption(4, "Anyagszám", null, true),
                new ExportColumnOption(5, "Anyagszám típus", null, true),
                new ExportColumnOption(6, "Anyagszám csoport", null, true),
                new ExportColumnOption(7, "Anyagszám verzió", null, true),
                new ExportColumnOption(8, "FPY", null, true),
                new ExportColumnOption(9, "Rendelés mérete", null, true),
                new ExportColumnOption(10, "Létrehozva", null, true),
                new ExportColumnOption(11, "Frissítve", null, true),
                new ExportColumnOption(12, "Elkezdve", null, true),
                new ExportColumnOption(13, "Befejezve", null, true),
                new ExportColumnOption(14, "Terminálódott", null, true),

            };

            // The popup receives the grid itself along with the options, under the key
            // ORDER_LIST_SRC.
            var popUp = new DataGridExportPopUp("ORDER_LIST_SRC", OrdersListDataGrid, options.ToArray());
            InternalPopUpHelper.ShowPopUp(new InternalPopUpArgs()
            {
                Content = popUp,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Stretch
            }, null);
        }
    }
}
