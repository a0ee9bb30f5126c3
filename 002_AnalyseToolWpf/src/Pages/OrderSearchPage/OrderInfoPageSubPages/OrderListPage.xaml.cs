/*
 * Code-behind for the order list grid. A double-click walks up from the clicked element to its
 * grid row. If a row was hit and the selected item is an order, it opens OrderInfoPage on its
 * first page with that order as the source tag.
 */
using AnalyseToolWpf.Services;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace AnalyseToolWpf.Pages.OrderSearchPage.OrderInfoPageSubPages
{
    public partial class OrderListPage : UserControl
    {
        public OrderListPage()
        {
            InitializeComponent();
        }

        private void DataGridDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //Check Row
            var row = e.OriginalSource as DependencyObject;
            while (row != null)
            {
                if (row is DataGridRow)
                    break; //Found
                
                // Text elements inside a cell are not Visuals, so the walk switches to the logical
                // parent for them. Otherwise it uses the visual parent.
                row = row is Visual ? VisualTreeHelper.GetParent(row) : LogicalTreeHelper.GetParent(row);
            }

            // A click on the header or on empty grid space finds no row and does nothing.
            if (row is DataGridRow dataRow)
            {
                //We are in Cel
                if (OrdersListDataGrid.SelectedItem is OrderInfoViewModel orderInfo)
                {
                    PagesHost.GoToPage(this, typeof(OrderInfoPage), new OrderPageArgContext
                    {
                        PageIndex = 1,
                        SrcTag = orderInfo.Order
                    });
                }
            }
        } 

        /// <summary>
        /// Null when DataContext is unset or is another type.
        /// </summary>
        private OrderListPageViewModel CurrentViewModel => DataContext as OrderListPageViewModel;
    }
}
