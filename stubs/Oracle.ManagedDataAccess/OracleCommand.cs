// Stand-in for Oracle.ManagedDataAccess.Client.OracleCommand. The statement goes to PostgreSQL as
// written, with two translations: its :name placeholders become $1, $2 … in the order they stand
// (Oracle binds by position unless BindByName is set), and an anonymous PL/SQL block runs its
// statements one by one.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using AnalyseTool.Stubs;
using Npgsql;
using NpgsqlTypes;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleCommand : IDisposable
    {
        private readonly OracleConnection _connection;

        internal OracleCommand(OracleConnection connection) => _connection = connection;

        public string CommandText { get; set; } = string.Empty;

        /// <summary>Fetch tuning of the Oracle client; the stand-in reads whole results.</summary>
        public long FetchSize { get; set; }
        public int InitialLONGFetchSize { get; set; }

        public OracleParameterCollection Parameters { get; } = new OracleParameterCollection();

        public async Task<int> ExecuteNonQueryAsync()
        {
            int rows = 0;
            foreach (var statement in PlSqlStatements(CommandText) ?? new List<string> { CommandText })
                rows += await Run(c => c.ExecuteNonQueryAsync(), statement);
            return rows;
        }

        public Task<OracleDataReader> ExecuteReaderAsync() => ExecuteReaderAsync(CancellationToken.None);

        public async Task<OracleDataReader> ExecuteReaderAsync(CancellationToken token)
            => new OracleDataReader(new PgRows(await Run(c => c.ExecuteReaderAsync(token), CommandText)));

        public Task<object> ExecuteScalarAsync(CancellationToken token) => Run(c => c.ExecuteScalarAsync(token), CommandText);

        public void Dispose() { }

        private async Task<T> Run<T>(Func<NpgsqlCommand, Task<T>> execute, string sql)
        {
            var session = _connection.Session;
            if (session == null || session.State != ConnectionState.Open)
                throw new OracleException(3114, "not connected to ORACLE");

            using var command = new NpgsqlCommand(Positional(sql, out int placeholders), session);
            if (placeholders > Parameters.Count)
                throw new OracleException(1008, "not all variables bound");
            for (int i = 0; i < placeholders; i++)
                command.Parameters.Add(ToPg(Parameters[i].Value));

            try
            {
                return await execute(command);
            }
            catch (PostgresException e)
            {
                // 08xxx and 57P0x: the server ended the session or the link broke.
                bool lost = e.SqlState.StartsWith("08") || e.SqlState.StartsWith("57P0");
                throw new OracleException(lost ? 3113 : 900, lost ? "end-of-file on communication channel: " + e.MessageText : e.MessageText, e);
            }
            catch (NpgsqlException e)
            {
                throw new OracleException(3113, "end-of-file on communication channel", e);
            }
            catch (InvalidOperationException e) when (session.State != ConnectionState.Open)
            {
                throw new OracleException(3114, "not connected to ORACLE", e);
            }
        }

        /// <summary>
        /// Text values go untyped so that the server converts them to the column's type, as Oracle
        /// does with a string bound against a number.
        /// </summary>
        private static NpgsqlParameter ToPg(object value) => value is string
            ? new NpgsqlParameter { Value = value, NpgsqlDbType = NpgsqlDbType.Unknown }
            : new NpgsqlParameter { Value = value ?? DBNull.Value };

        /// <summary>
        /// Replaces each :name outside quotes with $n, n counting the placeholders in order.
        /// </summary>
        internal static string Positional(string sql, out int count)
        {
            var sb = new StringBuilder(sql.Length);
            count = 0;
            char quote = '\0';
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                }
                else if (c == '\'' || c == '"')
                {
                    quote = c;
                }
                else if (c == ':' && i + 1 < sql.Length && (char.IsLetter(sql[i + 1]) || sql[i + 1] == '_')
                         && (i == 0 || sql[i - 1] != ':' && !char.IsLetterOrDigit(sql[i - 1])))
                {
                    int end = i + 1;
                    while (end < sql.Length && (char.IsLetterOrDigit(sql[end]) || sql[end] == '_')) end++;
                    sb.Append('$').Append(++count);
                    i = end - 1;
                    continue;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        private static readonly Regex Block = new(@"^\s*BEGIN\s+(.*?)\s*END\s*;\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex CursorSetting = new(@"^EXECUTE\s+IMMEDIATE\s+'ALTER\s+SESSION\s+SET\s+(CURSOR_SHARING|SESSION_CACHED_CURSORS)\b", RegexOptions.IgnoreCase);

        /// <summary>
        /// The statements of an anonymous PL/SQL block, or null for plain SQL. Settings that only
        /// tune Oracle's cursor cache have nothing to do here; closing the session's cursors is
        /// PostgreSQL's CLOSE ALL.
        /// </summary>
        internal static List<string> PlSqlStatements(string sql)
        {
            var match = Block.Match(sql ?? string.Empty);
            if (!match.Success) return null;

            var statements = new List<string>();
            foreach (var part in match.Groups[1].Value.Split(';'))
            {
                var statement = part.Trim();
                if (statement.Length == 0 || CursorSetting.IsMatch(statement)) continue;
                statements.Add(statement.Equals("DBMS_SESSION.CLOSE_ALL_CURSORS", StringComparison.OrdinalIgnoreCase) ? "CLOSE ALL" : statement);
            }
            return statements;
        }
    }
}
