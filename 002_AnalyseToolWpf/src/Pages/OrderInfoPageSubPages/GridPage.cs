/*
 * Three settable integers holding page index, page size and row total.
 */
namespace AnalyseToolWpf.Pages.OrderInfoPageSubPages;

public sealed class GridPage
{
    public int PageIndex { get; set; }
    public int PageSize { get; set; }
    public int TotalRows { get; set; }
}
