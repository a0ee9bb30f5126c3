// Stand-in for Oracle.ManagedDataAccess.Client.OracleDataReader, over the rows PostgreSQL returns.
using System;
using System.Threading;
using System.Threading.Tasks;
using AnalyseTool.Stubs;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleDataReader : IDisposable
    {
        private readonly PgRows _rows;

        internal OracleDataReader(PgRows rows) => _rows = rows;

        public Task<bool> ReadAsync() => _rows.ReadAsync(CancellationToken.None);
        public Task<bool> ReadAsync(CancellationToken token) => _rows.ReadAsync(token);

        public object this[string name] => _rows[name];
        public object this[int ordinal] => _rows[ordinal];
        public int GetOrdinal(string name) => _rows.GetOrdinal(name);
        public bool IsDBNull(int ordinal) => _rows.IsDBNull(ordinal);
        public DateTime GetDateTime(int ordinal) => _rows.GetDateTime(ordinal);
        public int GetInt32(int ordinal) => _rows.GetInt32(ordinal);
        public float GetFloat(int ordinal) => _rows.GetFloat(ordinal);

        public void Close() => _rows.Dispose();
        public void Dispose() => _rows.Dispose();
    }
}
