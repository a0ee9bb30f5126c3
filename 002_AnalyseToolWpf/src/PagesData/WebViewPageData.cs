/*
 * Registers the web view test page as a full-window menu entry whose chip is hidden once the page
 * is selected.
 */
using AnalyseToolWpf.DataObjects;
using MaterialDesignThemes.Wpf;
using System;
using System.Windows;
using AnalyseToolWpf.Pages;

namespace AnalyseToolWpf.PagesData
{

    public class WebViewPageData : PageData
    {
        /// <summary>
        /// Both start at 0 and false, and nothing in this class changes them.
        /// </summary>
        public int LastPage { set; get; } = 0;
        public bool LastPageIsDefault { set; get; } = false;

        public WebViewPageData()
        {
            Name = "WebView";
            DisplayName = "WebView";
            MenuItemIcon = PackIconKind.WebBox;
            PageContent = new WebViewTestPage();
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
