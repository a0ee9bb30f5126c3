/*
 * Registers the settings page as a full-window menu entry, hides its chip when selected, and
 * subscribes to the settings manager's loaded event.
 */
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Pages;
using MaterialDesignThemes.Wpf;
using System;
using System.Windows;

namespace AnalyseToolWpf.PagesData
{
    public class SettingsPageData : PageData
    {
        /// <summary>
        /// Both start at 0 and false, and nothing in this class changes them.
        /// </summary>
        public int LastPage { set; get; } = 0;
        public bool LastPageIsDefault { set; get; } = false;

        public SettingsPageData()
        {
            Name = "Settings";
            DisplayName = "Beállítások";
            MenuItemIcon = PackIconKind.Cog;
            PageContent = new SettingsPage();
            PageView = PageViewType.FullWindow;

            // Only a Visible chip is collapsed; a Hidden or Collapsed chip stays as it is.
            SelectedEvent += (object sender, EventArgs args) =>
            {
                if (ChipVisibility == Visibility.Visible)
                    ChipVisibility = Visibility.Collapsed;
            };

            StaticSettings.SettingsManager.SettingsLoadedEvent += (object sender, EventArgs e) =>
            {
            };
        }
    }
}
