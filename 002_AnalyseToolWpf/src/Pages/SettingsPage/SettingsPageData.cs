/*
 * Registers the settings page with the page host: its name, fallback title, localization key, cog
 * icon, a new SettingsPage as content and full-window layout.
 */
using AnalyseToolWpf.PopUps;
using AnalyseToolWpf.Services;
using AnalyseToolWpf.DataObjects;
using System.Windows;
using CodingSeb.Localization;
using MaterialDesignThemes.Wpf;

namespace AnalyseToolWpf.Pages.SettingsPage
{
    public class SettingsPageData : PageData
    {
        public SettingsPageData()
        {
            Name = "Settings";
            DisplayName = "Beállítások";
            DisplayNameLocalizedPath = "Pages.Settings.PageTitle";
            MenuItemIcon = PackIconKind.Cog;
            PageContent = new SettingsPage();
            PageView = PageViewType.FullWindow;
            SelectedEvent += (sender,args) =>
            {
                // Collapses the chip when the page is selected, but only if the chip is visible.
                if(ChipVisibility == Visibility.Visible) ChipVisibility = Visibility.Collapsed;
            };
        }

        public int LastPage { get; set; } = 0;
        public bool LastPageIsDefault { get; set; } = false;
    }
}
