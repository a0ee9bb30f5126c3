/*
 * Describes the settings page as an extended navigation entry with its name, displayed title and
 * icon. Selecting the entry hides its chip, and the entry also subscribes to the settings-loaded
 * event.
 */
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Pages;
using System.Windows;

namespace AnalyseToolWpf.IntegratedPlugins
{
    public class SettingsPageData : PageData
    {
        public int LastPage { get; set; } = 0;
        public bool LastPageIsDefault { get; set; } = false;

        public SettingsPageData()
        {
            Name = "Settings";
            DisplayName = "Beállítások";
            MenuItemIcon = MaterialDesignThemes.Wpf.PackIconKind.Cog;
            PageContent = new SettingsPage();

            this.IsExtendedPage = true;

            this.SelectedEvent += (sender, args) =>
            {
                if (ChipVisibility == Visibility.Visible)
                    ChipVisibility = Visibility.Collapsed;
            };

            // The handler is empty, so loading settings changes nothing on this entry.
            StaticSettings.SettingsManager.SettingsLoadedEvent += (sender, e) =>
            {
            };
        }
    }
}
