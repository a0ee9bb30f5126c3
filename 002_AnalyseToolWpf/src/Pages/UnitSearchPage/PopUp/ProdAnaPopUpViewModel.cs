/*
 * Loads a single product-analysis entry for the popup. Init requests cancellation of any earlier
 * load, queries all entries of the unit with a fresh token and keeps the one at the given
 * position. The stop command cancels through the same source and clears the shown entry. IsBusy
 * drives the busy overlay, and Init's finally clears it whatever the outcome.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using AnalyseToolWpf.Logging;
using AnalyseToolQueryExtension;
using AnalyseToolQueryExtension.Objects;
using System.Windows.Input;
using AnalyseToolWpf.ViewModels;
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Services;

namespace AnalyseToolWpf.Pages.UnitSearchPage.PopUp;

public class ProdAnaPopUpViewModel : ViewModelBase
{
    private CancellationTokenSource? _cts;
    
    private ProdAnaInfoViewModel _prodAnaInfo;

    public ProdAnaInfoViewModel ProdAnaInfo
    {
        get => _prodAnaInfo;
        set
        {
            _prodAnaInfo = value;
            OnPropertyChanged(nameof(ProdAnaInfo));
        }
    }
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

    private int _selectedIndex;
    public int SelectedIndex
    {
        get => _selectedIndex;
        set
        {
            // Notifies only on a real change, unlike ProdAnaInfo, whose setter always notifies.
            if (_selectedIndex != value)
            {
                _selectedIndex = value;
                OnPropertyChanged(nameof(SelectedIndex));
            }
        }
    }
    
    private string _selectedUnitIdText;
    public string SelectedUnitIdText
    {
        get => _selectedUnitIdText;
        set
        {
            if (_selectedUnitIdText != value)
            {
                _selectedUnitIdText = value;
                OnPropertyChanged(nameof(SelectedUnitIdText));
            }
        }
    }
    public ICommand StopSearchButtonCommand { get; }

    public async Task Init(string unitId, int index)
    {
        IsBusy = true;

        try
        {
            _cts?.Cancel();
            _cts = new CancellationTokenSource();

            var query = new Query(_cts.Token);
            
            // Skip(index).Take(1) picks the zero-based entry. With five entries, index 2 yields
            // the third, index 5 yields an empty list so nothing is shown, and a negative index
            // yields the first.
            var prodAnaInfo = (await query.GetProductAnalyseAllInfo(unitId))?.Values.Skip(index).Take(1).ToList();

            if (prodAnaInfo != null && prodAnaInfo.Count > 0)
            {
                ProdAnaInfo = new ProdAnaInfoViewModel(prodAnaInfo[0]);
                SelectedUnitIdText = ProdAnaInfo.UnitId;
            }
            


        }
        catch (Exception e)
        {
            LogManager.For("App")
                .Error("CarrierInfo", e.Message, e);
        }
        finally
        {
            IsBusy = false;
        }
    }
    
    public ProdAnaPopUpViewModel()
    {
        StopSearchButtonCommand = new RelayCommand(_ =>
        {
            // Stop clears the shown entry, requests cancellation and hides the overlay without
            // waiting for Init to end.
            ProdAnaInfo = null!;
            _cts?.Cancel();
            IsBusy = false;
        });
    }
}
