/*
 * Backs an export dialog that turns tabular data into Excel, CSV, JSON, Markdown or XML. Data
 * enters either through the constructor, which reads the rows and column headers of a WPF
 * DataGrid, or through GenerateData, which builds rows from an item list and a ColumnOptions set;
 * both fill the shared ColumnNames and Values lists, with one string per cell. Choosing a format
 * sets which options are enabled, the save filter and the highlighting, then GeneratePreview
 * renders at most ten rows into PreviewText, or into the GridView table for Excel. Export renders
 * every row the same way and then restores the short preview.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Linq;
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Services;
using ICSharpCode.AvalonEdit.Highlighting;

namespace AnalyseToolWpf.PopUps;

public class DataGridExportPopUpViewModel : ViewModelBase
{
    private string _sourceName = string.Empty;
    /// <summary>
    /// FormatChanged and GeneratePreview match these exact strings, so an entry with no matching
    /// case gets no option settings and an empty preview.
    /// </summary>
    private ObservableCollection<string> _formatTypes = new() { "Excel", "CSV", "JSON", "Markdown", "XML" };
    private string _selectedFormat = string.Empty;
    private bool _previewEnabled = true;
    private bool _exportEnabled = true;
    private bool _copyEnabled = true;
    private string _filePath = string.Empty;
    private string _saveFormat = string.Empty;
    private bool _onLoading = false;
    private bool _horizontalOptionEnabled = false;
    private bool _horizontalChecked = false;
    private bool _columnNameOptionEnabled = false;
    private bool _columnNameChecked = false;
    private bool _saveAndOpenOptionEnabled = false;
    private bool _saveAndOpenChecked = false;
    private bool _excelRunOptionEnabled = false;
    private bool _excelRunChecked = false;
    private bool _splitCharOptionEnabled = false;
    private string _splitChar = string.Empty;
    /// <summary>
    /// Separators offered for CSV; the chosen entry is placed between cells exactly as it is.
    /// </summary>
    private ObservableCollection<string> _splitCharTypes = new() { ",", ";", "*", "_", "-", "¶", " ", "|", "/", "\\", "#", ".", ":" };
    private string _previewText = string.Empty;
    private IHighlightingDefinition _syntax = HighlightingManager.Instance.GetDefinitionByExtension("C#");
    private string _loadingText = "Adatok betöltése...";

    /// <summary>
    /// Only the Excel branch of GeneratePreview sets this, so after a switch to another format it
    /// still holds the last Excel table.
    /// </summary>
    private DataView _gridView;

    public string SourceName
    {
        get => _sourceName;
        set
        {
            _sourceName = value;
            OnPropertyChanged(nameof(SourceName));
        }
    }

    public ObservableCollection<string> FormatTypes
    {
        get => _formatTypes;
        set
        {
            _formatTypes = value;
            OnPropertyChanged(nameof(FormatTypes));
        }
    }

    public string SelectedFormat
    {
        get => _selectedFormat;
        set
        {
            _selectedFormat = value;
            OnPropertyChanged(nameof(SelectedFormat));
            // Setting the format re-renders at once, so ColumnNames and Values should be filled
            // before a format is chosen.
            FormatChanged();
        }
    }

    private void FormatChanged()
    {
        // Each case sets every option flag, so no flag from the previous format stays on; Excel
        // keeps the current Syntax and turns off text preview and copy, because its preview is the
        // GridView table rather than text.
        switch (SelectedFormat)
        {
            case "Excel":
                PreviewEnabled = false;
                CopyEnabled = false;
                ExcelRunOptionEnabled = true;
                SaveAndOpenOptionEnabled = false;
                HorizontalOptionEnabled = false;
                ColumnNameOptionEnabled = false;
                SplitCharOptionEnabled = false;
                SaveFormat = "Excel (*.xlsx)|*.xlsx";
                break;
            case "CSV":
                PreviewEnabled = true;
                CopyEnabled = true;
                ExcelRunOptionEnabled = false;
                SaveAndOpenOptionEnabled = false;
                HorizontalOptionEnabled = false;
                ColumnNameOptionEnabled = true;
                SplitCharOptionEnabled = true;
                SaveFormat = "CSV (*.csv)|*.csv";
                Syntax = null;
                break;
            case "HTML":
                PreviewEnabled = true;
                CopyEnabled = true;
                ExcelRunOptionEnabled = false;
                SaveAndOpenOptionEnabled = true;
                HorizontalOptionEnabled = false;
                ColumnNameOptionEnabled = false;
                SplitCharOptionEnabled = false;
                SaveFormat = "HTML (*.html)|*.html";
                Syntax = HighlightingManager.Instance.GetDefinition("ASP/XHTML");
                break;
            case "JSON":
                PreviewEnabled = true;
                CopyEnabled = true;
                ExcelRunOptionEnabled = false;
                SaveAndOpenOptionEnabled = false;
                HorizontalOptionEnabled = false;
                ColumnNameOptionEnabled = false;
                SplitCharOptionEnabled = false;
                SaveFormat = "JSON (*.json)|*.json";
                Syntax = HighlightingManager.Instance.GetDefinition("Json");
                break;
            case "Markdown":
                PreviewEnabled = true;
                CopyEnabled = true;
                ExcelRunOptionEnabled = false;
                SaveAndOpenOptionEnabled = false;
                HorizontalOptionEnabled = false;
                ColumnNameOptionEnabled = false;
                SplitCharOptionEnabled = false;
                SaveFormat = "Markdown (*.md)|*.md";
                Syntax = null;
                break;
            case "XML":
                PreviewEnabled = true;
                CopyEnabled = true;
                ExcelRunOptionEnabled = false;
                SaveAndOpenOptionEnabled = false;
                HorizontalOptionEnabled = false;
                ColumnNameOptionEnabled = false;
                SplitCharOptionEnabled = false;
                SaveFormat = "XML (*.xml)|*.xml";
                Syntax = HighlightingManager.Instance.GetDefinition("XmlDoc");
                break;
        }
        // Runs for any value, so a format with no case still clears the preview.
        GeneratePreview();
    }

    public bool PreviewEnabled
    {
        get => _previewEnabled;
        set
        {
            _previewEnabled = value;
            OnPropertyChanged(nameof(PreviewEnabled));
        }
    }

    public bool ExportEnabled
    {
        get => _exportEnabled;
        set
        {
            _exportEnabled = value;
            OnPropertyChanged(nameof(ExportEnabled));
        }
    }

    public bool CopyEnabled
    {
        get => _copyEnabled;
        set
        {
            _copyEnabled = value;
            OnPropertyChanged(nameof(CopyEnabled));
        }
    }

    public string FilePath
    {
        get => _filePath;
        set
        {
            _filePath = value;
            OnPropertyChanged(nameof(FilePath));
        }
    }

    public string SaveFormat
    {
        get => _saveFormat;
        set
        {
            _saveFormat = value;
            OnPropertyChanged(nameof(SaveFormat));
        }
    }

    public bool OnLoading
    {
        get => _onLoading;
        set
        {
            _onLoading = value;
            OnPropertyChanged(nameof(OnLoading));
        }
    }

    public bool HorizontalOptionEnabled
    {
        get => _horizontalOptionEnabled;
        set
        {
            _horizontalOptionEnabled = value;
            OnPropertyChanged(nameof(HorizontalOptionEnabled));
        }
    }

    public bool HorizontalChecked
    {
        get => _horizontalChecked;
        set
        {
            _horizontalChecked = value;
            OnPropertyChanged(nameof(HorizontalChecked));
            GeneratePreview();
        }
    }

    public bool ColumnNameOptionEnabled
    {
        get => _columnNameOptionEnabled;
        set
        {
            _columnNameOptionEnabled = value;
            OnPropertyChanged(nameof(ColumnNameOptionEnabled));
        }
    }

    public bool ColumnNameChecked
    {
        get => _columnNameChecked;
        set
        {
            _columnNameChecked = value;
            OnPropertyChanged(nameof(ColumnNameChecked));
            // Only the CSV branch reads this flag, where it adds a header line.
            GeneratePreview();
        }
    }

    public bool SaveAndOpenOptionEnabled
    {
        get => _saveAndOpenOptionEnabled;
        set
        {
            _saveAndOpenOptionEnabled = value;
            OnPropertyChanged(nameof(SaveAndOpenOptionEnabled));
        }
    }

    public bool SaveAndOpenChecked
    {
        get => _saveAndOpenChecked;
        set
        {
            _saveAndOpenChecked = value;
            OnPropertyChanged(nameof(SaveAndOpenChecked));
        }
    }

    public bool ExcelRunOptionEnabled
    {
        get => _excelRunOptionEnabled;
        set
        {
            _excelRunOptionEnabled = value;
            OnPropertyChanged(nameof(ExcelRunOptionEnabled));
        }
    }

    public bool ExcelRunChecked
    {
        get => _excelRunChecked;
        set
        {
            _excelRunChecked = value;
            OnPropertyChanged(nameof(ExcelRunChecked));
        }
    }

    public bool SplitCharOptionEnabled
    {
        get => _splitCharOptionEnabled;
        set
        {
            _splitCharOptionEnabled = value;
            OnPropertyChanged(nameof(SplitCharOptionEnabled));
        }
    }

    public string SplitChar
    {
        get => _splitChar;
        set
        {
            _splitChar = value;
            OnPropertyChanged(nameof(SplitChar));
            // An empty separator, the initial value, joins cells with nothing between them.
            GeneratePreview();
        }
    }

    public ObservableCollection<string> SplitCharTypes
    {
        get => _splitCharTypes;
        set
        {
            _splitCharTypes = value;
            OnPropertyChanged(nameof(SplitCharTypes));
        }
    }

    public string PreviewText
    {
        get => _previewText;
        set
        {
            _previewText = value;
            OnPropertyChanged(nameof(PreviewText));
            // Also raised as an event, so a listener that does not use data binding still gets
            // every new text.
            PreviewTextChanged?.Invoke(value);
        }
    }

    public IHighlightingDefinition Syntax
    {
         get => _syntax;
         set
         {
             _syntax = value;
             OnPropertyChanged(nameof(Syntax));
             // Same pattern as PreviewText; the definition passed can be null, as CSV and Markdown
             // set it.
             SyntaxChanged?.Invoke(value);
         }
    }

    public string LoadingText
    {
        get => _loadingText;
        set
        {
            _loadingText = value;
            OnPropertyChanged(nameof(LoadingText));
        }
    }

    public DataView GridView
    {
        get => _gridView;
        set
        {
            _gridView = value;
            OnPropertyChanged(nameof(GridView));
        }
    }

    public DataGridExportPopUpViewModel()
    {
    }

    public DataGridExportPopUpViewModel(DataGrid? dataGrid, IEnumerable<ExportColumnOption>? columnOptions = null)
    {
        // Without a grid the model stays empty and ColumnNames and Values remain null.
        if (dataGrid == null) return;

        OnLoading = true;

        var columns = dataGrid.Columns.Cast<DataGridColumn>().ToList();

        PreviewText = string.Empty;

        // A column is kept unless the first option matching it by header text or display index has
        // Viewable false; with no options every column is kept. A kept column without a matching
        // option gets a new option named after its header. Example: an option with TargetIndex 2
        // and Viewable false drops the column at display index 2, whatever its header.
        ColumnNames = columnOptions != null
            ? columns.FindAll(x => columnOptions?.FirstOrDefault(y => y.TargetName == x.Header?.ToString() || y.TargetIndex == x.DisplayIndex)?.Viewable ?? true
                ).Select(column => columnOptions?.FirstOrDefault(x => x.TargetName == column.Header?.ToString() ||  x.TargetIndex == column.DisplayIndex) ?? new ExportColumnOption(column.Header?.ToString() ?? string.Empty, viewable: true)).ToList()
            : columns.Select(column => new ExportColumnOption(column.Header?.ToString() ?? string.Empty, viewable: true)).ToList();
        // The placeholder is the blank new-item row of the grid, so it is not exported. Bound
        // columns are read through their binding path; other columns give an empty cell, so each
        // row has one cell per entry of ColumnNames. Interpolation turns a null value into "".
        var data = dataGrid.Items.Cast<object>()
            .Where(row => row != CollectionView.NewItemPlaceholder)
            .Select(row => columns.FindAll(x => columnOptions?.FirstOrDefault(y => y.TargetName == x.Header?.ToString() || y.TargetIndex == x.DisplayIndex)?.Viewable ?? true)
                .Select(t => (t as DataGridBoundColumn)?.Binding as Binding)
                .Select(binding => binding?.Path?.Path)
                .Select(propertyName => PropertyPathReader.GetValue(row, propertyName))
                .Select(value => $"{value}")
                .ToList())
            .ToList();

        // Each inner list is one row of strings, in the same column order as ColumnNames.
        Values = data;

        OnLoading = false;
    }

    /// <summary>
    /// Panel-alapú lekérdezési eredményhez.
    /// Nem igényel DataGridet, a ColumnOptions definiálja az oszlopokat.
    /// </summary>
    public void GenerateData<T>(IEnumerable<T> items, ColumnOptions<T> options)
    {
        // Null input throws before any state changes, so a failed call keeps the earlier data.
        if (items is null) throw new ArgumentNullException(nameof(items));
        if (options is null) throw new ArgumentNullException(nameof(options));

        var columns = options.Columns;

        // Only the headers become columns here; the selectors are applied per item below.
        ColumnNames = columns.Select(x =>
            new ExportColumnOption(x.Header, targetIndex: null, targetType: null, viewable: true)).ToList();

        // Replaces any earlier data. Nothing re-renders here; the preview shows the new rows at
        // the next format choice, option change or Export.
        Values = new List<List<string>>();
        foreach (var item in items)
        {
            var row = new List<string>(columns.Count);
            // One string per column, in the order the columns were set.
            row.AddRange(columns.Select(t => t.GetString(item)));

            Values.Add(row);
        }
    }

    public List<ExportColumnOption>? ColumnNames { get; set; }
    public List<List<string>>? Values { get; set; }

    public delegate void TextChangedHandler(string newText);
    public event TextChangedHandler? PreviewTextChanged;

    public delegate void SyntaxChangedHandler(IHighlightingDefinition? syntax);
    public event SyntaxChangedHandler? SyntaxChanged;

    /// <summary>
    /// The whole export, every row, as Save and Copy write it: the text of a text format, or the
    /// table of Excel.
    /// </summary>
    public (string Text, DataTable Table) Export()
    {
        // Lifting the ten-row limit makes PreviewText and GridView hold the full output.
        GeneratePreview(int.MaxValue);
        // Captures both results before the short preview overwrites them; the table is null until
        // an Excel render has happened.
        var export = (PreviewText, GridView?.Table);
        // Restores the ten-row preview, so listeners see the full text once and then the short
        // preview again.
        GeneratePreview();
        return export;
    }

    /// <summary>
    /// rowLimit caps data rows in every format; the CSV header line and the Markdown header rows
    /// are not counted.
    /// </summary>
    private void GeneratePreview(int rowLimit = 10)
    {
        // Cleared first, so a branch that returns early leaves no text from a previous format.
        PreviewText = string.Empty;

        switch (SelectedFormat)
        {
            case "Excel":
                // Both checks return before GridView is replaced, so an empty data set keeps the
                // previous table.
                if (ColumnNames == null) return;
                if (Values is not { Count: > 0 }) return;

                {
                    var table = new DataTable();

                    // Blank or repeated headers are renamed before the table is built, because
                    // each DataTable column needs its own name.
                    var cols = MakeUnique(ColumnNames.Select(x => x.GetName).ToList());
                    foreach (var t in cols) table.Columns.Add(t, typeof(string));

                    // Never more than rowLimit rows: with ten, 25 rows give 10 and 3 give 3.
                    var dataRange = Values?.GetRange(0, Math.Min(rowLimit, Values.Count));
                    if (dataRange == null) return;

                    foreach (var item in dataRange)
                    {
                        var row = table.NewRow();
                        // Short rows are padded with empty cells, and cells beyond the column
                        // count are dropped.
                        for (var i = 0; i < cols.Count; i++) row[i] = item != null && i < item.Count ? item[i] : string.Empty;

                        table.Rows.Add(row);
                    }

                    // Export reads the table back through this view.
                    GridView = table.DefaultView;

                    PreviewText = string.Empty;
                }
                break;
            case "CSV":
            {
                var previewText = string.Empty;
                // The header line joins each ColumnNames entry by its ToString text, with the same
                // separator as the data rows.
                if (ColumnNameChecked) previewText += string.Join(SplitChar, ColumnNames ?? []) + Environment.NewLine;

                // Stops at rowLimit rows or at the end of Values, whichever comes first; with no
                // Values only the header line, if checked, remains.
                for (var i = 0; i < rowLimit; i++)
                {
                    if (Values == null || i >= Values.Count) break;

                    // Example: with separator ; the row a, b gives the line a;b.
                    previewText += string.Join(SplitChar, Values[i]) + Environment.NewLine;
                }

                PreviewText = previewText;
            }
                break;
            case "JSON":
            {
                var arr = new JsonArray();
                if (ColumnNames != null && ColumnNames.Count > 0)
                {
                    // One object per row with keys from ColumnNames in order; a repeated key ends
                    // with the value of its later column, as the JsonObject indexer replaces an
                    // existing entry.
                    for (var i = 0; i < Math.Min(rowLimit, Values.Count); i++)
                    {
                        var obj = new JsonObject();
                        for (var j = 0; j < ColumnNames.Count; j++)
                        {
                            var colName = ColumnNames[j].ToString() ?? string.Empty;
                            obj[colName] = Values[i][j] ?? string.Empty;
                        }
                        arr.Add(obj);
                    }
                }

                var options = new JsonSerializerOptions { WriteIndented = true };
                PreviewText = JsonSerializer.Serialize(arr, options);
            }
                break;
            case "Markdown":
            {
                if (ColumnNames != null && ColumnNames.Count > 0)
                {
                    // Underscores and asterisks are backslash-escaped in headers and cells alike,
                    // so Markdown does not read them as emphasis; a_b becomes a\_b.
                    var header = ColumnNames.Select(x => x.ToString().Replace("_", "\\_")).Select(x => x.Replace("*", "\\*")).ToList();

                    PreviewText += "|" + string.Join("|", header) + "|" + Environment.NewLine;
                    // Adds one |-- per column, so two columns give the separator row |--|--|.
                    PreviewText = ColumnNames.Aggregate(PreviewText, (current, _) => current + "|--");
                    PreviewText += "|" + Environment.NewLine;
                }

                // With no rows, the header rows built above stay as the preview.
                if (Values is not { Count: > 0 }) return;

                var range = Values.GetRange(0, Math.Min(rowLimit, Values.Count));

                Func<List<string>, List<string>> mapper = x =>
                    x.Select(y => y.Replace("_", "\\_"))
                        .Select(y => y.Replace("*", "\\*")).ToList();

                var mapped = range.Select(mapper).ToList();

                // Each row becomes |cell|cell| on its own line.
                PreviewText = mapped.Aggregate(PreviewText,
                    (current, item) => current + ("|" + string.Join("|", item) + "|" + Environment.NewLine));
            }
                break;
            case "XML":
            {
                // An empty ColumnNames list or no rows leaves the preview empty.
                if (ColumnNames is { Count: 0 } || Values is not { Count: > 0 }) return;

                var range = Values.GetRange(0, Math.Min(rowLimit, Values.Count));

                // Each row becomes a row element with one child per cell, named after its column;
                // a blank column name becomes COL_ plus its index and a blank cell becomes the
                // text NULL, so an empty cell under an unnamed third column gives an element COL_2
                // holding NULL.
                var mapped = range.Select(x => new XElement("row",
                    x.Select((y, i) => new XElement(string.IsNullOrWhiteSpace(ColumnNames[i].ToString()) ? $"COL_{i}" : ColumnNames[i].ToString() ?? string.Empty,
                        string.IsNullOrWhiteSpace(y) ? "NULL" : y)))
                ).ToList();

                // All rows sit under one data element; XDocument.ToString writes the elements but
                // not the declaration.
                PreviewText = new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                    new XElement("data", mapped)).ToString();
            }
                break;
        }
    }

    /// <summary>
    /// Returns one name per input, in order, with blanks replaced by Column and repeats, compared
    /// ignoring case, suffixed by their occurrence number. Example: Name, name, blank, Name give
    /// Name, name_2, Column, Name_3.
    /// </summary>
    private static List<string> MakeUnique(IList<string> names)
    {
        var result = new List<string>(names.Count);
        var used = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        foreach (var raw in names)
        {
            // Trimming first makes a name with a leading space count as the same name as the
            // trimmed one.
            var baseName = string.IsNullOrWhiteSpace(raw) ? "Column" : raw.Trim();

            if (!used.TryGetValue(baseName, out var count))
            {
                used[baseName] = 1;
                result.Add(baseName);
            }
            else
            {
                // The counter holds how many times this base name has been seen, so its third
                // occurrence gets _3.
                used[baseName] = count + 1;
                result.Add($"{baseName}_{count + 1}");
            }
        }

        return result;
    }
}
