/*
 * Describes the list search page: the name ListSearchPageHelper looks it up by, its menu title and
 * localization path, menu icon and a new page instance.
 */
using AnalyseToolWpf.DataObjects;
using MaterialDesignThemes.Wpf;

namespace AnalyseToolWpf.Pages.ListSearchPage;

/// <summary>
/// The list (bulk) search page.
/// </summary>
public class ListViewPageData : PageData
{
    public ListViewPageData()
    {
        Name = "ListSearch";
        DisplayName = "Tömeges keresés";
        DisplayNameLocalizedPath = "Pages.ListSearch.PageTitle";
        MenuItemIcon = PackIconKind.TextSearch;
        PageContent = new ListSearchPage();
    }
}
