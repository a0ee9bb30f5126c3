// Stand-in for System.Data.SqlClient (SqlConnection, SqlCommand, SqlDataReader, SqlException):
// the connection string is kept but not used; statements run as written on the PostgreSQL
// database that the setting ANALYSETOOL_PA_PG names.
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using AnalyseTool.Stubs;
using Npgsql;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection : IDisposable
    {
        internal const string Setting = "ANALYSETOOL_PA_PG";

        private NpgsqlConnection _session;

        public SqlConnection(string connectionString) => ConnectionString = connectionString;

        public string ConnectionString { get; }

        public async Task OpenAsync(CancellationToken token = default)
        {
            try
            {
                _session = await PgDatabase.OpenAsync(Setting, token);
            }
            catch (Exception e) when (e is NpgsqlException or TimeoutException or ArgumentException)
            {
                throw new SqlException("A network-related or instance-specific error occurred while establishing a connection to SQL Server.", e);
            }
            if (_session == null)
                throw new SqlException($"A network-related or instance-specific error occurred while establishing a connection to SQL Server ({Setting} is not set).");
            ClientConnectionId = Guid.NewGuid();
        }

        public ConnectionState State => _session?.State ?? ConnectionState.Closed;

        public SqlCommand CreateCommand() => new SqlCommand(this);

        public void Close() => _session?.Close();

        public void Dispose() => _session?.Dispose();

        internal NpgsqlConnection Session => _session;

        /// <summary>
        /// These are null until the session opens, whereas the library's SqlConnection reports
        /// Database and DataSource from the connection string before opening.
        /// </summary>
        public string Database => _session?.Database;
        public string DataSource => _session == null ? null : $"{_session.Host},{_session.Port}";
        public string ServerVersion => _session?.ServerVersion;
        public string WorkstationId => Environment.MachineName;
        public Guid ClientConnectionId { get; private set; }

        /// <summary>The stand-in signs in without a token.</summary>
        public string AccessToken => null;
    }

    public sealed class SqlCommand : IDisposable
    {
        private readonly SqlConnection _connection;

        internal SqlCommand(SqlConnection connection) => _connection = connection;

        public string CommandText { get; set; } = string.Empty;

        public async Task<SqlDataReader> ExecuteReaderAsync(CancellationToken token)
        {
            if (_connection.State != ConnectionState.Open)
                throw new InvalidOperationException("ExecuteReader requires an open and available Connection.");
            using var command = new NpgsqlCommand(CommandText, _connection.Session);
            try
            {
                return new SqlDataReader(new PgRows(await command.ExecuteReaderAsync(token)));
            }
            catch (NpgsqlException e)
            {
                throw new SqlException(e is PostgresException pe ? pe.MessageText : "A transport-level error has occurred.", e);
            }
        }

        public void Dispose() { }
    }

    public sealed class SqlDataReader : IDisposable
    {
        private readonly PgRows _rows;

        internal SqlDataReader(PgRows rows) => _rows = rows;

        public Task<bool> ReadAsync(CancellationToken token) => _rows.ReadAsync(token);

        public object this[string name] => _rows[name];
        public int GetOrdinal(string name) => _rows.GetOrdinal(name);
        public bool IsDBNull(int ordinal) => _rows.IsDBNull(ordinal);
        public DateTime GetDateTime(int ordinal) => _rows.GetDateTime(ordinal);
        public int GetInt32(int ordinal) => _rows.GetInt32(ordinal);

        public void Dispose() => _rows.Dispose();
    }

    /// <summary>
    /// Only a message is carried, whereas the library's SqlException also gives the server's
    /// Number, Class and Errors.
    /// </summary>
    public sealed class SqlException : DbException
    {
        internal SqlException(string message, Exception inner = null) : base(message, inner) { }
    }
}
