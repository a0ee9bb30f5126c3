/*
 * The five text comparison modes; NumberMatchMode repeats them as its first five.
 */
namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums
{
    public enum TextMatchMode
    {
        Equals,
        NotEquals,
        Contains,
        StartsWith,
        EndsWith
    }
}
