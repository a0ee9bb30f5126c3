/*
 * Lets the user export a grid's rows. A view model built from the grid and optional column options
 * holds the format, separator (";" here) and options, and its Export produces the data. Save
 * writes an Excel workbook from the export's table, or the text for other formats, remembers the
 * path and can open the file. Copy puts the text on the clipboard.
 */
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using MiniExcelLibs;

namespace AnalyseToolWpf.PopUps;

/// <summary>
/// Exports the rows of a grid: choose a format, look at the first rows, then save the whole export
/// to a file or copy it.
/// </summary>
public partial class DataGridExportPopUp : UserControl
{
    private DataGridExportPopUpViewModel Model => (DataGridExportPopUpViewModel)DataContext;

    public DataGridExportPopUp(string sourceName, DataGrid dataGrid, ExportColumnOption[]? columnOptions = null)
    {
        InitializeComponent();
        DataContext = new DataGridExportPopUpViewModel(dataGrid, columnOptions)
        {
            SourceName = sourceName,
            SplitChar = ";",
        };
        Model.SelectedFormat = Model.FormatTypes[0];
    }

    /// <summary>Exports the grid named gridName in owner.</summary>
    public DataGridExportPopUp(string sourceName, string gridName, object owner)
        : this(sourceName, (owner as FrameworkElement)?.FindName(gridName) as DataGrid)
    {
    }

    private void SaveButton_OnClick(object sender, RoutedEventArgs e)
    {
        var dialog = new Microsoft.Win32.SaveFileDialog { Filter = Model.SaveFormat, FileName = Model.SourceName };
        if (dialog.ShowDialog() != true) return;

        // Export runs only after a file was chosen, so a cancelled dialog costs nothing.
        var export = Model.Export();
        if (Model.SelectedFormat == "Excel")
            MiniExcel.SaveAs(dialog.FileName, export.Table ?? new System.Data.DataTable(), overwriteFile: true);
        else
            File.WriteAllText(dialog.FileName, export.Text);
        Model.FilePath = dialog.FileName;

        if (Model.ExcelRunChecked || Model.SaveAndOpenChecked)
            Process.Start(new ProcessStartInfo(dialog.FileName) { UseShellExecute = true });
    }

    private void CopyButton_OnClick(object sender, RoutedEventArgs e) => Clipboard.SetText(Model.Export().Text);
}
