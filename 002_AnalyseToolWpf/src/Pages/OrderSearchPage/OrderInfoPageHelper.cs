using AnalyseToolWpf.Services;

namespace AnalyseToolWpf.Pages.OrderSearchPage
{
    /// <summary>
    /// Order info page tag collection
    /// </summary>
    public static class OrderInfoPageHelper
    {
        /// <summary>
        /// Set page indicator
        /// </summary>
        /// <param name="isVisible"></param>
        public static void SetPageProgressIndicator(bool isVisible)
        {
            // Throws if no page named OrderInfo is registered, matching the Name set in
            // OrderPageData.
            PagesHost.GetPage("OrderInfo").IsWorkingOn = isVisible;
        }
    }
}
