/*
 * Registers the plugins page with the page host's data model: its name, fallback title,
 * localization key, menu icon, content and full-window layout. The content control is created
 * here, once for each PluginsPageData instance.
 */
using AnalyseToolWpf.Services;
using AnalyseToolWpf.DataObjects;
using System.Windows;
using CodingSeb.Localization;
using MaterialDesignThemes.Wpf;

namespace AnalyseToolWpf.Pages.PluginsPage
{
    public class PluginsPageData : PageData
    {
        public PluginsPageData()
        {
            Name = "Plugins";
            DisplayName = "Kiegészítők";
            DisplayNameLocalizedPath = "Pages.Plugins.PageTitle";
            MenuItemIcon = PackIconKind.ToyBrick;
            PageContent = new PluginsPage();
            PageView = PageViewType.FullWindow;
            SelectedEvent += (sender,args) =>
            {
                // Selecting the page hides its chip. The check leaves a chip that is already
                // Hidden or Collapsed unchanged.
                if(ChipVisibility == Visibility.Visible) ChipVisibility = Visibility.Collapsed;
            };
        }

        public int LastPage { get; set; } = 0;
        public bool LastPageIsDefault { get; set; } = false;
    }
}
