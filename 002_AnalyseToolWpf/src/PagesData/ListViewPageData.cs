/*
 * Wraps a ListSearchPage as a menu page, mirrors its working state, and passes caller-supplied
 * lists into its text box.
 */
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Pages;
using MaterialDesignThemes.Wpf;
using System.Windows;

namespace AnalyseToolWpf.PagesData
{
    public class ListViewPageData : PageData
    {
        public ListViewPageData()
        {
            Name = "ListSearch";
            DisplayName = "Tömeges keresés";
            MenuItemIcon = PackIconKind.TextSearch;
            PageContent = new ListSearchPage();

            if (PageContent is ListSearchPage page)
            {
                // Both true and false are relayed, so the menu follows the page's busy state both
                // ways.
                page.IsWorkingOn += (object sender, bool b) => IsWorkingOn = b;
            }
        }


        public void SetListString(string[] list)
        {
            // If PageContent was replaced by another page type, the list is dropped.
            if (PageContent is ListSearchPage page)
            {
                page.SetListTextBox(list);
            }
        }
    }
}
