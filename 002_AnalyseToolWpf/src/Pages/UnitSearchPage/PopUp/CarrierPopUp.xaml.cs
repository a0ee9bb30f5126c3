/*
 * Shows the carriers recorded for a unit and the sub-units of the selected carrier, and copies a
 * cell's text on right-click. InitContent fills Carriers and selects the first one. The view
 * model's own PropertyChanged handler reacts to that selection by clearing SubUnits and, for a
 * non-temporary carrier, starting SearchSubUnits. A temporary carrier only sets TemporaryView
 * until the load button is used. Both loads share one cancellation source: each new load requests
 * cancellation of the previous one, and only the load that still owns _cts clears IsBusy.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AnalyseToolQueryExtension;
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.ViewModels;
using System.Windows.Controls.Primitives;
using CodingSeb.Localization;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering;
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Logging;
using AnalyseToolWpf.PopUps;
using AnalyseToolWpf.Services;

namespace AnalyseToolWpf.Pages.UnitSearchPage.PopUp;

/// <summary>
/// Interaction logic for CarrierPopUp.xaml
/// </summary>
public partial class CarrierPopUp
{
    public CarrierPopUp()
    {
        InitializeComponent();
    }

    private void CarrierSubUnitsGrid_OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
        // Walks up from the clicked element until it finds a DataGridCell. Non-Visual elements
        // such as text runs have no visual parent, so the logical tree is used for them.
        DependencyObject? current = (DependencyObject)e.OriginalSource;

        while (current != null && current is not DataGridCell)
            current = current is Visual ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current);

        if (current is not DataGridCell cell) return;

        // Only cells whose content is a plain TextBlock are copied; templated cells are ignored.
        if (cell.Content is not TextBlock tb) return;

        string valueOfCell = tb.Text;

        Clipboard.SetText(valueOfCell);

        Console.WriteLine($"Copied: {valueOfCell}");
    }
}

public class CarrierPopUpViewModel : ViewModelBase
{
    private CarrierInfoViewModel _selectedCarrier;

    /// <summary>
    /// The setter raises PropertyChanged even when the same carrier is assigned again, so
    /// reassigning a carrier reloads its sub-units through the constructor's handler.
    /// </summary>
    public CarrierInfoViewModel? SelectedCarrier
    {
        get => _selectedCarrier;
        set
        {
            _selectedCarrier = value;
            OnPropertyChanged(nameof(SelectedCarrier));
        }
    }

    public DataGridFilterSet<CarrierSubUnitViewModel> CarrierSubUnitsFilterSet { get; } = new();

    public ObservableCollection<CarrierSubUnitViewModel?> SubUnits { get; } = new();
    public ObservableCollection<CarrierInfoViewModel?> Carriers { get; } = new();

    private bool _temporaryView = false;

    /// <summary>
    /// True while the selected carrier is temporary and its sub-units have not been loaded.
    /// </summary>
    public bool TemporaryView
    {
        get => _temporaryView;
        set
        {
            _temporaryView = value;
            OnPropertyChanged(nameof(TemporaryView));
        }
    }

    private Query? _query;
    private bool _isBusy = false;

    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            _isBusy = value;
            OnPropertyChanged(nameof(IsBusy));
        }
    }


    public ICommand TemporaryLoadButtonCommand { get; }
    public ICommand StopSearchButtonCommand { get; }
    public ICommand SubUnitDoubleClickCommand { get; }

    public Action<string>? SelectedUnitAction { get; set; }

    public ICommand ExportToExcelCommand { get; }

    /// <summary>
    /// Shared by InitContent and SearchSubUnits. The newest load owns it, and their finally blocks
    /// compare against it to decide whether to clear IsBusy.
    /// </summary>
    private CancellationTokenSource _cts;

    public CarrierPopUpViewModel()
    {
        // Each key links a column to the value it filters on. CREATED and DELETED use the nullable
        // dates, so they filter as dates rather than as the formatted strings.
        CarrierSubUnitsFilterSet.RegisterText("POSITION", x => x.Position);
        CarrierSubUnitsFilterSet.EnableNaturalSort("POSITION");
        CarrierSubUnitsFilterSet.RegisterText("ID", x => x.UnitId);
        CarrierSubUnitsFilterSet.RegisterText("TYPE", x => x.UnitIdType);
        CarrierSubUnitsFilterSet.RegisterDateTime("CREATED", x => x.CreatedDate);
        CarrierSubUnitsFilterSet.RegisterDateTime("DELETED", x => x.DeletedOnDate);

        // Loads a temporary carrier's sub-units on demand, which selecting the carrier alone does
        // not do.
        TemporaryLoadButtonCommand = new RelayCommand(_ =>
        {
            if (SelectedCarrier != null)
            {
                SubUnits.Clear();
                TemporaryView = false;
                SearchSubUnits(SelectedCarrier.CarrierId, SelectedCarrier.CarrierIdType);
            }
        });

        // Requests cancellation and hides the overlay at once. If no carriers were loaded, the
        // popup has nothing to show, so it is closed.
        StopSearchButtonCommand = new RelayCommand(_ =>
        {
            _cts?.Cancel();
            _query = null;
            IsBusy = false;

            if (Carriers is { Count: <= 0 })
                PopUpHelper.ClosePopUp();
        });
        SubUnitDoubleClickCommand = new RelayCommand(arg =>
        {
            if (arg is CarrierSubUnitViewModel subUnit)
            {
                SelectedUnitAction?.Invoke(subUnit.UnitId);
            }
        });


        // Subscribing to its own PropertyChanged ties selection to loading: SubUnits is cleared on
        // every change, including a change to null, before any new load starts.
        PropertyChanged += (sender, e) =>
        {
            switch (e.PropertyName)
            {
                case nameof(SelectedCarrier):
                    SubUnits.Clear();

                    if (SelectedCarrier is { } carrier)
                    {
                        if (SelectedCarrier.IsTemporary)
                        {
                            TemporaryView = true;
                        }
                        else
                        {
                            TemporaryView = false;
                            SearchSubUnits(carrier.CarrierId, carrier.CarrierIdType);
                        }
                    }

                    break;
            }
        };

        // The command parameter must be the DataGrid to export. ShowDialog blocks until the 900 by
        // 600 export window is closed.
        ExportToExcelCommand = new RelayCommand(dg =>
        {
            if (dg is not DataGrid dataGrid) return;

            var popUp = new DataGridExportPopUp("EVA_TEST_STEPS", dataGrid);
            var args = new InternalPopUpArgs
            {
                VerticalContentAlignment = VerticalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                ExternalModeEnabled = true,
                IsExternal = true,
                ExternalWindowButtons = PopUpExternalWindowButtons.All,
                ExternalWindowHeight = 600,
                ExternalWindowWidth = 900,
                MinHeight = 600,
                MinWidth = 600,
                Content = popUp
            };

            // Create the window
            var popupWindow = new ExternalWindow(args);
            popupWindow.ShowDialog();
        });
    }

    /// <summary>
    /// async void: exceptions are logged here, since none can reach the caller. IsBusy is cleared
    /// in finally even on failure, unless a sub-unit load started meanwhile and clears it itself.
    /// </summary>
    public async void InitContent(string unitId)
    {
        IsBusy = true;
        CancellationTokenSource? cts = null;
        try
        {
            _cts?.Cancel();
            _cts = cts = new CancellationTokenSource();
            _query = new Query(_cts.Token);

            var carriers = await _query.GetCarriersInfo(unitId);


            if (carriers?.Values is { Count: > 0 })
                foreach (var info in carriers.Values)
                    Carriers.Add(new CarrierInfoViewModel(info));
            // Selects the first carrier, or null when none came back. The setter synchronously
            // starts SearchSubUnits, which replaces _cts, so this method's finally leaves IsBusy
            // for that load to clear.
            SelectedCarrier = Carriers?.FirstOrDefault();
        }
        catch (Exception e)
        {
            LogManager.For("App")
                .Error("CarrierInfo", e.Message, e);
        }
        finally
        {
            // Example: InitContent creates source A, and the selection starts SearchSubUnits with
            // source B. Here _cts is B, so IsBusy stays true until B's load finishes.
            if (_cts == cts)
                IsBusy = false;
        }
    }

    /// <summary>
    /// Requests cancellation of any earlier load before starting this one. Errors are logged and
    /// the overlay is hidden unless a newer load has started meanwhile.
    /// </summary>
    private async void SearchSubUnits(string carrierId, string carrierIdType)
    {
        IsBusy = true;
        CancellationTokenSource? cts = null;
        try
        {
            SubUnits.Clear();

            _cts?.Cancel();
            _cts = cts = new CancellationTokenSource();
            _query = new Query(_cts.Token);
            // Each load builds its own Query over the new token. The stop command and any later
            // load request cancellation through _cts.
            var subInfo = await _query.GetCarrierSubUnitsInfo(carrierId, carrierIdType);
            if (subInfo?.Values != null)
                foreach (var info in subInfo.Values)
                {
                    SubUnits.Add(new CarrierSubUnitViewModel(info));
                }
        }
        catch (Exception e)
        {
            LogManager.For("App")
                .Error("CarrierInfo", e.Message, e);
        }
        finally
        {
            if (_cts == cts)
                IsBusy = false;
        }
    }
}
