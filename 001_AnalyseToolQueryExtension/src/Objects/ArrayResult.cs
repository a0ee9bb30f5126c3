using System;
using System.Collections.Generic;

namespace AnalyseToolQueryExtension.Objects
{
    /// <summary>
    /// Result of a query that returns rows; the list is never null.
    /// </summary>
    public class ArrayResult<T> : QueryResult
    {
        public List<T> Values { get; set; } = new List<T>();
    }

    /// <summary>
    /// Result of a query that returns one value. The readers store the raw column value, which may
    /// be DBNull; Value gives it as text (null for DBNull or no row).
    /// </summary>
    public class StringResult : QueryResult
    {
        public object RawValue { get; set; } = null;

        public string Value
        {
            get => RawValue is DBNull ? null : RawValue?.ToString();
            set => RawValue = value;
        }
    }
}
