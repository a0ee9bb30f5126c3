/*
 * Location and status choices for an order, each with None as its zero default value.
 */
namespace AnalyseToolWpf.Pages.OrderSearchPage.OrderInfoPageSubPages
{
    public enum OrderInfoLocationType
    {
        None,
        Online,
        Terminated,
        History
    }

    public enum OrderInfoStatusType
    {
        None,
        Started,
        Finished,
        Locked
    }
}
