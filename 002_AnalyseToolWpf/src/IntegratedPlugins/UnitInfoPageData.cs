/*
 * Runs a unit lookup each time the shared search bar raises a term, showing the result on the
 * default page. Each new search cancels the previous one through a fresh token source. The work
 * runs on the thread pool, with every page update marshalled to the page's dispatcher. Only the
 * search whose token is still current may clear the busy and loading state, so a superseded run
 * cannot end the spinner of its successor. The page's cancel request and CancelSearch end the
 * current run through the same path.
 */
using AnalyseToolQueryExtension;
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.StaticSettings;
using AnalyseToolWpf.Pages;
using AnalyseToolWpf.ViewModels;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace AnalyseToolWpf.IntegratedPlugins
{
    public class UnitInfoPageData : PageData
    {
        /// <summary>
        /// Holds the source of the latest search only; each call replaces it, and the catch and
        /// finally blocks compare against it.
        /// </summary>
        private CancellationTokenSource? _searchCancellationTokenSource;

        public UnitInfoPageData()
        {
            Name = "Unit Info";
            DisplayName = "Egység keresés";
            MenuItemIcon = MaterialDesignThemes.Wpf.PackIconKind.DataMatrix;
            PageContent = new DefaultPage();

            ((DefaultPage)PageContent).CancelSearchBarInvoke += (sender, args) =>
            {
                this.CancelSearch();
            };

            SettingsManager.SearchBarInvoke += SearchFieldChanged;

            this.SelectedEvent += (sender, args) =>
            {
                if (ChipVisibility == Visibility.Visible)
                    ChipVisibility = Visibility.Collapsed;
            };
        }

        /// <summary>
        /// As an async void event handler, it must not let exceptions escape, so the body catches
        /// everything inside the task.
        /// </summary>
        public async void SearchFieldChanged(object sender, string e)
        {
            if (this.PageContent is not Pages.DefaultPage dp) return;

            // Cancelling first makes an older run fail its next token check and land in the
            // cancellation catch, where the token comparison keeps it from touching the state.
            _searchCancellationTokenSource?.Cancel();
            _searchCancellationTokenSource = new CancellationTokenSource();
            var token = _searchCancellationTokenSource.Token;

            // The token is not handed to Task.Run: a run cancelled before it starts still ends
            // in the catch below instead of throwing out of this async void method.
            await Task.Run(async () =>
                {
                    try
                    {
                        dp.Dispatcher.Invoke(() => dp.SetLoading(true));
                        UnitInfo? unitInfo = null;
                        token.ThrowIfCancellationRequested();

                        this.IsWorkingOn = true;
                        // The old result is cleared before querying, so stale unit data is not
                        // shown while the new lookup runs.
                        dp.Dispatcher.Invoke(() => dp.DataContext = null);
                        token.ThrowIfCancellationRequested();

                        DebugTerminal.Send($"========== [{DateTime.Now:HH:mm:ss.fff}] NEW UNITINFO | ID : {e} ==========");
                        // The query receives the token, so a cancel can also stop the lookup while
                        // it is in progress.
                        unitInfo = await new Query(token).GetUnitInfo(e);

                        // A search superseded while the query ran stops here, before its result
                        // can overwrite the newer search's page.
                        token.ThrowIfCancellationRequested();
                        dp.Dispatcher.Invoke(() => dp.DataContext = new UnitInfoViewModel(unitInfo));
                        this.IsWorkingOn = false;

                        // BeginInvoke at Input priority queues the focus change behind the binding
                        // work and does not wait for it.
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
                            this.IsWorkingOn = false;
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
                            this.IsWorkingOn = false;
                            dp.Dispatcher.Invoke(() => dp.SetLoading(false));
                        }
                    }
                    finally { if (token == _searchCancellationTokenSource.Token) dp.Dispatcher.Invoke(() => dp.SetLoading(false)); }
                });
        }

        /// <summary>
        /// The current run then throws at its next token check, and since its token is still
        /// current, its catch resets the busy and loading state.
        /// </summary>
        public void CancelSearch()
        {
            _searchCancellationTokenSource?.Cancel();
        }
    }
}
