/*
 * Keeps one shared Oracle connection for the whole process in a static field. Connect opens it
 * from a built-in or caller-given connection string and applies session settings; on failure it
 * tears the connection down and rethrows. Disconnect closes open cursors, disposes the connection
 * and always leaves the field null. GetConnection probes the connection with a query on DUAL. When
 * IsConnectionException classes an Oracle error as a lost connection, it clears every pool,
 * reconnects once and probes again.
 */
using System;
using System.Data.Common;
using System.Threading.Tasks;
using Oracle.ManagedDataAccess.Client;

namespace AnalyseToolQueryExtension
{
    public static class MesDataBaseClient
    {
        /// <summary>
        /// The single shared connection: null while not connected, replaced by Connect and reset to
        /// null by Disconnect and by the reconnect path in GetConnection.
        /// </summary>
        private static OracleConnection _connection;

        private static bool _autoReconnect = true;

        /// <summary>
        /// Used whenever Connect gets a null or empty string; turns on driver pooling (5 to 50
        /// connections) and statement caching.
        /// </summary>
        private const string ConString =
            "User Id=mesread;Password=<password>;" + "Data Source=mesdb.example:1521/reporting;" + "Max Pool Size=50;" +
            "Min Pool Size=5;" + "Pooling=true;" + "Statement Cache Size=20;" + "Connection Timeout=60;" +
            "Connection Lifetime=120;" + "Self Tuning=false;" + "Statement Cache Purge=true;" + "Incr Pool Size=2;" +
            "Decr Pool Size=1";

        /// <summary>
        /// Any existing connection is disconnected first, so only one is ever held. On failure the
        /// connection is torn down and the exception rethrown, so a caller never sees a half-opened
        /// connection left in the field.
        /// </summary>
        public static async Task Connect(string customConnectionString = null)
        {
            if (_connection != null) await Disconnect();

            var cs = string.IsNullOrEmpty(customConnectionString) ? ConString : customConnectionString;
            _connection = new OracleConnection(cs);
            try
            {
                DebugTerminal.Log(TerminalLevel.Info, "MES", "Connecting...");
                await _connection.OpenAsync();
                // Opens a request boundary that EndRequest closes once the session setup below has
                // run.
                _connection.BeginRequest();

                using (var cmd = _connection.CreateCommand())
                {
                    // ALTER SESSION affects only the session behind _connection, so this runs on
                    // every Connect, reconnects included.
                    cmd.CommandText = @"
                BEGIN
                    EXECUTE IMMEDIATE 'ALTER SESSION SET CURSOR_SHARING = FORCE';
                    EXECUTE IMMEDIATE 'ALTER SESSION SET SESSION_CACHED_CURSORS = 20';
                END;";
                    await cmd.ExecuteNonQueryAsync();
                    DebugTerminal.Log(TerminalLevel.Info, "MES", "Connection successful");
                }

                _connection.EndRequest();
            }
            catch (Exception e)
            {
                DebugTerminal.Log(TerminalLevel.Error, "MES", e.Message, e);
                // Resets the field to null before the rethrow.
                await Disconnect();
                throw;
            }
        }

        /// <summary>
        /// Does nothing when there is no connection. Errors from closing cursors and from Close or
        /// Dispose are swallowed, because the connection may already be broken.
        /// </summary>
        public static async Task Disconnect()
        {
            if (_connection == null) return;
            _connection.EndRequest();
            try
            {
                using (var cmd = _connection.CreateCommand())
                {
                    cmd.CommandText = "BEGIN DBMS_SESSION.CLOSE_ALL_CURSORS; END;";
                    await cmd.ExecuteNonQueryAsync();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    _connection.Close();
                    _connection.Dispose();
                }
                catch (Exception)
                {
                }
                finally
                {
                    // In a finally so the field is cleared even when Close or Dispose throws,
                    // letting the next Connect start fresh.
                    _connection = null;
                }
            }

            DebugTerminal.Log(TerminalLevel.Info, "MES", "Disconnected");
        }

        /// <summary>
        /// With rawConnection the field is returned unchecked and may be null. Otherwise a DUAL
        /// probe must succeed before the connection is handed out.
        /// </summary>
        public static async Task<OracleConnection> GetConnection(bool autoReconnect = true, bool rawConnection = false)
        {
            if (rawConnection)
            {
                return _connection;
            }
            
            try
            {
                // When nothing is connected, cmd is null and control falls through to the final
                // return null; no connect is attempted. Only OracleException is caught, so other
                // exceptions reach the caller.
                using (var cmd = _connection?.CreateCommand())
                {
                    if (cmd != null)
                    {
                        cmd.CommandText = "SELECT * FROM DUAL";
                        var reader = await cmd.ExecuteReaderAsync();
                        reader.Close();
                        return _connection;
                    }
                }
            }
            catch (OracleException ex)
            {
                DebugTerminal.Log(TerminalLevel.Warn, "MES", "Connection exception",ex);

                // Oracle errors not classed as connection loss give null without a reconnect.
                if (IsConnectionException(ex))
                {
                    try
                    {
                        if (!autoReconnect)
                            return null;

                        // Pools are cleared before reconnecting so that Connect cannot pick up a
                        // pooled session from before the failure.
                        DebugTerminal.Log(TerminalLevel.Warn, "MES", "Pool clearing");

                        // Очищаем пул и соединение
                        OracleConnection.ClearAllPools();
                        _connection?.Close();
                        _connection?.Dispose();
                        _connection = null;

                        // Переконнект
                        await Connect();

                        // Connect rethrows on failure, which the catch below turns into null. On
                        // success a second DUAL probe confirms the new connection.
                        using (var cmd = _connection?.CreateCommand())
                        {
                            if (cmd != null)
                            {
                                cmd.CommandText = "SELECT * FROM DUAL";
                                var reader = await cmd.ExecuteReaderAsync();
                                reader.Close();
                                DebugTerminal.Log(TerminalLevel.Info, "MES", "Reconnected");
                                return _connection;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        DebugTerminal.Error(e.Message, e);
                    }
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// Returns true if Number is in a fixed list, or if the lower-cased message contains
        /// "timeout" or one of the listed code strings. For example, an exception with Number 0
        /// whose message includes "12537" still counts. The substring tests match anywhere in the
        /// text.
        /// </summary>
        internal static bool IsConnectionException(OracleException ex)
        {
            return ex.Number == 3113 ||
                   ex.Number == 3114 ||
                   ex.Number == 12545 ||
                   ex.Number == 12571 ||
                   ex.Number == 12170 ||
                   ex.Message.ToLower().Contains("timeout") ||
                   ex.Number == 1012 || // ORA-01012: not logged on
                   ex.Number == 2396 || // ORA-02396: exceeded maximum idle time
                   ex.Number == 3135 || // ORA-03135: connection lost contact
                   ex.Message.ToLower().Contains("3113") ||
                   ex.Message.ToLower().Contains("3114") ||
                   ex.Message.ToLower().Contains("12545") ||
                   ex.Message.ToLower().Contains("12571") ||
                   ex.Message.ToLower().Contains("12170") ||
                   ex.Message.ToLower().Contains("12537") ||
                   ex.Message.ToLower().Contains("01012") ||
                   ex.Message.ToLower().Contains("02396") ||
                   ex.Message.ToLower().Contains("03135") ||
                   ex.Message.ToLower().Contains("02399");
        }
    }
}
