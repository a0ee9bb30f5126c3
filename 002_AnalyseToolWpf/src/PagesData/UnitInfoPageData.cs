using AnalyseToolWpf.DataObjects;
using MaterialDesignThemes.Wpf;
using System;
using System.Windows;
using System.Windows.Input;
using AnalyseToolWpf.Pages;
using AnalyseToolWpf.ViewModels;
using AnalyseToolQueryExtension;
using AnalyseToolQueryExtension.Objects;
using System.Threading.Tasks;
using System.Threading;

namespace AnalyseToolWpf.PagesData
{
    /// <summary>
    /// Unit lookup page; each new search cancels the previous one so only the latest result is
    /// shown.
    /// </summary>
    public class UnitInfoPageData : PageData
    {
        private CancellationTokenSource? _searchCancellationTokenSource;

        public UnitInfoPageData()
        {
            Name = "UnitInfo";
            DisplayName = "Egység keresés";
            MenuItemIcon = PackIconKind.DataMatrix;
            PageContent = new DefaultPage();
            ((DefaultPage)PageContent).CancelSearchBarInvoke += (object sender, EventArgs args) =>
            {
                CancelSearch();
            };

            StaticSettings.SearchBarInvoke += SearchFieldChanged;

            SelectedEvent += (object sender, EventArgs args) =>
            {
                if (ChipVisibility == Visibility.Visible)
                    ChipVisibility = Visibility.Collapsed;
            };
        }

        /// <summary>
        /// Runs on every search-bar input. The older source is cancelled before being replaced, so
        /// a slower earlier query cannot overwrite the newer result.
        /// </summary>
        public async void SearchFieldChanged(object sender, string e)
        {
            if (PageContent is not DefaultPage dp)
                return;

            _searchCancellationTokenSource?.Cancel();
            _searchCancellationTokenSource = new CancellationTokenSource();
            CancellationToken token = _searchCancellationTokenSource.Token;

            // The token is captured locally; a later search replacing the field does not affect
            // this run's token. It is not handed to Task.Run: a run cancelled before it starts
            // still ends in the catch below instead of throwing out of this async void method.
            await Task.Run(async () =>
            {
                try
                {
                    // Set the loading state
                    dp.Dispatcher.Invoke(() => dp.SetLoading(true));

                    UnitInfo? unitInfo = null;

                    // Check for cancellation
                    token.ThrowIfCancellationRequested();

                    // Clearing DataContext before querying stops the previous unit's data showing
                    // while loading.
                    IsWorkingOn = true;
                    // Clear the previous data context
                    dp.Dispatcher.Invoke(() => dp.DataContext = null);

                    // Check for cancellation
                    token.ThrowIfCancellationRequested();

                    DebugTerminal.Send($"========== [{DateTime.Now:HH:mm:ss.fff}] NEW UNITINFO | ID : {e} ==========");
                    // Perform the long-running operation using the token
                    unitInfo = await new Query(token).GetUnitInfo(e);


                    // Check for cancellation
                    token.ThrowIfCancellationRequested();

                    dp.Dispatcher.Invoke(() => dp.DataContext = new UnitInfoViewModel(unitInfo));
                    IsWorkingOn = false;

                    // Input priority defers focusing until pending layout completes, so the search
                    // box can take keyboard focus.
                    dp.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        dp.SearchTextBox.Focus();
                        Keyboard.Focus(dp.SearchTextBox);
                    }), System.Windows.Threading.DispatcherPriority.Input);
                }
                catch (OperationCanceledException)
                {
                    // A superseded search leaves the working state to the newer one.
                    if (token == _searchCancellationTokenSource.Token)
                    {
                        IsWorkingOn = false;
                        dp.Dispatcher.Invoke(() => dp.SetLoading(false));
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    if (token == _searchCancellationTokenSource.Token)
                    {
                        // The page stays empty, so the failure is told in the snackbar.
                        dp.Dispatcher.Invoke(() => StaticSettings.InvokeSnackBar("Hiba a lekérdezés közben : " + ex.Message));
                        IsWorkingOn = false;
                        dp.Dispatcher.Invoke(() => dp.SetLoading(false));
                    }
                }
                finally
                {
                    // Loading is cleared on every path, including success, unless a newer
                    // search has replaced this one.
                    if (token == _searchCancellationTokenSource.Token)
                        dp.Dispatcher.Invoke(() => dp.SetLoading(false));
                }
            });
        }

        public void CancelSearch()
        {
            _searchCancellationTokenSource?.Cancel();
        }
    }
}
