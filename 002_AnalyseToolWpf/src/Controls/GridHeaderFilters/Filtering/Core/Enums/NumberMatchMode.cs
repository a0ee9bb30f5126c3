/*
 * Comparison choices for numeric filters: equality, text-style substring checks, and ordering
 * relations.
 */
namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums
{
    public enum NumberMatchMode
    {
        Equals,
        NotEquals,
        Contains,
        StartsWith,
        EndsWith,
        Greater,
        GreaterOrEqual,
        Less,
        LessOrEqual
    }
}
