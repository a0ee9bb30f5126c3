/*
 * Carries a page index and an optional search text into TagSet.
 */
namespace AnalyseToolWpf.Pages
{
    public class OrderPageArgContext
    {
        public string SrcTag { get; set; }
        public int PageIndex { get; set; }
    }
}
