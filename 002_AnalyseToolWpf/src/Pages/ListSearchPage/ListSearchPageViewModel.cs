/*
 * Turns a text list of unit ids into grid rows. It looks each id up in order through a Query and
 * adds one UnitInfoViewModel per id to Items, where RowsFilterSet can filter them. The list text
 * can be typed, pasted, imported from a file or copied out. Search and the Stop command share the
 * _cts field, so each new run cancels the last and only the newest run clears the busy state. The
 * Show flags are bindable column switches, and the commands also cover export through a popup and
 * opening a row on the unit search page.
 */
using AnalyseToolQueryExtension;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering;
using AnalyseToolWpf.Logging;
using AnalyseToolWpf.PopUps;
using AnalyseToolWpf.Services;
using AnalyseToolWpf.ViewModels;
using MaterialDesignThemes.Wpf;
using System.Collections.ObjectModel;
using System.IO;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AnalyseToolWpf.Pages.ListSearchPage;
public class ListSearchPageViewModel : INotifyPropertyChanged {
    /// <summary>
    /// Every Show flag starts true, so all columns show until a binding turns one off; each setter
    /// raises PropertyChanged even when the value is unchanged.
    /// </summary>
    private bool _showIndex = true;
    public bool ShowIndex {
        get => _showIndex;
        set {
            _showIndex = value;
            OnPropertyChanged(nameof(ShowIndex));
        }
    }

    private bool _showId = true;
    public bool ShowId {
        get => _showId;
        set {
            _showId = value;
            OnPropertyChanged(nameof(ShowId));
        }
    }

    private bool _showDesc = true;
    public bool ShowDesc {
        get => _showDesc;
        set {
            _showDesc = value;
            OnPropertyChanged(nameof(ShowDesc));
        }
    }

    private bool _showType = true;
    public bool ShowType {
        get => _showType;
        set {
            _showType = value;
            OnPropertyChanged(nameof(ShowType));
        }
    }

    private bool _showMat = true;
    public bool ShowMat {
        get => _showMat;
        set {
            _showMat = value;
            OnPropertyChanged(nameof(ShowMat));
        }
    }

    private bool _showCarr = true;
    public bool ShowCarr {
        get => _showCarr;
        set {
            _showCarr = value;
            OnPropertyChanged(nameof(ShowCarr));
        }
    }

    private bool _showOrder = true;
    public bool ShowOrder {
        get => _showOrder;
        set {
            _showOrder = value;
            OnPropertyChanged(nameof(ShowOrder));
        }
    }

    private bool _showTerm = true;
    public bool ShowTerm {
        get => _showTerm;
        set {
            _showTerm = value;
            OnPropertyChanged(nameof(ShowTerm));
        }
    }

    private bool _showWm = true;
    public bool ShowWm {
        get => _showWm;
        set {
            _showWm = value;
            OnPropertyChanged(nameof(ShowWm));
        }
    }

    private bool _showLock = true;
    public bool ShowLock {
        get => _showLock;
        set {
            _showLock = value;
            OnPropertyChanged(nameof(ShowLock));
        }
    }

    private bool _showWipStation = true;
    public bool ShowWipStation {
        get => _showWipStation;
        set {
            _showWipStation = value;
            OnPropertyChanged(nameof(ShowWipStation));
        }
    }
    private bool _showWipValue = true;
    public bool ShowWipValue {
        get => _showWipValue;
        set {
            _showWipValue = value;
            OnPropertyChanged(nameof(ShowWipValue));
        }
    }
    private bool _showWipDate = true;
    public bool ShowWipDate {
        get => _showWipDate;
        set {
            _showWipDate = value;
            OnPropertyChanged(nameof(ShowWipDate));
        }
    }

    private bool _showEvaStation = true;
    public bool ShowEvaStation {
        get => _showEvaStation;
        set {
            _showEvaStation = value;
            OnPropertyChanged(nameof(ShowEvaStation));
        }
    }

    private bool _showEvaValue = true;
    public bool ShowEvaValue {
        get => _showEvaValue;
        set {
            _showEvaValue = value;
            OnPropertyChanged(nameof(ShowEvaValue));
        }
    }

    private bool _showEvaDate = true;
    public bool ShowEvaDate {
        get => _showEvaDate;
        set {
            _showEvaDate = value;
            OnPropertyChanged(nameof(ShowEvaDate));
        }
    }

    private bool _showFirstFail = true;
    public bool ShowFirstFail {
        get => _showFirstFail;
        set {
            _showFirstFail = value;
            OnPropertyChanged(nameof(ShowFirstFail));
        }
    }

    private bool _showFirstFailValue = true;
    public bool ShowFirstFailValue {
        get => _showFirstFailValue;
        set {
            _showFirstFailValue = value;
            OnPropertyChanged(nameof(ShowFirstFailValue));
        }
    }
    private bool _showLastFail = true;
    public bool ShowLastFail {
        get => _showLastFail;
        set {
            _showLastFail = value;
            OnPropertyChanged(nameof(ShowLastFail));
        }
    }

    private bool _showLastFailValue = true;
    public bool ShowLastFailValue {
        get => _showLastFailValue;
        set {
            _showLastFailValue = value;
            OnPropertyChanged(nameof(ShowLastFailValue));
        }
    }
    private bool _showPaCount = true;
    public bool ShowPaCount {
        get => _showPaCount;
        set {
            _showPaCount = value;
            OnPropertyChanged(nameof(ShowPaCount));
        }
    }

    private bool _showPaStatus1 = true;
    public bool ShowPaStatus1 {
        get => _showPaStatus1;
        set {
            _showPaStatus1 = value;
            OnPropertyChanged(nameof(ShowPaStatus1));
        }
    }

    private bool _showPaStatus2 = true;
    public bool ShowPaStatus2 {
        get => _showPaStatus2;
        set {
            _showPaStatus2 = value;
            OnPropertyChanged(nameof(ShowPaStatus2));
        }
    }
    #region Search

    /// <summary>The units found, in the order of the list.</summary>
    public ObservableCollection<UnitInfoViewModel> Items { get; } = new();

    /// <summary>
    /// The constructor registers the text columns here, and Search clears every filter before a new
    /// run, so old filters never hide new rows.
    /// </summary>
    public DataGridFilterSet<UnitInfoViewModel> RowsFilterSet { get; } = new();

    private string _listText = string.Empty;
    /// <summary>The unit ids, one a line.</summary>
    public string ListText {
        get => _listText;
        set {
            _listText = value;
            OnPropertyChanged(nameof(ListText));
        }
    }

    private bool _isBusy;
    public bool IsBusy {
        get => _isBusy;
        set {
            _isBusy = value;
            OnPropertyChanged(nameof(IsBusy));
            // Mirrors the busy state onto the page PagesHost finds under "ListSearch"; the
            // null-forgiving operator means that page must be found whenever IsBusy is set.
            PagesHost.GetPage("ListSearch")!.IsWorkingOn = value;
        }
    }

    private string _progressText = string.Empty;
    /// <summary>"found / all", e.g. "3 / 10".</summary>
    public string ProgressText {
        get => _progressText;
        set {
            _progressText = value;
            OnPropertyChanged(nameof(ProgressText));
        }
    }

    public ICommand SearchCommand { get; }
    public ICommand StopSearchCommand { get; }
    public ICommand ClearListCommand { get; }
    public ICommand PasteListCommand { get; }
    public ICommand CopyListCommand { get; }
    public ICommand ImportListCommand { get; }
    public ICommand ExportCommand { get; }
    public ICommand RowDoubleClickCommand { get; }

    /// <summary>
    /// Replaced by every Search, so Stop always cancels the newest run; a finished run's source
    /// stays here, and cancelling it then has no effect.
    /// </summary>
    private CancellationTokenSource _cts = new();

    public ListSearchPageViewModel() {
        // Each key pairs a column with the row text it filters on; index, dates, fail values and
        // the Pa columns get no filter here.
        RowsFilterSet.RegisterText("ID", x => x.UnitId);
        RowsFilterSet.RegisterText("DESCRIPTION", x => x.Description);
        RowsFilterSet.RegisterText("TYPE", x => x.UnitIdType);
        RowsFilterSet.RegisterText("MATERIAL", x => x.Material);
        RowsFilterSet.RegisterText("CARRIER", x => x.Carrier);
        RowsFilterSet.RegisterText("ORDER", x => x.Order);
        RowsFilterSet.RegisterText("LOCK", x => x.Lock);
        RowsFilterSet.RegisterText("WIP_STATION", x => x.WipStation);
        RowsFilterSet.RegisterText("WIP_RESULT", x => x.WipResult);
        RowsFilterSet.RegisterText("EVA_STATION", x => x.EvaStation);
        RowsFilterSet.RegisterText("EVA_RESULT", x => x.EvaResult);
        RowsFilterSet.RegisterText("FIRST_FAIL", x => x.FirstFail);
        RowsFilterSet.RegisterText("LAST_FAIL", x => x.LastFail);

        // The list is parsed when the command runs: "A\r\n\r\n B" gives ["A", "B"], since the '\r'
        // left by splitting on '\n' is trimmed and the blank line is dropped. The command can't
        // run while IsBusy is true, once RaiseCanExecuteChanged has told the button.
        SearchCommand = new RelayCommand(_ => Search(ParseUnitIds(ListText)), _ => !IsBusy);
        // Only signals the token; the run notices at its next check or when the query throws, and
        // keeps the rows already added.
        StopSearchCommand = new RelayCommand(_ => _cts.Cancel());
        ClearListCommand = new RelayCommand(_ => ListText = string.Empty);
        PasteListCommand = new RelayCommand(_ => ListText = Clipboard.GetText());
        // An empty string is used if the text is null.
        CopyListCommand = new RelayCommand(_ => Clipboard.SetText(ListText ?? string.Empty));
        ImportListCommand = new RelayCommand(_ => {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*" };
            // ShowDialog returns a nullable bool, and only true means a file was chosen; its whole
            // text then replaces the list.
            if (dialog.ShowDialog() == true) ListText = File.ReadAllText(dialog.FileName);
        });
        ExportCommand = new RelayCommand(grid => {
            // The command parameter must be the grid itself; with any other parameter nothing
            // happens.
            if (grid is not DataGrid dataGrid) return;
            PopUpHelper.ShowPopUp(new InternalPopUpArgs {
                Title = "Tömeges lekérdezés Exportálása",
                VerticalContentAlignment = VerticalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Content = new DataGridExportPopUp("AT2_LIST_UNITINFO", dataGrid)
            });
        });
        RowDoubleClickCommand = new RelayCommand(row => {
            // Only a unit row leads to the unit search page; any other parameter is ignored.
            if (row is UnitInfoViewModel unit) UnitSearchPage.UnitSearchPageHelper.GoToPageAndSearch(unit.UnitId);
        });
    }

    /// <summary>
    /// The ids of a pasted or typed list: every line that is not blank, trimmed, in order. A
    /// repeated id is searched again.
    /// </summary>
    public static string[] ParseUnitIds(string text)
        => (text ?? string.Empty).Split('\n').Where(id => !string.IsNullOrWhiteSpace(id)).Select(id => id.Trim()).ToArray();

    /// <summary>
    /// Looks the units up one after the other; Stop ends the run and keeps the units found so far.
    /// A new search (also one started from another page) ends the running one, which then leaves
    /// the list and the busy state to it.
    /// </summary>
    private async void Search(string[] unitIds) {
        // Cancels the run in progress first. That run keeps its own local source, so it sees the
        // cancellation at its next check and, in its finally block, finds that it no longer owns
        // _cts.
        _cts.Cancel();
        // Keeps a local reference so the finally block can tell whether this run is still the
        // newest one.
        var cts = _cts = new CancellationTokenSource();
        var query = new Query(cts.Token);
        // Safe even while an older run is still waiting on a lookup: when it resumes it throws at
        // the token check before adding, so its late result never reaches the new list.
        Items.Clear();
        RowsFilterSet.ClearAllFilters();
        IsBusy = true;
        ((RelayCommand)SearchCommand).RaiseCanExecuteChanged();
        try {
            for (int i = 0; i < unitIds.Length; i++) {
                // Shows the lookups already finished, so with 10 ids it reads "0 / 10" while the
                // first id is being looked up.
                ProgressText = $"{i} / {unitIds.Length}";
                var unitInfo = await query.GetUnitInfo(unitIds[i]);
                // Checked after the await because a lookup can finish after Stop or a newer search
                // has cancelled this run.
                cts.Token.ThrowIfCancellationRequested();
                // The index is the 1-based position in the parsed list, so repeated ids still get
                // different numbers.
                Items.Add(new UnitInfoViewModel(unitInfo) { ObjectIndex = i + 1 });
            }
            // Reached only when every id has been looked up; after a stop or a failure the
            // progress keeps its last value.
            ProgressText = $"{unitIds.Length} / {unitIds.Length}";
        }
        catch (Exception e) {
            // Any exception, a cancellation or one failing lookup alike, ends the whole run and is
            // logged; rows added so far stay.
            LogManager.For("App").Error("ListSearch", e.Message, e);
        }
        finally {
            // Only the run that still owns _cts resets the busy state, so a cancelled run can't
            // turn off a newer run's busy state.
            if (cts == _cts) {
                IsBusy = false;
                ((RelayCommand)SearchCommand).RaiseCanExecuteChanged();
            }
        }
    }

    #endregion

    /// <summary>
    /// Raised by every property setter above through OnPropertyChanged.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;
    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
