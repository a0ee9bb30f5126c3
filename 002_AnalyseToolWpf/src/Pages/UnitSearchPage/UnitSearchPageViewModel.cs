/*
 * Drives the unit search page. A search takes a unit ID, runs a cancellable backend query on a
 * worker thread, and then, on the UI thread, turns the returned UnitInfo into bound lists of EVA
 * runs, failure statistics, build-in/out rows and ProductionAnalyze rows. SearchUnit clears every
 * list and sets IsBusy. The IsBusy handler in the constructor then refreshes command availability
 * and the host page's working indicator. Each successful search moves the unit to the front of a
 * history capped at ten entries. Pop-ups and row double-clicks feed unit IDs back into SearchUnit,
 * so moving between related units always goes through the same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using AnalyseToolQueryExtension;
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Logging;
using AnalyseToolWpf.Pages.OrderSearchPage;
using AnalyseToolWpf.Pages.UnitSearchPage.PopUp;
using AnalyseToolWpf.PopUps;
using AnalyseToolWpf.Services;
using AnalyseToolWpf.ViewModels;
using MaterialDesignThemes.Wpf;
using CodingSeb.Localization;

namespace AnalyseToolWpf.Pages.UnitSearchPage;

/// <summary>
/// Every bound property below raises PropertyChanged from ViewModelBase on each set, even when the
/// new value equals the old one.
/// </summary>
public class UnitSearchPageViewModel : ViewModelBase
{
    #region Fields

    /// <summary>
    /// Busy UI feedback
    /// </summary>
    private bool _isBusy = false;

    /// <summary>
    /// Main search result model
    /// </summary>
    private UnitSearchModel _model;
    
    /// <summary>
    /// Unit search history (MainWindow header search)
    /// </summary>
    private List<UnitSearchHistoryItem> _srcHistory = new();

    /// <summary>
    /// EVA info list
    /// </summary>
    private List<EvaInfoViewModel> _evaInfos;
        
    /// <summary>
    /// Last-call status of EVA runs
    /// </summary>
    private List<EvaTestInfoViewModel> _lastFailRun;

    /// <summary>
    /// Selected EVA run's fail result, detailed information
    /// </summary>
    private List<EvaTestInfoViewModel> _selectedFailRun;

    /// <summary>
    /// List of every failed test statistics
    /// </summary>
    private List<EvaInfoStatViewModel> _allFailRuns;

    /// <summary>
    /// Build operation information list
    /// </summary>
    private List<BuildInfoViewModel> _buildInfos;

    /// <summary>
    /// ProductionAnalyzeInfo main class list
    /// </summary>
    private List<ProdAnaInfoViewModel> _paInfos;
    
    /// <summary>
    /// Selected EVA run's mode (0 - last failed run, 1 - selected run, 2 - all fails)
    /// Note: Detailed up by this parameter in UI because it is complicated to set trigger by code (SelectionChanged & DataContextChanged conflict)
    /// </summary>
    private int _selectedEvaRunMode = 0;

    /// <summary>
    /// Within this class, SearchUnit only resets the first four of these on each search (not busy,
    /// disabled, empty text, no source). AiSourceIcon and AiSourceText are not touched here.
    /// </summary>
    private bool _aiSearchIsBusy;
    private bool _aiFieldEnabled;
    private string _aiFieldText;
    private bool _aiHasSource;
    private PackIconKind _aiSourceIcon;
    private string _aiSourceText;
    #endregion

    #region Parameters
    /// <summary>
    /// Replaced whole by InitModel and set to null by ClearModel, which is why CanExecute checks
    /// read UnitInfo through null-conditionals. InitModel sets MrgCarrier to "A1 (B2)" when the
    /// unit's carrier is A1 and the extra carrier record is B2, not deleted and non-blank. In every
    /// other case it is just the unit's own carrier ID.
    /// </summary>
    public UnitSearchModel Model
    {
        get => _model;
        set
        {
            _model = value;
            OnPropertyChanged(nameof(Model));
        }
    }

    /// <summary>
    /// Built by InitModel in the order of unitInfo.EvaInfo, with dates formatted as yyyy-MM-dd
    /// HH:mm:ss, or null when RunDate is null. LastFailRun and AllFailRuns are derived from this
    /// list, so it is assigned before them.
    /// </summary>
    public List<EvaInfoViewModel> EvaInfos
    {
        get => _evaInfos;
        set
        {
            _evaInfos = value;
            OnPropertyChanged(nameof(EvaInfos));
        }
    }

    /// <summary>
    /// InitModel sets this to a new list copied from the first EvaInfos row whose FailRuns is not
    /// null. That list can be empty.
    /// </summary>
    public List<EvaTestInfoViewModel> LastFailRun
    {
        get => _lastFailRun;
        set
        {
            _lastFailRun = value;
            OnPropertyChanged(nameof(LastFailRun));
        }
    }

    /// <summary>
    /// Filled only by SelectedEvaRunChangedCommand, from the FailRuns of the first selected EVA
    /// row.
    /// </summary>
    public List<EvaTestInfoViewModel> SelectedFailRun
    {
        get => _selectedFailRun;
        set
        {
            _selectedFailRun = value;
            OnPropertyChanged(nameof(SelectedFailRun));
        }
    }

    /// <summary>
    /// Holds one row per distinct test plan, test ID and description, counted over all failed runs.
    /// It is assigned only when at least one EVA row has failed runs; otherwise it stays null from
    /// ClearModel.
    /// </summary>
    public List<EvaInfoStatViewModel> AllFailRuns
    {
        get => _allFailRuns;
        set
        {
            _allFailRuns = value;
            OnPropertyChanged(nameof(AllFailRuns));
        }
    }
    
    /// <summary>
    /// Assigned only when the query returned build rows, so a unit without any keeps the null set
    /// by ClearModel.
    /// </summary>
    public List<BuildInfoViewModel> BuildInfos
    {
        get => _buildInfos;
        set
        {
            _buildInfos = value;
            OnPropertyChanged(nameof(BuildInfos));
        }
    }

    /// <summary>
    /// PaDoubleClickedCommand passes positions in this list to ProdAnaPopUp, and the list keeps the
    /// order of unitInfo.ProductAnalyzeInfo.
    /// </summary>
    public List<ProdAnaInfoViewModel> PaInfos
    {
        get => _paInfos;
        set
        {
            _paInfos = value;
            OnPropertyChanged(nameof(PaInfos));
        }
    }

    public bool AiSearchIsBusy
    {
        get => _aiSearchIsBusy;
        set
        {
            _aiSearchIsBusy = value;
            OnPropertyChanged(nameof(AiSearchIsBusy));
        }
    }

    public bool AiFieldEnabled
    {
        get => _aiFieldEnabled;
        set
        {
            _aiFieldEnabled = value;
            OnPropertyChanged(nameof(AiFieldEnabled));
        }
    }

    public string AiFieldText
    {
        get => _aiFieldText;
        set
        {
            _aiFieldText = value;
            OnPropertyChanged(nameof(AiFieldText));
        }
    }

    public bool AiHasSource
    {
        get => _aiHasSource;
        set
        {
            _aiHasSource = value;
            OnPropertyChanged(nameof(AiHasSource));
        }
    }

    public PackIconKind AiSourceIcon
    {
        get => _aiSourceIcon;
        set
        {
            _aiSourceIcon = value;
            OnPropertyChanged(nameof(AiSourceIcon));
        }
    }

    public string AiSourceText
    {
        get => _aiSourceText;
        set
        {
            _aiSourceText = value;
            OnPropertyChanged(nameof(AiSourceText));
        }
    }

    /// <summary>
    /// Setting this triggers the constructor's PropertyChanged handler, which re-evaluates the
    /// IsBusy-dependent commands.
    /// </summary>
    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            _isBusy = value;
            OnPropertyChanged(nameof(IsBusy));
        }
    }

    /// <summary>
    /// Transitions: InitModel turns 1 back into 0 but keeps 2. SelectedEvaRunChangedCommand turns 0
    /// into 1 and also keeps 2. A page in mode 2 therefore stays in mode 2 across searches.
    /// </summary>
    public int SelectedEvaRunMode
    {
        get => _selectedEvaRunMode;
        set
        {
            _selectedEvaRunMode = value;
            OnPropertyChanged(nameof(SelectedEvaRunMode));
        }
    }

    private bool _requestSearchBoxFocus;

    public bool RequestSearchBoxFocus
    {
        get => _requestSearchBoxFocus;
        set
        {
            _requestSearchBoxFocus = value;
            OnPropertyChanged(nameof(RequestSearchBoxFocus));
            // One-shot pulse: the true value is raised once and the field is then reset to false
            // with a second notification. A binding sees a true edge every time, and the next
            // request is again a real change.
            if (!value) return;
            _requestSearchBoxFocus = false;
            OnPropertyChanged(nameof(RequestSearchBoxFocus));
        }
    }
    #endregion

    #region Commands

    public ICommand SearchCommand { get; }
    public ICommand SearchAfterCommand { get; }
    public ICommand SearchBeforeCommand { get; }
    public ICommand RefreshSearchCommand { get; }
    public ICommand CancelSearchCommand { get; }
    public ICommand OpenSearchHistoryCommand { get; }
    public ICommand EvaRowDoubleClickCommand { get; }
    public ICommand BuildInRowDoubleClickCommand { get; }
    public ICommand SearchOrderCommand { get; }
    /// <summary>
    /// Open carrier search action
    /// </summary>
    public ICommand CarrierInfoCommand { get; }
    /// <summary>
    /// In catcher change action
    /// </summary>
    public ICommand SelectedEvaRunChangedCommand { get; }
    /// <summary>
    /// Double click action on a PA item
    /// </summary>
    public ICommand PaDoubleClickedCommand { get; }
    #endregion

    public UnitSearchPageViewModel()
    {
        // The command parameter is cast straight to string, so the view must pass a string or
        // null. CanExecute only blocks while a search runs.
        SearchCommand = new RelayCommand(action: srcTag => SearchUnit((string)srcTag), p => !IsBusy);
        // The action repeats the blank check from CanExecute because Execute can be called without
        // consulting CanExecute.
        SearchBeforeCommand = new RelayCommand(action: _ =>
        {
            if (!string.IsNullOrWhiteSpace(Model?.UnitInfo?.BeforeUnitId)) SearchUnit(Model?.UnitInfo?.BeforeUnitId);
        }, p => !IsBusy && !string.IsNullOrWhiteSpace(Model?.UnitInfo?.BeforeUnitId));
        SearchAfterCommand = new RelayCommand(action: _ =>
        {
            if (!string.IsNullOrWhiteSpace(Model?.UnitInfo?.AfterUnitId)) SearchUnit(Model?.UnitInfo?.AfterUnitId);
        }, p => !IsBusy && !string.IsNullOrWhiteSpace(Model?.UnitInfo?.AfterUnitId));
        // Only signals the token. IsBusy is released later by the finally block in SearchUnit, not
        // here.
        CancelSearchCommand = new RelayCommand(action: _ => CancelSearch());
        // Works as a toggle. While busy it cancels the running search; otherwise it searches the
        // current unit again. It has no CanExecute, so it stays usable during a search.
        RefreshSearchCommand = new RelayCommand(action: _ =>
        {
            if (IsBusy) CancelSearchCommand.Execute(null);
            else if (!string.IsNullOrWhiteSpace(Model?.UnitInfo?.UnitId)) SearchUnit(Model?.UnitInfo?.UnitId);
        });

        OpenSearchHistoryCommand = new RelayCommand(action: _ =>
        {
            var vm = new UnitSearchHistoryPopUpViewModel
            {
                SrcUnits = _srcHistory
            };

            // Closing the pop-up before searching means the new search starts with the history
            // pop-up gone.
            vm.OnUnitSelected += (o, args) =>
            {
                PopUpHelper.ClosePopUp();
                SearchUnit(args.UnitId);
            };

            PopUpHelper.ShowPopUp(new InternalPopUpArgs
            {
                CustomContent = new UnitSearchHistoryPopUp { DataContext = vm },
                VerticalContentAlignment = VerticalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                ExternalModeEnabled = false
            });
        });

        // Parameters that are not EvaInfoViewModel are ignored. The pop-up gets the raw query
        // EvaInfo kept on the row, not the formatted row fields.
        EvaRowDoubleClickCommand = new RelayCommand(action: parm =>
        {
            if (parm is not EvaInfoViewModel evaModel) return;

            LogManager.For("App").Info("General", "EVA testrun info open");

            PopUpHelper.ShowPopUp(new InternalPopUpArgs
            {
                Content = new EvaRunPopUp
                {
                    DataContext = new EvaRunPopUpViewModel(evaModel.EvaInfo)
                },
                Title = Loc.Tr("Pages.UnitSearch.PopUps.EvaRunsPopUp.Title", "EVA tesztfutás"),
                VerticalContentAlignment = VerticalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                MinHeight = 620,
                MinWidth = 800,
                ExternalWindowHeight = 700,
                ExternalWindowWidth = 1100
            });
        });

        SearchOrderCommand = new RelayCommand(action: _ =>
        {
            // Opens the order page at tab index 1 with the unit's order as the search tag.
            // CanExecute requires a non-blank order and no running search.
            PagesHost.GoToPage(this, typeof(OrderInfoPage), new OrderPageArgContext
            {
                PageIndex = 1,
                SrcTag = Model?.UnitInfo?.Order
            });
        }, p => !IsBusy && !string.IsNullOrWhiteSpace(Model?.UnitInfo?.Order));

        // The unit ID is read once at click time, so the title and InitContent both refer to that
        // unit. InitContent is called after ShowPopUp.
        CarrierInfoCommand = new RelayCommand(action: _ =>
        {
            var unit = Model?.UnitInfo?.UnitId;
            if (string.IsNullOrWhiteSpace(unit)) return;

            var cVm = new CarrierPopUpViewModel();
            cVm.SelectedUnitAction = (unitId) =>
            {
                // A null unit ID coming back from the carrier pop-up is ignored and leaves the
                // pop-up open.
                if (unitId == null)
                    return;

                PopUpHelper.ClosePopUp();
                SearchUnit(unitId);
            };

            PopUpHelper.ShowPopUp(new InternalPopUpArgs
            {
                Content = new CarrierPopUp { DataContext = cVm },
                VerticalContentAlignment = VerticalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                MinWidth = 1000,
                MinHeight = 500,
                ExternalWindowHeight = 700,
                ExternalWindowWidth = 1100,
                Title = Loc.Tr("Pages.UnitSearch.PopUps.CarrierPopUp.Title", "Hordozó infók") + " [ " + unit + " ]"
            });

            cVm.InitContent(unit);
        }, p => !IsBusy && !string.IsNullOrWhiteSpace(Model?.UnitInfo?.UnitId));

        BuildInRowDoubleClickCommand = new RelayCommand(action: parm =>
        {
            if (parm is not BuildInfoViewModel biModel) return;
            // The clicked row can be the current unit itself (a self build-in row), which just
            // searches it again.
            SearchUnit(biModel.UnitId);
        });

        SelectedEvaRunChangedCommand = new RelayCommand(action: sel =>
        {
            // An empty or non-list selection does nothing. Only the first selected item is used,
            // and it is cast directly to EvaInfoViewModel.
            if (sel is not System.Collections.IList  {Count: > 0} list) return;

            // Mode 2 (all fails) is kept. Any other mode becomes 1 so the selected run's failures
            // are shown.
            SelectedEvaRunMode = SelectedEvaRunMode != 2 ? 1 : 2;
            SelectedFailRun = null;
            SelectedFailRun = ((EvaInfoViewModel)list[0]).FailRuns;
        });

        PaDoubleClickedCommand = new RelayCommand(action: sel =>
        {
            if (sel is not ProdAnaInfoViewModel selModel) return;

            // IndexOf gives -1 when the row is not in the current PaInfos. Otherwise the index
            // matches the row's place in ProductAnalyzeInfo.
            var idx = PaInfos.IndexOf(selModel);
            var unit = Model?.UnitInfo?.UnitId;
            // ProdAnaPopUp needs the unit ID, so nothing opens when no unit is loaded.
            if (unit == null) return;
            PopUpHelper.ShowPopUp(new InternalPopUpArgs
            {
                Content = new ProdAnaPopUp(unit, idx),
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                MinWidth = 810,
                MinHeight = 370,
                ExternalWindowHeight = 380,
                ExternalWindowWidth = 820,
                Title = "ProductionAnalyze adatok"
            });
        });

        // Only IsBusy is handled here. The five commands refreshed are exactly the ones whose
        // CanExecute reads IsBusy. Their CanExecute also reads Model, which is not watched. The
        // refresh still sees the new Model because SearchUnit clears IsBusy only after InitModel
        // has run.
        PropertyChanged += (o, e) =>
        {
            switch (e.PropertyName)
            {
                case nameof(IsBusy):
                    // Causes every command RelayAction to evaluate it's executable flag
                    ((RelayCommand)SearchCommand).RaiseCanExecuteChanged();
                    ((RelayCommand)SearchAfterCommand).RaiseCanExecuteChanged();
                    ((RelayCommand)SearchBeforeCommand).RaiseCanExecuteChanged();
                    ((RelayCommand)SearchOrderCommand).RaiseCanExecuteChanged();
                    ((RelayCommand)CarrierInfoCommand).RaiseCanExecuteChanged();

                    // Updates ActionBar Operation bar when IsWorkingOn true
                    PagesHost.InternalPages[0].IsWorkingOn = IsBusy;

                    break;
            }
        };
    }
        
    /// <summary>
    /// Initialize the View-Model with a possibly complex and bloated UnitInfo object from a query result
    /// </summary>
    /// <param name="unitInfo">UnitInfo result from query</param>
    /// <param name="extCarrierInfo"></param>
    private void InitModel(UnitInfo unitInfo, CarrierSubUnitInfo extCarrierInfo = null)
    {
        // Put unit info part into the model that we need to display scalar values on the UI
        Model = new UnitSearchModel
        {
            UnitInfo = unitInfo,
            MrgCarrier =
                extCarrierInfo != null &&
                !extCarrierInfo.IsDeleted &&
                !string.IsNullOrWhiteSpace(extCarrierInfo.CarrierId) &&
                unitInfo.CarrierUnitInfo.CarrierId != extCarrierInfo.CarrierId
                    ? $"{unitInfo.CarrierUnitInfo.CarrierId} ({extCarrierInfo.CarrierId})"
                    : unitInfo.CarrierUnitInfo?.CarrierId
        };
            
        // If this ID is existing in history -> Remove it before adding and put onto top of history
        var last = _srcHistory.FirstOrDefault(x => x.UnitId == unitInfo.UnitId);
        // Removing an existing entry first keeps each unit ID once in the history. The comparison
        // is an exact, case-sensitive string match.
        if (last != null)
        {
            _srcHistory.Remove(last);
        }

        // The newest search goes to index 0, stamped with the local time of this call.
        _srcHistory.Insert(0, new UnitSearchHistoryItem
        {
            SrcDate = DateTime.Now,
            UnitId = unitInfo.UnitId,
            UnitIdType = unitInfo.UnitIdType
        });

        // At most one entry was added, so dropping one oldest entry is enough. Example: 10 entries
        // plus a new ID gives 11, and index 10 is removed. A repeated ID keeps the count
        // unchanged.
        if (_srcHistory.Count > 10)
        {
            _srcHistory.RemoveAt(_srcHistory.Count - 1);
        }

        //
        //  EvaInfo models
        //
        EvaInfos = unitInfo.EvaInfo.Select(eva => new EvaInfoViewModel
        {
            Date = eva.RunDate?.ToString("yyyy-MM-dd HH:mm:ss"),
            Type = eva.UnitIdType,
            Material = eva.Material,
            Result = eva.Result.ToString("G").ToUpper(),
            TestPlan = eva.TestPlan,
            TestPlanVersion = eva.TestPlanVersion,
            Station = eva.Station,
            Key = eva.RunKey,
            Seq = eva.RunSeq,
            EvaInfo = eva,
            FailRuns = eva.FailRuns?.Select(r => new EvaTestInfoViewModel(r)).ToList()
        }).ToList();

        // Initial open with last failed EVA run
        LastFailRun = EvaInfos
            ?.Where(e => e.FailRuns != null)
            .Select(e => e.FailRuns)
            .FirstOrDefault()
            ?.ToList();

        //
        // EVA statistics by last fails (like group by)
        //

        var evaWithFails = EvaInfos?.Where(e => e.FailRuns is { Count: > 0 }).ToList();
        // Example: run A fails T1 and T2, and run B fails T1, all under the same plan and
        // descriptions. This gives rows T1 with count "2" and T2 with count "1", in that order.
        // CountRate is a string, so the sort parses it back to int.
        if (evaWithFails is { Count: > 0 })
        {
            AllFailRuns = evaWithFails
                .SelectMany(fr => fr.FailRuns.Select(f => new
                {
                    fr.TestPlan,
                    f.TestId,
                    f.Description,
                }))
                .Select(x => new
                {
                    x.TestPlan,
                    x.TestId,
                    x.Description
                })
                .GroupBy(x => new
                {
                    x.TestPlan, 
                    x.TestId,
                    x.Description,
                })
                .Select(g => new EvaInfoStatViewModel
                {
                    CountRate = g.Count().ToString(),
                    TestId = g.Key.TestId,
                    Testplan = g.Key.TestPlan,
                    TestDescription = g.Key.Description,
                })
                .OrderByDescending(x => int.Parse(x.CountRate))
                .ToList();
        }

        //
        // Build models
        //

        if (unitInfo.BuildInfos != null && unitInfo.BuildInfos.Count > 0)
        {
            // Rows follow query order. Repeated foreign unit IDs merge into the first row built
            // for that ID.
            var buildInfos = new List<BuildInfoViewModel>();
            foreach (var buildInfo in unitInfo.BuildInfos)
            {
                // A blank Removed date means the item is still built in. Icons: Part in gives
                // Circle, other in gives ArrowRightCircle, Part removed gives CircleOutline, and
                // other removed gives ArrowLeftCircle.
                var biVm = new BuildInfoViewModel
                {
                    UnitId = buildInfo.UnitId,
                    UnitIdType = buildInfo.UnitIdType,
                    PartName = buildInfo.Description,
                    Created = buildInfo.Created?.ToString("yyyy-MM-dd HH:mm:ss"),
                    Removed = buildInfo.Removed?.ToString("yyyy-MM-dd HH:mm:ss"),
                };

                // Set part icon
                biVm.PartIcon = string.IsNullOrWhiteSpace(biVm.Removed)
                    ? buildInfo.Type == BuildType.Part ? PackIconKind.Circle : PackIconKind.ArrowRightCircle
                    : buildInfo.Type == BuildType.Part
                        ? PackIconKind.CircleOutline
                        : PackIconKind.ArrowLeftCircle;

                // Skip same build-in after build-out at any reason (already added this row)
                if (buildInfo.UnitId != unitInfo.UnitId &&
                    buildInfos.Find(bi => bi.UnitId == buildInfo.UnitId) is { } itm)
                {
                    // Example: a part built in, removed and built in again yields one row with its
                    // count raised by one. The later record's dates and icon are discarded.
                    itm.BuildCountInt++;
                    continue;
                }

                // The four status texts follow the same two checks as the icon. The second
                // argument of Loc.Tr is the default text used when no translation is found.
                var statusText = string.IsNullOrWhiteSpace(biVm.Removed)
                    ? buildInfo.Type == BuildType.Part
                        ? Loc.Tr("Pages.UnitSearch.MaterialIntegrationGrid.NotRemovedPart", "Beépülő")
                        : Loc.Tr("Pages.UnitSearch.MaterialIntegrationGrid.NotRemovedSemi", "Beépült")
                    : buildInfo.Type == BuildType.Part
                        ? Loc.Tr("Pages.UnitSearch.MaterialIntegrationGrid.RemovedPart", "Kiépülő")
                        : Loc.Tr("Pages.UnitSearch.MaterialIntegrationGrid.RemovedSemi", "Kiépült");

                // Rows naming the unit itself get the self build-in text and the Reload icon. Only
                // the first such row is kept, and unlike foreign duplicates it never raises a
                // build count.
                if (biVm.UnitId == unitInfo.UnitId)
                {
                    statusText = Loc.Tr("Pages.UnitSearch.MaterialIntegrationGrid.SelfBuildIn", "Saját magába épült");
                    biVm.PartIcon = PackIconKind.Reload;

                    // Skip if self already added
                    if (buildInfos.Find(bis => bis.UnitId == biVm.UnitId) != null)
                    {
                        continue;
                    }
                }

                biVm.LongStatusText = statusText;
                // Add to collection
                buildInfos.Add(biVm);
            }

            // Assigned only inside this branch; with no build rows the property keeps the null
            // from ClearModel.
            BuildInfos = buildInfos;
        }

        //
        // ProductionAnalyze models
        //
        PaInfos = unitInfo?.ProductAnalyzeInfo?.Select(x =>
        {
            // Determine the background color based on the Status value
            var rowColor = (x.RecordStatus) switch
            {
                "Analízis" => Color.FromArgb(255, 255, 165, 0),
                _ => Colors.Transparent,
            };

            // AnalyzeStatus overrides the color chosen from RecordStatus. Example: RecordStatus
            // "Analízis" with AnalyzeStatus "Vissza a gyártásba" ends transparent. Any unlisted
            // AnalyzeStatus keeps the record-based color.
            rowColor = x.AnalyzeStatus switch
            {
                "Analízis" => Color.FromArgb(255, 255, 165, 0),
                "Selejt" => Colors.Red,
                "Vissza a gyártásba" => Colors.Transparent,
                _ => rowColor
            };
                
            // Detection carries the record side and Causer the analyze side of the same query row,
            // with dates in the same format as the EVA and build rows.
            return new ProdAnaInfoViewModel
            {
                Detection = new ProdAnaRecordViewModel
                {
                    UserFullName = x.RecordUser,
                    Date = x.RecordDate?.ToString("yyyy-MM-dd HH:mm:ss"),
                    Station = x.RecordStation,
                    Fault = x.RecordFault,
                    Status = x.RecordStatus,
                },
                Causer = new ProdAnaRecordViewModel
                {
                    UserFullName = x.AnalyzeUser,
                    Date = x.AnalyzeDate?.ToString("yyyy-MM-dd HH:mm:ss"),
                    Station = x.AnalyzeStation,
                    Status = x.AnalyzeStatus,
                    AnalyzeState = x.AnalyzeState
                }, 
                Message = CleanText.Clean(x.AnalyzeDescription), 
                RowColor = rowColor,
            };
        }).ToList();
            
        // Update selected EVA run (but skip if back to normal mode to reset it to last EVA run)
        SelectedEvaRunMode = SelectedEvaRunMode == 2 ? 2 : 0;
    }

    /// <summary>
    /// Clear the ViewModel for initial state and task entering by setting view singletons to null
    /// </summary>
    private void ClearModel()
    {
        // SelectedFailRun and SelectedEvaRunMode are not reset here, so a mode of 2 survives into
        // the next search.
        Model = null;
        EvaInfos = null;
        AllFailRuns = null;
        LastFailRun = null;
        PaInfos = null;
        BuildInfos = null;
    }

    #region SearchQuery
    /// <summary>
    /// Search task
    /// </summary>
    /// <param name="unitId"></param>
    private async void SearchUnit(string unitId)
    {
        // Cancel last search if busy
        _cts?.Cancel();

        // Create a new cancel object
        _cts = new CancellationTokenSource();
        // This search keeps its own source and query; a later search replaces the fields.
        var cts = _cts;

        // Flush model singletons
        ClearModel();

        // Block element during query and keep a second task from running
        IsBusy = true;

        // The query gets the new search's token, the same one checked later through the local cts.
        var query = new Query(_cts.Token);

        // Resets the AI field state for each new search. The AI source icon and text keep their
        // previous values.
        AiSearchIsBusy = false;
        AiFieldEnabled = false;
        AiFieldText = "";
        AiHasSource = false;

        // Awaiting Task.Run keeps the UI thread free while the query runs. Because SearchUnit is
        // async void, the catch blocks inside are what keep query errors from escaping this task.
        await Task.Run(async () =>
        {
            try
            {
                // Get unit info from backend
                LogManager.For("App").Info("SearchUnit", $"> ID : {unitId}");
                var unitInfo = await query.GetUnitInfo(unitId);

                // Throws if CancelSearch or a newer search cancelled this one while GetUnitInfo
                // ran. The carrier query below has no check of its own, but the dispatcher check
                // before InitModel covers it.
                cts.Token.ThrowIfCancellationRequested();

                // Get extra information about the carrier info
                CarrierSubUnitInfo extCar = null;
                // The carrier lookup runs only for a non-blank carrier ID. Otherwise extCar stays
                // null and MrgCarrier becomes the unit's plain carrier ID.
                if (unitInfo is { CarrierUnitInfo: not null } &&
                    !string.IsNullOrWhiteSpace(unitInfo.CarrierUnitInfo.CarrierId))
                {
                    extCar = await query.GetCarrierSubUnitInfo(unitInfo.CarrierUnitInfo.CarrierId);
                }

                // A null result, or one without UnitId, leaves the page in its cleared state.
                // InitModel sets bound properties, so it runs on the UI thread, and only while
                // this search is not cancelled.
                if (unitInfo?.UnitId != null)
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (!cts.IsCancellationRequested) InitModel(unitInfo, extCar);
                    });
            }
            catch (OperationCanceledException)
            {
                // Cancellation is logged at error level and leaves the page in the cleared state
                // set at the start.
                LogManager.For("App").Error("SearchUnit", "Search operation cancelled");
            }
            catch (Exception ex)
            {
                // Any other failure is logged with its exception, and the lists stay cleared.
                LogManager.For("App").Error("SearchUnit", ex.Message, ex);
            }   
            finally
            {
                // Runs on cancel and error too, so the busy state and command availability are
                // released on every path, unless a newer search has taken over the busy state.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Example: search A starts, then search B starts before A ends. When A's
                    // finally runs, _cts already holds B's source, so IsBusy stays true until B
                    // finishes.
                    if (_cts == cts) IsBusy = false;
                });
            }
        });

        // Runs after the awaited task, whether the search completed, was cancelled or failed, and
        // pulses focus back to the search box.
        RequestSearchBoxFocus = true;
    }

    /// <summary>
    /// Cancel action
    /// </summary>
    public void CancelSearch() => _cts?.Cancel();

    /// <summary>
    /// Cancellation token
    /// </summary>
    private CancellationTokenSource _cts;

    #endregion
}
