using AnalyseToolWpf.Services;

namespace AnalyseToolWpf.Pages.ListSearchPage;

public static class ListSearchPageHelper
{
    /// <summary>
    /// Shows the list search page with the given unit ids as its list and searches them.
    /// </summary>
    public static void GoToPageAndSearch(string[] unitIds)
    {
        PagesHost.GoToPage(null, "ListSearch");
        if (PagesHost.GetPage("ListSearch")?.PageContent is not ListSearchPage page) return;
        page.SetListTextBox(unitIds);
        if (page.DataContext is ListSearchPageViewModel model) model.SearchCommand.Execute(null);
    }
}
