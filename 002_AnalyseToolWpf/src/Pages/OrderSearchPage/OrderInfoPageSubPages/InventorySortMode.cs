/*
 * Inventory filter choices: active, all, or inactive entries.
 */
namespace AnalyseToolWpf.Pages.OrderSearchPage.OrderInfoPageSubPages
{
    public enum InventorySortMode
    {
        Active,
        All,
        Inactive
    }
}
