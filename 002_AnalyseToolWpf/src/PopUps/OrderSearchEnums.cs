/*
 * Two search-bar enums with implicit values from zero, so member order sets each number.
 */
namespace AnalyseToolWpf.PopUps
{
    public enum OrderSearchBarLocatorType
    {
        All,
        Online,
        History
    }

    public enum OrderSearchBarMode
    {
        Equal,
        StartsWith,
        Contains,
        EndsWith
    }
}
