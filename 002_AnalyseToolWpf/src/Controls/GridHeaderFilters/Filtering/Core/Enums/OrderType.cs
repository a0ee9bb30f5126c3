/*
 * Column sort direction; None comes first, so it is the default value.
 */
namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums
{
    public enum OrderType
    {
        None,
        Ascending,
        Descending,
    }
}
