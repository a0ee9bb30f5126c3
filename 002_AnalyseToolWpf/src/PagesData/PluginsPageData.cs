/*
 * Registers the plugins page as a full-window menu entry whose chip is hidden once the page is
 * selected.
 */
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Pages;
using MaterialDesignThemes.Wpf;
using System;
using System.Windows;

namespace AnalyseToolWpf.PagesData
{
    public class PluginsPageData : PageData
    {
        /// <summary>
        /// Both start at 0 and false, and nothing in this class changes them.
        /// </summary>
        public int LastPage { set; get; } = 0;
        public bool LastPageIsDefault { set; get; } = false;

        public PluginsPageData()
        {
            Name = "Plugins";
            DisplayName = "Kiegészítők";
            MenuItemIcon = PackIconKind.ToyBrick;
            PageContent = new PluginsPage();
            PageView = PageViewType.FullWindow;

            // Only a Visible chip is collapsed; a Hidden or Collapsed chip stays as it is.
            SelectedEvent += (object sender, EventArgs args) =>
            {
                if (ChipVisibility == Visibility.Visible)
                    ChipVisibility = Visibility.Collapsed;
            };
        }
    }
}
