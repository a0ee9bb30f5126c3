/*
 * Keeps one shared SQL Server connection in a static field, following the same Connect, Disconnect
 * and GetConnection pattern as the Oracle client. Here Connect logs failures instead of rethrowing
 * them. GetConnection trusts the connection's State instead of sending a probe query, and when
 * State is not Open it reconnects if autoReconnect allows.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace AnalyseToolQueryExtension
{
    public static class ProductAnalyseDataBaseClient
    {
        private static SqlConnection _connection;

        /// <summary>
        /// MultipleActiveResultSets lets several readers stay open at once on the one shared
        /// connection.
        /// </summary>
        private const string ConString =
            "Data Source=sqldb.example;" +
            "Initial Catalog=ProductionAnalyze;" +
            "Persist Security Info=False;" +
            "User ID=pa_read;" +
            "Password=<password>;" +
            "TrustServerCertificate=True;" +
            "MultipleActiveResultSets=True";

        /// <summary>
        /// A failed open is only logged, so the field then holds an unopened connection and callers
        /// must check its State.
        /// </summary>
        public static async Task Connect(string customConnectionString = null)
        {
            if (_connection != null)
            {
                await Disconnect();
            }

            var cs = string.IsNullOrEmpty(customConnectionString) ? ConString : customConnectionString;
            _connection = new SqlConnection(cs);
            try
            {
                DebugTerminal.Log(TerminalLevel.Info, "ProductAnalyse", "Connecting...");
                await _connection.OpenAsync();
                DebugTerminal.Log(TerminalLevel.Info, "ProductAnalyse", "Connection successful");
            }
            catch (Exception ex)
            {
                DebugTerminal.Error("ProductAnalyse", ex);
            }
        }

        /// <summary>
        /// Runs synchronously and returns a completed task. "Disconnecting..." is logged even when
        /// there is nothing to close.
        /// </summary>
        public static Task Disconnect()
        {
            try
            {
                DebugTerminal.Log(TerminalLevel.Info, "ProductAnalyse", "Disconnecting...");
                if (_connection == null) return Task.CompletedTask;
                _connection.Close();
                _connection.Dispose();
                _connection = null;
            }
            catch (Exception e)
            {
                DebugTerminal.Error("ProductAnalyse", e);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// With rawConnection the field is returned with no State check and may be null or closed.
        /// </summary>
        public static async Task<SqlConnection> GetConnection(bool autoReconnect = true, bool rawConnection = false)
        {
            if (rawConnection)
            {
                return _connection;
            }
            
            // Without autoReconnect, a null connection returns null below.
            if (_connection == null && autoReconnect)
                await Connect();
            if (_connection == null && !autoReconnect)
                return null;

            try
            {
                // State is read locally; no query is sent, so this check costs no round trip.
                if (_connection?.State == ConnectionState.Open)
                {
                    return _connection;
                }

                if (autoReconnect)
                {
                    DebugTerminal.Log(TerminalLevel.Warn, "ProductAnalyse", "Connection lost. Trying to reconnect...");
                    await Connect();
                    // Logged whether or not Connect succeeded; the State test on the next line
                    // decides the result.
                    DebugTerminal.Log(TerminalLevel.Warn, "ProductAnalyse", "Reconnected");
                    // Connect swallows its exception, so a failed Connect leaves an unopened
                    // connection; that one is not handed out, the caller gets null.
                    return _connection?.State == ConnectionState.Open ? _connection : null;
                }
                else
                {
                    DebugTerminal.Log(TerminalLevel.Error, "ProductAnalyse", "Connection lost");
                    return null;
                }
            }
            catch (Exception e)
            {
                // A throw from Connect lands here. With autoReconnect the connection is rebuilt
                // once more; without it the method falls through to null.
                DebugTerminal.Error("ProductAnalyse", e);
                if (autoReconnect)
                {
                    DebugTerminal.Log(TerminalLevel.Warn, "ProductAnalyse", "Connection lost. Trying to reconnect...");
                    await Disconnect();
                    await Connect();
                    DebugTerminal.Log(TerminalLevel.Warn, "ProductAnalyse", "Reconnected");
                    return _connection?.State == ConnectionState.Open ? _connection : null;
                }
            }

            return null;
        }
    }
}
