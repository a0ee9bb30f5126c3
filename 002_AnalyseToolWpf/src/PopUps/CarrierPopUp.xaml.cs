using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AnalyseToolQueryExtension;
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.ViewModels;

namespace AnalyseToolWpf.PopUps;

public partial class CarrierPopUp
{
    /// <summary>
    /// One token source serves every query in this popup; Stop cancels it and puts a new one in
    /// its place, so later queries from this popup run again.
    /// </summary>
    private System.Threading.CancellationTokenSource _cts = new();
    public CarrierPopUp(string unitId)
    {
        InitializeComponent();
        InitContent(unitId);
    }

    /// <summary>
    /// Tárolók tartalmi elemeinek keresése
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void CarriersListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Runs on every selection change, including when the selection is cleared; anything other
        // than a carrier view model is ignored.
        var selectedRow = CarriersListBox.SelectedItem;
        if (selectedRow is CarrierInfoViewModel vm)
        {
            // Reset first so the message from a previously selected temporary carrier does not
            // stay visible.
            TemporaryMsgScreen.Visibility = System.Windows.Visibility.Hidden;
            Dispatcher.Invoke(() => AllInfoGroupBox.DataContext = vm);
            // Temporary carriers are not queried automatically; the grid is cleared and the user
            // must press the load button, which runs the same query.
            if (vm.CarrierInfo?.IsTemporary == true)
            {
                Dispatcher.Invoke(() =>
                {
                    TemporaryMsgScreen.Visibility = System.Windows.Visibility.Visible;
                    CarrierSubUnitsGrid.ItemsSource = null;
                });
                return;
            }
            Dispatcher.Invoke(() => LoadingScreen.Visibility = System.Windows.Visibility.Visible);
            var subInfo =
                await new Query(_cts.Token).GetCarrierSubUnitsInfo(vm.CarrierId, vm.IsDeleted);
            // Null-conditional access because the query result may be null; the grid then gets a
            // null source and shows nothing.
            DebugTerminal.Send($"Query : {subInfo?.Name} | Time : {subInfo?.GetMs}ms");
            Dispatcher.Invoke(() =>
                CarrierSubUnitsGrid.ItemsSource =
                    subInfo?.Values.Select(si => new CarrierSubUnitViewModel(si)));
            Dispatcher.Invoke(() => LoadingScreen.Visibility = System.Windows.Visibility.Hidden);
        }
    }
    /// <summary>
    /// Called from the constructor as async void, so the popup opens before the carriers arrive and
    /// exceptions here are not observed by the caller.
    /// </summary>
    private async void InitContent(string unitId)
    {
        Dispatcher.Invoke(() => LoadingScreen.Visibility = System.Windows.Visibility.Visible);
        var carriersInfo = await new Query(_cts.Token).GetCarriersInfo(unitId);
        DebugTerminal.Send($"Query : {carriersInfo?.Name} | Time : {carriersInfo?.GetMs}ms");
        // Set without Dispatcher because execution resumes on the UI thread captured by the await.
        CarriersListBox.ItemsSource = carriersInfo?.Values.Select(c => new CarrierInfoViewModel(c));
        Dispatcher.Invoke(() => LoadingScreen.Visibility = System.Windows.Visibility.Hidden);
    }
    
    /// <summary>
    /// Keresés darabrend, ha nem he elem kiválasztva, akkor tételkeresés
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CarrierSubUnitsGrid_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // Get the source of the mouse click
        var originalSource = e.OriginalSource as DependencyObject;
    
        // Traverse the visual tree upwards to find the DataGridRow
        while (originalSource != null && !(originalSource is DataGridRow))
        {
            // Walks up from the clicked element so double-clicks on headers, scrollbars or empty
            // space, which have no row ancestor, do nothing.
            originalSource = originalSource is Visual ? VisualTreeHelper.GetParent(originalSource) : LogicalTreeHelper.GetParent(originalSource);
        }

        // If a DataGridRow was found, handle the double-click
        if (originalSource is not DataGridRow) return;
        // The selected item is used rather than the row's item, relying on the click having
        // selected that row first.
        if (CarrierSubUnitsGrid.SelectedItem is not CarrierSubUnitViewModel si) return;
        // The search must be handed over before the popup closes.
        StaticSettings.InvokeSearchBarInvoke(si.UnitId);
        StaticSettings.ClosePopUp();
    }
    
    /// <summary>
    /// KeresőSáv másoló
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CarrierSubUnitsGrid_OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
        // Ellenőrizzük, hogy van-e az elemnek szülője
        if (e.OriginalSource is not DependencyObject source) return;

        // Felmegyünk DataGridCell-re
        while (source != null && source is not DataGridCell)
        {
            // Climbs to the cell so a right click anywhere inside it copies the whole cell text.
            source = source is Visual ? VisualTreeHelper.GetParent(source) : LogicalTreeHelper.GetParent(source);
        }

        // Ha DataGridCell-re akadtunk
        if (source is not DataGridCell cell) return;
        // Cellán belüli TextBlock keresése
        if (cell.Content is not TextBlock tb) return;
        // TextBlock tartalmának szövegének lekérdezése
        var textContent = tb.Text;

        // A vágólapra is másolás
        Clipboard.SetText(textContent);
        // Kiírás konzolra
        Console.WriteLine("Copied: " + textContent);
        // PopUp kiírás
        if (!string.IsNullOrEmpty(textContent))
        {
            // Empty text is still copied, but no snackbar is shown for it.
            StaticSettings.InvokeSnackBar("Vágólapra másolva : " + textContent);
        }
    }

    /// <summary>
    /// Keresés megálítása
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void StopSrcButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
    {
        // Cancellation cannot be undone on this source, so later queries get a new one.
        _cts.Cancel();
        _cts = new();
        Dispatcher.Invoke(()=> LoadingScreen.Visibility = System.Windows.Visibility.Hidden);
    }
    
    private void CopyBox(object sender, MouseButtonEventArgs e)
    {
        if (sender is TextBox tb)
        {
            Dispatcher.Invoke(() =>
            {
                Clipboard.SetText(tb.Text);
                Console.WriteLine("Copied: " + tb.Text); // Ellenőrzésképpen kiírjuk
                if (!string.IsNullOrEmpty(tb.Text))
                {
                    StaticSettings.InvokeSnackBar("Vágólapra másolva : " + tb.Text);
                }
            });
        }
        // Marked handled even when the sender is not a TextBox.
        e.Handled = true; // Megakadályozza más eseménykezelők lefutását
    }
    
    private async void TemporaryLoadButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
    {
        var selectedRow = CarriersListBox.SelectedItem;
        // Requires a carrier still selected; the temporary check is not repeated here.
        if (selectedRow is not CarrierInfoViewModel vm) return;
        Dispatcher.Invoke(() =>
        {
            TemporaryMsgScreen.Visibility = System.Windows.Visibility.Hidden;
            // Clears old rows before loading so stale sub-units are not shown during the query.
            CarrierSubUnitsGrid.ItemsSource = null;
        });
        Dispatcher.Invoke(() => LoadingScreen.Visibility = System.Windows.Visibility.Visible);
        var subInfo =
            await new Query(_cts.Token).GetCarrierSubUnitsInfo(vm.CarrierId, vm.IsDeleted);
        DebugTerminal.Send($"Query : {subInfo?.Name} | Time : {subInfo?.GetMs}ms");
        Dispatcher.Invoke(() =>
            CarrierSubUnitsGrid.ItemsSource =
                subInfo?.Values.Select(si => new CarrierSubUnitViewModel(si)));
        Dispatcher.Invoke(() => LoadingScreen.Visibility = System.Windows.Visibility.Hidden);
    }
}
