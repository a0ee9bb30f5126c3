/*
 * Search bar choices for which location to search and how the text is matched.
 */
namespace AnalyseToolWpf.Pages.OrderSearchPage.PopUp
{
    public enum OrderSearchBarLocatorType
    {
        All,
        Online,
        History
    }

    public enum OrderSearchBarMode
    {
        Equal,
        StartsWith,
        Contains,
        EndsWith,
    }
}
