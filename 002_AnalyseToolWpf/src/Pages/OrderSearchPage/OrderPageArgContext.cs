namespace AnalyseToolWpf.Pages.OrderSearchPage
{
    /// <summary>
    /// Order page arg context
    /// </summary>
    public class OrderPageArgContext
    {
        /// <summary>
        /// Search text; blank means switch view only.
        /// </summary>
        public string SrcTag { get; set; }

        /// <summary>
        /// Menu index to open, clamped to the available views.
        /// </summary>
        public int PageIndex { get; set; }
    }
}
