using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AnalyseToolQueryExtension;
using AnalyseToolWpf.PopUps;
using AnalyseToolWpf.Services;
using AnalyseToolWpf.ViewModels;

namespace AnalyseToolWpf.Pages;

public partial class ListSearchPage : UserControl
{
    public event EventHandler<bool>? IsWorkingOn;
    public List<UnitInfoViewModel> ListedItems = new List<UnitInfoViewModel>();
    public List<UnitInfoViewModel> AllItems = new List<UnitInfoViewModel>();
    private CancellationTokenSource _cts = new CancellationTokenSource();

    public ListSearchPage()
    {
        InitializeComponent();
        DataContext = new ListViewModel();
    }

    private void SearchTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        UpdateLineNumbers();
    }

    /// <summary>
    /// The line-number box hides its scrollbar and follows the input box's vertical offset, which
    /// keeps the two columns aligned.
    /// </summary>
    private void SearchTextBox_OnScrollChanged(Object? sender, ScrollChangedEventArgs e)
    {
        Dispatcher.Invoke(() =>
        {
            TextBoxLineNumbers.ScrollToVerticalOffset(SearchTextBox.VerticalOffset);
        });
    }

    /// <summary>
    /// Blank lines get a space instead of a number, so numbering matches what the search will
    /// query. With "A\n\nB" the gutter reads 1, blank, 2.
    /// </summary>
    private void UpdateLineNumbers()
    {
        string text = SearchTextBox.Text;
        string[] lines = text.Split(new[] { '\n' });

        // Split on an empty string still returns one element, so empty text is mapped to zero
        // lines here.
        int totalLines = string.IsNullOrEmpty(text) ? 0 : lines.Length;

        StringBuilder lineNumbers = new StringBuilder();
        var n = 1;
        for (int i = 1; i <= (totalLines); i++)
        {
            if (string.IsNullOrWhiteSpace(lines[i-1]))
            {
                lineNumbers.AppendLine(" ");
                continue;
            }
            
            
            lineNumbers.AppendLine((n).ToString());
            n++;
        }

        TextBoxLineNumbers.Text = lineNumbers.ToString();
        // Writing the same text back raises TextChanged again; since the text is unchanged, the
        // second pass sets identical values.
        SearchTextBox.Text = text ?? "";
    }

    private void StartSearchButton_OnClick(object sender, RoutedEventArgs e)
    {
        string text = SearchTextBox.Text;
        // Only '\n' is split on; any '\r' from Windows line endings is removed later by Trim
        // before the lookup.
        string[] lines = text.Split(new[] { '\n' });
        
        Dispatcher.Invoke(() =>
        {
            // Clearing the grid filter first, so new results are not shown through an old filter.
            SearchInDataGridTextBox.Text = string.Empty;
        });

        LoadUnitList(lines);
    }

    /// <summary>
    /// Runs as async void, so every failure lands in the catches below and ends the run with
    /// whatever rows were already added: a stop (cancellation from the query) quietly, any other
    /// failure with a notice. The finally
    /// always restores the input box, buttons and progress widgets and raises IsWorkingOn false.
    /// </summary>
    private async void LoadUnitList(string[] unitIds)
    {
        try
        {
            IsWorkingOn?.Invoke(this, true);
            AllItems.Clear();

            Dispatcher.Invoke(() =>
            {
                ListReturnDataGrid.Items.Clear();
                SearchTextBox.IsReadOnly = true;
                SearchBoxButtonsPanel.IsEnabled = false;
                LoadingBar.Visibility = Visibility.Visible;
                LoadingCounter.Visibility = Visibility.Visible;
                StopSearchButton.Visibility = Visibility.Visible;
                LoadingCounter.Text = $"0 / {unitIds.Where(id => !string.IsNullOrWhiteSpace(id)).Count()}";
            });
            
            // The query takes the token of the current source; after a stop the old source is
            // replaced, so a later run gets a fresh, uncancelled token.
            var qry = new Query(_cts.Token);
            
            int idx = 0;
            // Only non-blank lines count, so "A\n\nB" gives a total of 2 and indexes 1 and 2.
            int idMax = unitIds.Where(id => !string.IsNullOrWhiteSpace(id)).Count();
            
            foreach (var id in unitIds.Where(id => !string.IsNullOrWhiteSpace(id)))
            {
                idx++;
                var data = await qry.GetUnitInfo(id.Trim());
                DebugTerminal.Send($"Query : {data.Name} | Time : {data.GetMs}ms");
                var viewModel = new UnitInfoViewModel(data) { ObjectIndex = idx };
                // A copy of idx for the dispatched lambda, so the counter shows the value from
                // this iteration.
                int ci = idx;
                Dispatcher.Invoke(() =>
                {
                    AllItems.Add(viewModel);
                    ListReturnDataGrid.Items.Add(viewModel);
                    LoadingCounter.Text = $"{ci} / {idMax}";
                });
                
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            StaticSettings.InvokeSnackBar("Hiba a lekérdezés közben : " + ex.Message);
        }
        finally
        {
            Dispatcher.Invoke(() =>
            {
                SearchTextBox.IsReadOnly = false;
                SearchBoxButtonsPanel.IsEnabled = true;
                LoadingBar.Visibility = Visibility.Hidden;
                LoadingCounter.Visibility = Visibility.Hidden;
                StopSearchButton.Visibility = Visibility.Hidden;
            });
            IsWorkingOn?.Invoke(this, false);
        }
    }

    private async void SearchInData(string srcText)
    {
        // Filtering is handed to a worker thread, which passes it back through the Dispatcher: the
        // lists are read and the grid refilled on the UI thread, where the list load changes them,
        // and only while the filter box still holds this text, so an older filter never overwrites
        // a newer one. Matching is a case-insensitive substring test on UnitId; a blank filter
        // lists all items.
        await Task.Run(() => Dispatcher.Invoke(() =>
        {
            if (srcText != SearchInDataGridTextBox.Text) return;

            ListedItems.Clear();
            // ListedItems is reassigned rather than filled in place, so a reader holding the old
            // list sees it emptied by the Clear above.
            ListedItems = new List<UnitInfoViewModel>();
            ListedItems = string.IsNullOrWhiteSpace(srcText)
                ? AllItems.ToList()
                : AllItems.FindAll(x => x.UnitId.ToUpper().Contains(srcText.ToUpper())).ToList();

            ListReturnDataGrid.Items.Clear();
            ListedItems.ForEach(x => ListReturnDataGrid.Items.Add(x));

            // Raises IsWorkingOn false only while no list load runs (the load disables the buttons
            // panel until it ends), so a filter does not report a running load as finished.
            if (SearchBoxButtonsPanel.IsEnabled) IsWorkingOn?.Invoke(this, false);
        }));
    }

    private void ImportListButton_OnClick(object sender, RoutedEventArgs e)
    {
        var dialog = new Microsoft.Win32.OpenFileDialog();
        dialog.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
        if (dialog.ShowDialog() == true)
        {
            var text = System.IO.File.ReadAllText(dialog.FileName); 
            SearchTextBox.Text = text;
        }
    }

    public void SetListTextBox(string[] lines)
    {
        Dispatcher.Invoke(() =>
        {
            SearchTextBox.Text = string.Join("\n", lines);
        });
    }
    
    private void CopyListButton_OnClick(object sender, RoutedEventArgs e)
    {
        Clipboard.SetText(SearchTextBox.Text);
    }

    private void PasteListButton_OnClick(object sender, RoutedEventArgs e)
    {
        SearchTextBox.Text = Clipboard.GetText();
    }

    private void ClearListButton_OnClick(object sender, RoutedEventArgs e)
    {
        SearchTextBox.Text = string.Empty;
    }

    private void ListReturnDataGrid_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // Walks up from the clicked element to its row, so double-clicks on headers or empty space
        // do nothing.
        DependencyObject? dep = e.OriginalSource as DependencyObject;
        while (dep != null && !(dep is DataGridRow))
        {
            dep = dep is Visual ? VisualTreeHelper.GetParent(dep) : LogicalTreeHelper.GetParent(dep);
        }
        // The unit opened is the selected item, not necessarily the row that was found.
        if (dep is DataGridRow row && ListReturnDataGrid.SelectedItem is UnitInfoViewModel info)
        {
            StaticSettings.InvokeSearchBarInvoke(info.UnitId);
        }
    }
    
    private void DataGrid_OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
        DependencyObject? dep = (DependencyObject)e.OriginalSource;

        // Keressük fel a szülő elemeket, amíg el nem érjük a DataGridCell-t
        while (dep != null && !(dep is DataGridCell))
        {
            dep = dep is Visual ? VisualTreeHelper.GetParent(dep) : LogicalTreeHelper.GetParent(dep);
        }

        if (dep is DataGridCell cell)
        {
            // Ellenőrizzük, hogy tartalmaz-e TextBlock-ot
            if (cell.Content is TextBlock textBlock)
            {
                string cellValue = textBlock.Text;
                Clipboard.SetText(cellValue);
                Console.WriteLine("Copyed: " + cellValue); // Konzolra kiírjuk a másolt szöveget
                // The value is copied even when empty, but the notice is shown only for non-empty
                // text.
                if (!string.IsNullOrEmpty(cellValue))
                {
                    StaticSettings.InvokeSnackBar("Vágólapra másolva : " + cellValue);
                }
            }
        }
    }

    private void SearchInDataGridTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        var srcString = string.Empty;
        Dispatcher.Invoke(() => { srcString = SearchInDataGridTextBox.Text; });
        SearchInData(srcString);
    }

    private void ViewPopUpButton_OnClick(object sender, RoutedEventArgs e)
    {
        ViewPopUpBox.IsPopupOpen = true;
    }

    private void ExportButton_OnClick(object sender, RoutedEventArgs e)
    {
        InternalPopUpHelper.ShowPopUp(new InternalPopUpArgs()
        {
            Title = "Tömeges lekérdezés Exportálása",
            VerticalContentAlignment = VerticalAlignment.Stretch,
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            Content = new DataGridExportPopUp("AT2_LIST_UNITINFO", ListReturnDataGrid)
        });
    }

    private void StopSearchButton_OnClick(object sender, RoutedEventArgs e)
    {
        // Cancel first, then swap in a new source at once, so a search started right after the
        // stop gets a fresh, uncancelled token.
        this._cts.Cancel();
        this._cts = new CancellationTokenSource();
    }
}
