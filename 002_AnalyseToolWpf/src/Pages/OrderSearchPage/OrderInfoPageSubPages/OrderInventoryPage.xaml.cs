/*
 * Code-behind for the inventory grid. A double-click on a data row is forwarded as the selected
 * unit to the DoubleClickCommand of the page's view model.
 */
using AnalyseToolWpf.ViewModels;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AnalyseToolWpf.Services;


namespace AnalyseToolWpf.Pages.OrderSearchPage.OrderInfoPageSubPages;

/// <summary>
/// Interaction logic for OrderInventoryPage.xaml
/// </summary>
public partial class OrderInventoryPage : UserControl
{
	public OrderInventoryPage()
	{
		this.InitializeComponent();
	}

	private void InventoryDataGrid_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
	{
		// The search climbs from the clicked element to its DataGridRow, so clicks on headers or
		// empty grid space reach no row and do nothing.
		var parent = e.OriginalSource as System.Windows.DependencyObject;
		while (parent != null && !(parent is DataGridRow))
			parent = parent is System.Windows.Media.Visual ? System.Windows.Media.VisualTreeHelper.GetParent(parent) : System.Windows.LogicalTreeHelper.GetParent(parent);

		if (parent is DataGridRow row)
		{
			// The unit passed on is the grid's SelectedItem, not the item bound to the row that
			// was found.
			if (this.InventoryDataGrid.SelectedItem is OrderInventoryUnitViewModel unit)
			{
				(this.DataContext as OrderInventoryPageViewModel)?.DoubleClickCommand.Execute(unit);
			}
		}
	}

	private void InvOpenListSearchButton_OnClick(object sender, RoutedEventArgs e)
	{
		List<string> unitIds = new();

		Dispatcher.Invoke(() =>
		{
			foreach (var item in this.InventoryDataGrid.Items)
			{
				if (item is OrderInventoryUnitViewModel unit)
				{
					unitIds.Add(unit.UnitId);
				}
			}
		});
	}
}
