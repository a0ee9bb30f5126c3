// Stand-in for Oracle.ManagedDataAccess.Client.OracleConnection: the connection string is kept
// but not used; the session is a PostgreSQL session on the database that the setting
// ANALYSETOOL_MES_PG names.
using System;
using System.Threading;
using System.Threading.Tasks;
using AnalyseTool.Stubs;
using Npgsql;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleConnection : IDisposable
    {
        internal const string Setting = "ANALYSETOOL_MES_PG";

        internal NpgsqlConnection Session { get; private set; }

        public OracleConnection(string connectionString) => ConnectionString = connectionString;

        public string ConnectionString { get; }

        public async Task OpenAsync(CancellationToken token = default)
        {
            try
            {
                Session = await PgDatabase.OpenAsync(Setting, token);
            }
            catch (Exception e) when (e is NpgsqlException or TimeoutException or ArgumentException)
            {
                throw new OracleException(12545, "Connect failed because target host or object does not exist", e);
            }
            if (Session == null)
                throw new OracleException(12545, $"Connect failed because target host or object does not exist ({Setting} is not set)");
        }

        /// <summary>Request boundaries matter to Oracle's pool only; the stand-in has none.</summary>
        public void BeginRequest() { }
        public void EndRequest() { }

        public OracleCommand CreateCommand() => new OracleCommand(this);

        public void Close() => Session?.Close();

        public void Dispose() => Session?.Dispose();

        public static void ClearAllPools() => NpgsqlConnection.ClearAllPools();

        public string Database => Session?.Database;
        public string DatabaseName => Session?.Database;
        public string HostName => Session?.Host;
        public string DataSource => Session == null ? null : $"{Session.Host}:{Session.Port}/{Session.Database}";
        public string ServerVersion => Session?.ServerVersion;
        public string ConnectionId => Session?.ProcessID.ToString();

        /// <summary>The stand-in signs in without a token.</summary>
        public object AccessToken => null;
    }
}
