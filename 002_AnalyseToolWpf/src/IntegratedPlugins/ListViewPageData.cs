/*
 * Registers the list search page as a navigation entry with its internal name, displayed title and
 * menu icon. It also mirrors the page's busy signal into this entry's IsWorkingOn flag.
 */
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Pages;

namespace AnalyseToolWpf.IntegratedPlugins
{
    public class ListViewPageData : PageData
    {
        public ListViewPageData()
        {
            Name = "List Unit Info";
            DisplayName = "Tömeges keresés";
            MenuItemIcon = MaterialDesignThemes.Wpf.PackIconKind.TextSearch;

            PageContent = new ListSearchPage();
            // The type test always matches here and only supplies a typed variable for the
            // subscription.
            if (PageContent is ListSearchPage p)
            {
                p.IsWorkingOn += (sender, b) =>
                {
                    this.IsWorkingOn = b;
                };
            }
        }
    }
}
