/*
 * Sets the IsWorkingOn flag of the page registered under "OrderInfo".
 */
namespace AnalyseToolWpf.Services;

public static class OrderInfoPageHelper
{
    public static void SetPageProgressIndicator(bool isVisible)
    {
        var page = PagesHost.GetPage("OrderInfo");
        page.IsWorkingOn = isVisible;
    }
}
