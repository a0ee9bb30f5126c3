// Stand-in support (shared by the Oracle and SqlClient stand-ins of stubs/): opens the PostgreSQL
// database a setting names and reads result rows the way the two vendor readers do.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Npgsql;

namespace AnalyseTool.Stubs
{
    internal static class PgDatabase
    {
        /// <summary>
        /// Opens the database named by the environment variable (an Npgsql connection string);
        /// returns null when the setting is missing, so the caller fails as an unreachable server.
        /// </summary>
        public static async Task<NpgsqlConnection> OpenAsync(string setting, CancellationToken token)
        {
            var cs = Environment.GetEnvironmentVariable(setting);
            if (string.IsNullOrWhiteSpace(cs)) return null;
            var connection = new NpgsqlConnection(cs);
            await connection.OpenAsync(token);
            return connection;
        }
    }

    /// <summary>
    /// Rows of one result; columns are found by name whatever their case.
    /// </summary>
    internal sealed class PgRows : IDisposable
    {
        private readonly NpgsqlDataReader _reader;

        public PgRows(NpgsqlDataReader reader) => _reader = reader;

        public Task<bool> ReadAsync(CancellationToken token) => _reader.ReadAsync(token);

        public int GetOrdinal(string name)
        {
            for (int i = 0; i < _reader.FieldCount; i++)
                if (string.Equals(_reader.GetName(i), name, StringComparison.OrdinalIgnoreCase)) return i;
            throw new IndexOutOfRangeException($"No column named {name}.");
        }

        public object this[int ordinal] => _reader.GetValue(ordinal);
        public object this[string name] => _reader.GetValue(GetOrdinal(name));
        public bool IsDBNull(int ordinal) => _reader.IsDBNull(ordinal);
        public DateTime GetDateTime(int ordinal) => Convert.ToDateTime(_reader.GetValue(ordinal), CultureInfo.InvariantCulture);
        public int GetInt32(int ordinal) => Convert.ToInt32(_reader.GetValue(ordinal), CultureInfo.InvariantCulture);
        public float GetFloat(int ordinal) => Convert.ToSingle(_reader.GetValue(ordinal), CultureInfo.InvariantCulture);

        public void Dispose() => _reader.Dispose();
    }
}
