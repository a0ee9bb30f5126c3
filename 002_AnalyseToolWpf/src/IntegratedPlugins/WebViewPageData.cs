/*
 * Describes the web view page as an extended navigation entry with its name, displayed title and
 * icon. Selecting the entry hides its chip.
 */
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Pages;
using System.Windows;

namespace AnalyseToolWpf.IntegratedPlugins
{
    public class WebViewPageData : PageData
    {
        public int LastPage { get; set; } = 0;
        public bool LastPageIsDefault { get; set; } = false;

        public WebViewPageData()
        {
            Name = "WebView";
            DisplayName = "WebView";
            MenuItemIcon = MaterialDesignThemes.Wpf.PackIconKind.WebBox;
            PageContent = new WebViewTestPage();

            this.IsExtendedPage = true;

            // The chip is collapsed only while it is visible, so later selections leave it as it
            // is.
            this.SelectedEvent += (sender, args) =>
            {
                if (ChipVisibility == Visibility.Visible)
                    ChipVisibility = Visibility.Collapsed;
            };

        }
    }
}
