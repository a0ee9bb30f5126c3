using ICSharpCode.AvalonEdit.Folding;
using MaterialDesignThemes.Wpf;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace AnalyseToolWpf.Pages;
/// <summary>
/// View model for column visibility in the lot list. Each switch is independent and starts true, so
/// a fresh instance shows every column until one is set to false.
/// </summary>
public class ListViewModel : INotifyPropertyChanged {
    private bool _showIndex = true;
    public bool ShowIndex {
        get => _showIndex;
        set {
            _showIndex = value;
            // Fires on every assignment, even when the value is unchanged, so listeners must
            // tolerate repeated notifications. Every switch below follows the same pattern.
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

    /// <summary>
    /// The WIP station, value and date columns each have their own switch and can be hidden
    /// separately.
    /// </summary>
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

    /// <summary>
    /// Evaluation station, value and date likewise switch independently of one another and of the
    /// WIP columns.
    /// </summary>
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

    /// <summary>
    /// First and last failure each have one switch for the entry and a separate one for its value.
    /// </summary>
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
    /// <summary>
    /// Raised on the thread that performs the set; nothing here moves it to the UI thread.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;
    /// <summary>
    /// Passes the given name on to listeners. Every caller supplies nameof, so the name always
    /// matches the property and WPF bindings refresh that column. With no subscribers, the ?. skips
    /// the call and nothing is raised.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string? n = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(n));
}
