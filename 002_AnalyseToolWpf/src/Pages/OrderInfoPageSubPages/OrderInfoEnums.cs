/*
 * Three enums for the order info pages, each with explicit values starting at zero, so stored or
 * compared numbers stay stable.
 */
namespace AnalyseToolWpf.Pages.OrderInfoPageSubPages
{
    public enum OrderInfoLocationType
    {
        None = 0,
        Online = 1,
        Terminated = 2,
        History = 3
    }

    public enum OrderInfoStatusType
    {
        None = 0,
        Started = 1,
        Finished = 2,
        Locked = 3
    }

    public enum InventorySortMode
    {
        Active = 0,
        All = 1,
        Inactive = 2
    }
}
