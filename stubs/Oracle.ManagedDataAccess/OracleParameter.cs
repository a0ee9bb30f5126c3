// Stand-in for Oracle.ManagedDataAccess.Client.OracleParameter and OracleParameterCollection.
using System.Collections.Generic;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleParameter
    {
        public OracleParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; }
        /// <summary>
        /// The name and value are read-only here, whereas the library's OracleParameter lets both
        /// be set after construction.
        /// </summary>
        public object Value { get; }
    }

    /// <summary>The command binds these by position.</summary>
    public sealed class OracleParameterCollection
    {
        private readonly List<OracleParameter> _items = new();

        public OracleParameter Add(OracleParameter parameter)
        {
            _items.Add(parameter);
            return parameter;
        }

        internal int Count => _items.Count;
        internal OracleParameter this[int index] => _items[index];
    }
}
