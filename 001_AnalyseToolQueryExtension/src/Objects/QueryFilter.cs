using System.Collections.Generic;
using Oracle.ManagedDataAccess.Client;

namespace AnalyseToolQueryExtension.Objects
{
    /// <summary>
    /// One condition of a paged query's WHERE clause. GetWhere gives the clause with its bound
    /// parameter named after parmIndex, or (null, null) when the filter sets no condition.
    /// </summary>
    public abstract class QueryFilter
    {
        public string Column { get; set; } = string.Empty;

        public abstract (string clause, OracleParameter) GetWhere(int parmIndex);
    }

    /// <summary>
    /// Filters joined with AND, or with OR when UseOr is set. SeparatedWhere puts the joined
    /// clause in parentheses so it stays one term beside the other filters.
    /// </summary>
    public class QueryFilterGroup : QueryFilter
    {
        public bool UseOr { get; set; } = false;
        public bool SeparatedWhere { get; set; } = false;
        public QueryFilter[] Filters { get; set; } = new QueryFilter[0];

        /// <summary>
        /// The members take the indexes from index on; next is the first index left unused.
        /// </summary>
        public (string clause, List<OracleParameter>) GetWhere(int index, out int next)
        {
            var clauses = new List<string>();
            var parameters = new List<OracleParameter>();
            next = index;

            foreach (var filter in Filters ?? new QueryFilter[0])
            {
                string clause;
                if (filter is QueryFilterGroup group)
                {
                    (clause, var groupParameters) = group.GetWhere(next, out next);
                    if (clause == null) continue;
                    parameters.AddRange(groupParameters);
                }
                else
                {
                    (clause, var parameter) = filter.GetWhere(next++);
                    if (clause == null || parameter == null) continue;
                    parameters.Add(parameter);
                }
                clauses.Add(clause);
            }

            if (clauses.Count == 0) return (null, null);

            var joined = string.Join(UseOr ? " OR " : " AND ", clauses);
            return (SeparatedWhere ? $"({joined})" : joined, parameters);
        }

        public override (string clause, OracleParameter) GetWhere(int parmIndex)
        {
            // A group carries several parameters; this form holds only a one-parameter group.
            var (clause, parameters) = GetWhere(parmIndex, out _);
            return parameters?.Count == 1 ? (clause, parameters[0]) : (null, null);
        }
    }

    /// <summary>
    /// ORDER BY term of a paged query; ToString gives "COLUMN ASC" or "COLUMN DESC".
    /// </summary>
    public class QueryOrder
    {
        public string Column { get; set; } = string.Empty;
        public QueryOrderType OrderType { get; set; } = QueryOrderType.Asc;

        public override string ToString() => $"{Column} {(OrderType == QueryOrderType.Desc ? "DESC" : "ASC")}";
    }
}
