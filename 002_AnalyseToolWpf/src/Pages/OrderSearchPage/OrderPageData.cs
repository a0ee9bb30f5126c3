using AnalyseToolWpf.DataObjects;

namespace AnalyseToolWpf.Pages.OrderSearchPage
{
    /// <summary>
    /// Default page info containter
    /// </summary>
    public class OrderPageData : PageData
    {
        /// <summary>
        /// Main user page instance
        /// </summary>
        private OrderInfoPage OrderPage => (OrderInfoPage)PageContent;

        /// <summary>
        /// Create new order page data
        /// </summary>
        public OrderPageData()
        {
            Name = "OrderInfo";
            DisplayName = "Rendelés keresés";
            DisplayNameLocalizedPath = "Pages.OrderSearch.PageTitle";

            MenuItemIcon = MaterialDesignThemes.Wpf.PackIconKind.CartOutline;
            // The page is created once here and kept as this entry's content.
            PageContent = new OrderInfoPage();

            PropertyChanged += (sender, args) =>
            {
                // Forwards every PageTag change to the page, which acts only on
                // OrderPageArgContext tags.
                if (args != null && args.PropertyName == "PageTag")
                {
                    OrderPage.SetPageTab(PageTag);
                }
            };
        }
    }
}
