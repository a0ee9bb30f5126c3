/*
 * Attached properties that add three behaviours to a DataGrid. A double-click on a row runs a
 * command with that row's item. Releasing the right button over a text cell copies its text to the
 * clipboard and shows a snackbar. A selection change runs a command with the selected items. Each
 * property's change callback hooks or unhooks the grid event. The handlers read the command back
 * from the grid each time they fire, so swapping one command for another needs no rewiring.
 * Targets that are not DataGrids are ignored.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Drawing.Printing;

namespace AnalyseToolWpf.Services;
// Double cllick
public static class DataGridBehaviors
{
    public static readonly DependencyProperty RowDoubleClickCommandProperty =
        DependencyProperty.RegisterAttached(
            "RowDoubleClickCommand",
            typeof(ICommand),
            typeof(DataGridBehaviors),
            new PropertyMetadata(null, OnRowDoubleClickCommandChanged));

    public static void SetRowDoubleClickCommand(DependencyObject element, ICommand value) => element.SetValue(RowDoubleClickCommandProperty, value);

    public static ICommand? GetRowDoubleClickCommand(DependencyObject element) => (ICommand?)element.GetValue(RowDoubleClickCommandProperty);

    private static void OnRowDoubleClickCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not DataGrid grid) return;

        // Hooking only on a change from null to a command, and unhooking only on a change from a
        // command to null, keeps one handler per grid. Replacing one command with another leaves
        // the subscription as it is.
        if (e.OldValue == null && e.NewValue != null)
        {
            grid.MouseDoubleClick += DataGrid_MouseDoubleClick;
        }
        else if (e.OldValue != null && e.NewValue == null)
        {
            grid.MouseDoubleClick -= DataGrid_MouseDoubleClick;
        }
    }

    private static void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        var grid = (DataGrid)sender;
        var command = GetRowDoubleClickCommand(grid);
        if (command == null) return;

        // Sor elemének megtalálása a kattintott DataGridRow-ból
        DependencyObject? dep = e.OriginalSource as DependencyObject;
        // Walk up from the clicked element to its row; headers and empty space find none. A text
        // element such as a Run is no Visual, so its parent is the logical one.
        while (dep != null && dep is not DataGridRow)
        {
            dep = dep is Visual ? VisualTreeHelper.GetParent(dep) : LogicalTreeHelper.GetParent(dep);
        }

        // When no row is found, the command is not run.
        if (dep is not DataGridRow row) return;
        var item = row.Item;
        // The row's data item is the command parameter, and the command runs only if CanExecute
        // allows it.
        if (command.CanExecute(item))
            command.Execute(item);
    }


    #region Right button copy text to clipboard
    // Right button copy text to clipboard
    public static readonly DependencyProperty RightButtonCopyProperty =
        DependencyProperty.RegisterAttached(
            "RightButtonCopy",
            typeof(bool),
            typeof(DataGridBehaviors),
            new PropertyMetadata(false, OnRightButtonCopy)
        );

    public static void SetRightButtonCopy(DependencyObject element, bool value) => element.SetValue(RightButtonCopyProperty, value);
    public static bool GetRightButtonCopy(DependencyObject element) => (bool)element.GetValue(RightButtonCopyProperty);

    static void OnRightButtonCopy(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not DataGrid dg) return;

        if (e.NewValue is not bool enable) return;

        // The handler is removed first, so false detaches it and true keeps a single one.
        dg.PreviewMouseRightButtonUp -= DataGrid_PreviewMouseRightButtonUp;
        if (enable)
            dg.PreviewMouseRightButtonUp += DataGrid_PreviewMouseRightButtonUp;
    }

    private static void DataGrid_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs de)
    {
        var dg = (DataGrid)sender;
        // The lookup and copy are queued with InvokeAsync, so they run after this preview event
        // finishes routing. The event is not marked handled.
        dg.Dispatcher.InvokeAsync(new Action(() =>
        {
            // A kattintott cella megkeresése (a text element such as a Run is no Visual, so its
            // parent is the logical one)
            DependencyObject? dep = (DependencyObject)de.OriginalSource;
            while (dep != null && dep is not DataGridCell)
            {
                dep = dep is Visual ? VisualTreeHelper.GetParent(dep) : LogicalTreeHelper.GetParent(dep);
            }
            // A right-click that lands outside any cell stops here.
            if (dep is not DataGridCell cell) return;

            // Ne módosítsuk a kijelölést, csak a vágólapra tegyük a tartalmat
            if (cell.Content is not TextBlock tb) return;
            // Only a cell whose Content is a TextBlock gets this far. A text column in display
            // mode qualifies, while cells with other content are ignored.
            var clientText = tb.Text;

            // Blank text is still placed on the clipboard, but the snackbar appears only when the
            // text is not blank.
            Clipboard.SetText(clientText);
            if (!string.IsNullOrWhiteSpace(clientText))
            {
                SnackBarHelper.ShowSnackBar("CopyBehavior", 
                                            CodingSeb.Localization.Loc.Tr("App.SnackBar.ClipboardSet", "Vágólapra másolva") + " : " + clientText, 
                                            SnackBarMessageType.Info);
            }
        }));
    }
    #endregion Right button copy text to clipboard

    #region Getting all selected cells of DataGrid
    // Getting all selected cells of DataGrid
    public static readonly DependencyProperty SelectedCellChangedCommandProperty =
        DependencyProperty.RegisterAttached(
            "SelectedCellChangedCommand",
            typeof(ICommand),
            typeof(DataGridBehaviors),
            new PropertyMetadata(null, OnSelectedCellChangedCommandChanged));

    public static void SetSelectedCellChangedCommand(DependencyObject element, ICommand value) => element.SetValue(SelectedCellChangedCommandProperty, value);
        
    public static ICommand? GetSelectedCellChangedCommand(DependencyObject element) => (ICommand?)element.GetValue(SelectedCellChangedCommandProperty);

    private static void OnSelectedCellChangedCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not DataGrid grid) return;
        // This uses the same rule as the double-click property: one subscription per grid, added
        // or removed only on a change to or from null.
        if (e.OldValue == null && e.NewValue != null)
        {
            grid.SelectedCellsChanged += DataGrid_OnSelectedCellsChanged;
        }
        else if (e.OldValue != null && e.NewValue == null)
        {
            grid.SelectedCellsChanged -= DataGrid_OnSelectedCellsChanged;
        }
    }

    private static void DataGrid_OnSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
    {        
        var grid = (DataGrid)sender;
        var command = GetSelectedCellChangedCommand(grid);
        if (command == null) return;

        // The command receives the grid's SelectedItems, which are row items, and the event
        // arguments are not used.
        command.Execute(grid.SelectedItems);
    }
    #endregion Getting all selected cells of DataGrid
}
