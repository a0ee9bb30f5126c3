/*
 * Builds a QueryFilter object for the given database column name.
 */
using AnalyseToolQueryExtension.Objects;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core
{
    public interface IQueryFilterFactory
    {
        QueryFilter CreateQueryFilter(string dbColumn);
    }

}
