/*
 * Loads one product-analysis record for a unit and exposes it to a pop-up, turning the record's
 * two status strings into UnitResult values for display. Init starts the asynchronous load, which
 * creates a cancellation source that LoadCancelCommand shares so the user can abort the query.
 * IsBusy is raised for the length of the load. Any failure shows an error dialog and closes the
 * pop-up.
 */
using AnalyseToolQueryExtension;
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Controls;
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace AnalyseToolWpf.Pages.UnitSearchPage.PopUp
{
    public class ProdAnaPopUpViewModel : ViewModelBase
    {
        /// <summary>
        /// Created by each load in InitAsync and cleared by LoadCancelCommand. Cancelling a second
        /// time, or before any load, does nothing because of the null-conditional call.
        /// </summary>
        private CancellationTokenSource _cts;
        private Query _query;

        bool _isBusy = false;
        public bool IsBusy
        {
            get => _isBusy;
            set { _isBusy = value; OnPropertyChanged("IsBusy"); }
        }

        public ObservableCollection<ProductAnalyzeAllInfo> PaInfos { get; }

        ProductAnalyzeAllInfo _selectedPaInfo;
        public ProductAnalyzeAllInfo SelectedPaInfo
        {
            get => _selectedPaInfo;
            set { _selectedPaInfo = value; OnPropertyChanged("SelectedPaInfo"); }
        }

        bool _extendList = false;
        public bool ExtendList
        {
            get => _extendList;
            set { _extendList = value; OnPropertyChanged("ExtendList"); }
        }

        UnitResult _detectionResult;
        public UnitResult DetectionResult
        {
            get => _detectionResult;
            set { _detectionResult = value; OnPropertyChanged("DetectionResult"); }
        }

        UnitResult _CauserResult;
        public UnitResult CauserResult
        {
            get => _CauserResult;
            set { _CauserResult = value; OnPropertyChanged("CauserResult"); }
        }

        public ICommand LoadCancelCommand { get; }

        public ProdAnaPopUpViewModel() 
        {
            LoadCancelCommand = new RelayCommand((_) =>
            {
                _cts?.Cancel();
                _cts = null;
            });
        }

        /// <summary>
        /// Fire-and-forget entry point for the view. Exceptions escaping InitAsync are caught here
        /// so they do not surface from the async void method.
        /// </summary>
        public async void Init(string unitId, int index)
        {
            try
            {
                await InitAsync(unitId, index);
            }
            catch (Exception ex)
            { }
        }

        private async Task InitAsync(string unitId, int index) 
        {
            try
            {
                IsBusy = true;
                // Each call replaces the source, so the cancel command only affects the most
                // recent load.
                _cts = new CancellationTokenSource();
                _query = new Query(_cts.Token);
                ArrayResult<ProductAnalyzeAllInfo> paData =
                    await _query.GetProductAnalyseAllInfo(unitId);

                var paList = paData.Values;
                // index picks one record from the returned list. An index outside the list throws,
                // which leads to the catch below: the message is shown and the pop-up is closed.
                SelectedPaInfo = paList[index];

                // Status maps to DetectionResult. Any text other than the three literals,
                // including null, gives None.
                switch (paList[index].Status)
                {
                    case "Analízis":
                        DetectionResult = UnitResult.Fail;
                        break;
                    case "Selejt":
                        DetectionResult = UnitResult.Scrap;
                        break;
                    case "Vissza a gyártásba":
                        DetectionResult = UnitResult.Pass;
                        break;
                    default:
                        DetectionResult = UnitResult.None;
                        break;
                }

                // Status2 goes through the same mapping into CauserResult.
                switch (paList[index].Status2)
                {
                    case "Analízis":
                        CauserResult = UnitResult.Fail;
                        break;
                    case "Selejt":
                        CauserResult = UnitResult.Scrap;
                        break;
                    case "Vissza a gyártásba":
                        CauserResult = UnitResult.Pass;
                        break;
                    default:
                        CauserResult = UnitResult.None;
                        break;
                }

            }
            catch (Exception ex)
            {
                new MsgBox(new MsgBoxArgs
                {
                    Buttons = MsgBoxButtons.Ok,
                    Type = MsgBoxType.Error,
                    Message = ex.Message,
                    Caption = "Hiba"
                }, null).ShowDialog();
                PopUpHelper.ClosePopUp();
            }
            finally
            {
                // Runs however the load ends, so the busy indicator is always cleared.
                IsBusy = false;
            }
        }
    }
}
