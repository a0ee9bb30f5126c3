/*
 * Describes the plugins page as an extended navigation entry with its internal name, displayed
 * title and icon. Selecting the entry hides its chip.
 */
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Pages;
using System.Windows;

namespace AnalyseToolWpf.IntegratedPlugins
{
    public class PluginsPageData : PageData
    {
        public int LastPage { get; set; } = 0;
        public bool LastPageIsDefault { get; set; } = false;


        public PluginsPageData()
        {
            Name = "Plugins";
            DisplayName = "Kiegészítők";
            MenuItemIcon = MaterialDesignThemes.Wpf.PackIconKind.ToyBrick;
            PageContent = new PluginsPage();

            this.IsExtendedPage = true;

            // The chip is collapsed only while it is visible, so later selections leave its state
            // untouched.
            this.SelectedEvent += (sender, args) =>
            {
                if (ChipVisibility == Visibility.Visible)
                    ChipVisibility = Visibility.Collapsed;
            };
        }
    }
}
