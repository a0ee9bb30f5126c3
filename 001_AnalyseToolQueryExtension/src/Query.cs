/*
 * Runs read queries against two databases, an Oracle-based MES source and a SQL Server
 * product-analysis source, and maps the rows into result objects. Each public Get method fetches
 * SQL text by name from QuerySelector with its parameter values, then passes it to ExecuteMesQuery
 * together with a callback that reads the rows. The wrapper takes a slot from a per-database
 * semaphore, builds the command, runs the callback, stamps the end time and connection details
 * onto QueryResult values, and logs according to QueryLogging. Get methods log failures and then
 * either rethrow or, when DebugTerminal.IgnoreThrow is set, return null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using AnalyseToolQueryExtension.Objects;
using Oracle.ManagedDataAccess.Client;

namespace AnalyseToolQueryExtension
{
    public partial class Query
    {
        /// <summary>
        /// Global cancellation token
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CancellationToken GlobalToken;
        /// <summary>
        /// Every wait and read in this class uses this token, so cancelling the token given to the
        /// constructor stops pending semaphore waits and row reads.
        /// </summary>
        private CancellationToken CancellationToken => GlobalToken;

        /// <summary>
        /// Limits concurrent MES queries. It starts with 3 free slots, so a fourth caller waits in
        /// ExecuteMesQuery until one is released.
        /// </summary>
        private readonly SemaphoreSlim _mesQueryLock;
        /// <summary>
        /// Separate limit for product-analysis queries, so a backlog on one database does not block
        /// calls to the other.
        /// </summary>
        private readonly SemaphoreSlim _productAnalyseQueryLock;

        /// <summary>
        /// Both semaphores start at 3 free slots with a ceiling of 10. Release throws
        /// SemaphoreFullException if the count would pass 10.
        /// </summary>
        public Query(CancellationToken token = default)
        {
            GlobalToken = token;
            _mesQueryLock = new SemaphoreSlim(3, 10);
            _productAnalyseQueryLock = new SemaphoreSlim(3, 10);
        }

        /// <summary>
        /// Convenience overload that uses "MES" as the query name in log lines.
        /// </summary>
        public Task<T> ExecuteMesQuery<T>(Func<OracleCommand, Task<T>> queryFunc, string sql) => ExecuteMesQuery(queryFunc, sql, queryName: "MES");

        /// <summary>
        /// Runs the callback under the MES semaphore and returns what it returns. The callback owns
        /// reading, and this method only prepares the command and post-processes the result.
        /// </summary>
        public async Task<T> ExecuteMesQuery<T>(Func<OracleCommand, Task<T>> queryFunc, string sql, string queryName)
        {
            // The wait sits outside the try, so a cancelled wait throws before a slot is taken and
            // no Release is owed.
            await _mesQueryLock.WaitAsync(GlobalToken);

            // The logging switches are read once per call, so a change made while the query runs
            // takes effect on the next call.
            var logOn = QueryLogging.MesOn;
            var detail = QueryLogging.MesDetail;
            // A null, empty or whitespace name falls back to "MES". For example, "  " logs as "SQL
            // MES: ...".
            var name = string.IsNullOrWhiteSpace(queryName) ? "MES" : queryName;

            try
            {
                // Full SQL text, shortened by TrimSql, is logged only at Verbose level or above.
                if (logOn && detail >= QueryLogDetail.Verbose)
                    DebugTerminal.Log(TerminalLevel.Debug, "MesQuery", $"SQL {name}: {QueryLogging.TrimSql(sql)}");

                // The command is disposed at the end of the using block, but this method does not
                // dispose the connection.
                var connection = await MesDataBaseClient.GetConnection(true, false);
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = sql;
                    // ODP.NET treats FetchSize as a buffer size in bytes for each round trip, not
                    // as a row count.
                    cmd.FetchSize = 1000;
                    // With -1, ODP.NET fetches LONG and LONG RAW columns in full when the row is
                    // read.
                    cmd.InitialLONGFetchSize = -1;

                    // The semaphore slot stays held until the callback's task completes, including
                    // all of its row reads.
                    var result = await queryFunc(cmd);

                    // Only QueryResult values get timing and connection details. Any other T is
                    // returned untouched and is only logged by name.
                    if (result is QueryResult qr)
                    {
                        // Callbacks may already have stamped an end time. This only fills it in
                        // when they did not, so a callback's earlier time is kept.
                        if (!qr.EndTime.HasValue)
                            qr.SetEndTime();

                        // Database name and access token are copied from the connection so the
                        // result records where it ran.
                        qr.PoolEntry = connection.Database;
                        qr.SessionId = connection.AccessToken?.ToString();

                        // Detailed logging adds the elapsed milliseconds, Normal logs only the
                        // query name, and lower levels log nothing on success.
                        if (logOn && detail >= QueryLogDetail.Detailed)
                            DebugTerminal.Log(TerminalLevel.Info, "MesQuery", $"END {qr.Name} ms={qr.GetMs}");
                        else if (logOn && detail >= QueryLogDetail.Normal)
                            DebugTerminal.Log(TerminalLevel.Info, "MesQuery", $"END {qr.Name}");
                    }
                    else
                    {
                        if (logOn && detail >= QueryLogDetail.Detailed)
                            DebugTerminal.Log(TerminalLevel.Info, "MesQuery", $"END {name} (non-QueryResult)");
                        else if (logOn && detail >= QueryLogDetail.Normal)
                            DebugTerminal.Log(TerminalLevel.Info, "MesQuery", $"END {name}");
                    }

                    return result;
                }
            }
            catch (OracleException oex)
            {
                // Only OracleException is logged here, at Error level, whatever the logging
                // switches say. Other exceptions pass through unlogged, and both kinds still
                // release the slot.
                DebugTerminal.Log(TerminalLevel.Error, "MesQuery", $"FAIL {name}", oex);
                throw;
            }
            finally
            {
                // Runs on success, failure and cancellation after the wait, so each acquired slot
                // is returned exactly once.
                _mesQueryLock.Release();
            }
        }

        /// <summary>
        /// Same flow as ExecuteMesQuery but for the SQL Server source. It takes no name, sets no
        /// Oracle fetch options, and logs under "PaQuery".
        /// </summary>
        public async Task<T> ExecuteProductAnalyseQuery<T>(Func<System.Data.SqlClient.SqlCommand, Task<T>> queryFunc, string sql)
        {
            await _productAnalyseQueryLock.WaitAsync(GlobalToken);

            var logOn = QueryLogging.PaOn;
            var detail = QueryLogging.PaDetail;
            // Fixed name, so every product-analysis query logs as "ProductAnalyse" until a
            // QueryResult supplies its own Name.
            var name = "ProductAnalyse";

            try
            {
                if (logOn && detail >= QueryLogDetail.Verbose)
                    DebugTerminal.Log(TerminalLevel.Debug, "PaQuery", $"SQL {name}: {QueryLogging.TrimSql(sql)}");

                var connection = await ProductAnalyseDataBaseClient.GetConnection(true, false);
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = sql;

                    var result = await queryFunc(cmd);

                    if (result is QueryResult qr)
                    {
                        if (!qr.EndTime.HasValue)
                            qr.SetEndTime();

                        // The token is assigned without ToString, unlike the MES path.
                        qr.SessionId = connection.AccessToken;
                        qr.PoolEntry = connection.Database;

                        // The elapsed time is formatted with one decimal, e.g. 12.34 ms prints as
                        // "ms=12.3".
                        if (logOn && detail >= QueryLogDetail.Detailed)
                            DebugTerminal.Log(TerminalLevel.Info, "PaQuery", $"END {qr.Name} ms={qr.GetMs:0.0}");
                        else if (logOn && detail >= QueryLogDetail.Normal)
                            DebugTerminal.Log(TerminalLevel.Info, "PaQuery", $"END {qr.Name}");
                    }
                    else
                    {
                        if (logOn && detail >= QueryLogDetail.Detailed)
                            DebugTerminal.Log(TerminalLevel.Info, "PaQuery", $"END {name} (non-QueryResult)");
                        else if (logOn && detail >= QueryLogDetail.Normal)
                            DebugTerminal.Log(TerminalLevel.Info, "PaQuery", $"END {name}");
                    }

                    return result;
                }
            }
            catch (System.Data.SqlClient.SqlException qex)
            {
                // Only SqlException is logged before rethrowing. Other exceptions reach the caller
                // unlogged by this method.
                DebugTerminal.Log(TerminalLevel.Error, "PaQuery", $"FAIL {name}", qex);
                throw;
            }
            finally
            {
                _productAnalyseQueryLock.Release();
            }
        }

        /// <summary>
        /// Looks up the unit recorded as input for the given unit. The result's RawValue stays
        /// unset when no row matches.
        /// </summary>
        public async Task<StringResult> GetBeforeUnitId(string unitId)
        {
            // throws: true is passed to QuerySelector here, outside the try, so a lookup failure
            // reaches the caller without this method's logging or IgnoreThrow handling.
            var qry = QuerySelector.Get("DefaultQueries", "BeforeUnitId",
            new Dictionary<string, string>()
            {
                { ":unitId", unitId }
            }, throws: true);
            var rtn = new StringResult() { Name = "Before UnitId query" };
            try
            {
                // An OracleException is logged once by the wrapper and again by the catch below.
                return await ExecuteMesQuery(async (cmd) =>
                   {
                       using var reader = await cmd.ExecuteReaderAsync(GlobalToken);
                       // Only the first row is read, and any further rows are ignored.
                       if (await reader.ReadAsync(GlobalToken))
                       {
                           rtn.RawValue = reader["UNIT_ID_IN"];
                       }
                       rtn.SetEndTime();
                       return rtn;
                   }, qry);
            }
            catch (Exception e)
            {
                DebugTerminal.Log(TerminalLevel.Error, "MES", nameof(GetBeforeUnitId), e);
                // With IgnoreThrow set, callers get null rather than an exception and must check
                // for it.
                if (DebugTerminal.IgnoreThrow)
                    return null;
                throw;
            }
        }

        /// <summary>
        /// Same pattern as GetBeforeUnitId, reading UNIT_ID_OUT, but the query lookup is inside the
        /// try, so its failures are also logged and can become null.
        /// </summary>
        public async Task<StringResult> GetAfterUnitId(string unitId, string beforeUnitId = null)
        {
            try
            {
                // Blank input is normalised so that null, "" and "   " all reach the query as the
                // empty string.
                if (string.IsNullOrWhiteSpace(beforeUnitId))
                    beforeUnitId = null;
                var qry = QuerySelector.Get("DefaultQueries", "AfterUnitId", new()
                {
                    { ":unitId", unitId },
                    { ":beforeId", beforeUnitId ?? string.Empty }
                }, throws: true);
                var rtn = new StringResult() { Name = "After UnitId query" };

                // The callback reads at most one row, and RawValue stays unset when none is
                // returned.
                return await ExecuteMesQuery(async (cmd) =>
                {
                    using var reader = await cmd.ExecuteReaderAsync(GlobalToken);
                    if (await reader.ReadAsync(GlobalToken))
                    {
                        rtn.RawValue = reader["UNIT_ID_OUT"];
                    }
                    rtn.SetEndTime();
                    return rtn;
                }, qry);
            }
            catch (Exception e)
            {
                DebugTerminal.Log(TerminalLevel.Error, "MES", nameof(GetAfterUnitId), e);
                if (DebugTerminal.IgnoreThrow)
                    return null;
                throw;
            }
        }

        /// <summary>
        /// Returns one WipInfo per row, in reader order. An empty result gives an empty Values
        /// list, not null.
        /// </summary>
        public async Task<ArrayResult<WipInfo>> GetWipInfo(string unitId)
        {
            var qry = QuerySelector.Get("DefaultQueries", "WipInfo", new()
            {
                { ":unitId", unitId }
            }, throws: true);
            // The array's own end time is not stamped in the callback, so ExecuteMesQuery sets it
            // when the result is a QueryResult.
            var rtn = new ArrayResult<WipInfo>() { Name = "WipInfo query" };
            try
            {
                return await ExecuteMesQuery(async (cmd) =>
                {
                    using var reader = await cmd.ExecuteReaderAsync(GlobalToken);
                    while (await reader.ReadAsync(GlobalToken))
                    {
                        var sub = new WipInfo() { Name = "WipInfo" };
                        sub.Order = reader["ORDER_INFO"].ToString();
                        // Nullable date columns are checked with IsDBNull first because
                        // GetDateTime throws on a database null. Text columns instead rely on
                        // DBNull.ToString() returning an empty string.
                        sub.OrderTerminated = reader.IsDBNull(reader.GetOrdinal("ORDER_TERM")) ? null : reader.GetDateTime(reader.GetOrdinal("ORDER_TERM"));
                        sub.UnitId = reader["UNIT_ID"].ToString();
                        sub.LockId = reader["LOCK_ID"].ToString();
                        sub.SubsetId = reader["SUBSET_ID"].ToString();
                        sub.Process = reader["PROCESS"].ToString();
                        sub.UnitIdType = reader["ID_TYPE"].ToString();
                        sub.Material = reader["MATERIAL"].ToString();
                        sub.Equipment = reader["EQUIPMENT"].ToString();
                        sub.Station = reader["STATION"].ToString();
                        sub.StationDescription = reader["DESC_SHORT"].ToString();
                        // The four state columns are passed as strings to
                        // Converters.ResArrayToUnitState, which combines them into a single state.
                        sub.Result = Converters.ResArrayToUnitState(reader["CHECKIN"].ToString(), reader["FAIL"].ToString(), reader["YIELD"].ToString(), reader["LOSS"].ToString());
                        sub.Created = reader.IsDBNull(reader.GetOrdinal("CREATED")) ? null : reader.GetDateTime(reader.GetOrdinal("CREATED"));
                        sub.Updated = reader.IsDBNull(reader.GetOrdinal("UPDATED")) ? null : reader.GetDateTime(reader.GetOrdinal("UPDATED"));
                        sub.OrderLockId = reader["ORDER_LOCK_DESC"].ToString();
                        // The comparison is exact and case-sensitive, so "true" or "True" gives
                        // false, and so does a null, which becomes "".
                        sub.IsHistory = reader["IS_HISTORY"].ToString() == "TRUE";

                        // Lock details are built only for a real lock id. For example, "" or "0"
                        // leaves LockInfo unset, while "17" fills it from the LOCK_ columns of the
                        // same row.
                        if (!string.IsNullOrWhiteSpace(sub.LockId) && sub.LockId != "0")
                        {
                            sub.LockInfo = new LockInfoShort()
                            {
                                Name = "Order LockInfo",
                                Id = sub.LockId,
                                StepId = reader["LOCK_STEP_ID"].ToString(),
                                Operator = reader["LOCK_OPERATOR"].ToString(),
                                Created = reader.IsDBNull(reader.GetOrdinal("LOCK_CREATED")) ? null : reader.GetDateTime(reader.GetOrdinal("LOCK_CREATED")),
                                Comment = reader["LOCK_COMMENT"].ToString(),
                            };
                            // Each nested and row object gets its own end time as it is built,
                            // before the next row is read.
                            sub.LockInfo.SetEndTime();
                        }

                        sub.SetEndTime();
                        rtn.Values.Add(sub);
                    }
                    return rtn;
                }, qry);
            }
            catch (Exception e)
            {
                // The error goes through Send with only the message, so it skips the Error-level
                // Log call that the unit-id methods make.
                DebugTerminal.Send($"QueryException : {e.Message}");
                if (DebugTerminal.IgnoreThrow)
                    return null;
                throw;
            }
        }

        /// <summary>
        /// Reads full lock details for one lock id. When no row matches, the returned LockInfo has
        /// only its Name set.
        /// </summary>
        public async Task<LockInfo> GetWipLockInfo(string lockId)
        {
            var qry = QuerySelector.Get("DefaultQueries", "WipLockInfo", new()
            {
                { ":lockId", lockId }
            }, throws: true);
            // Created before the query runs, so the same instance is returned whether or not a row
            // was found.
            var rtn = new LockInfo() { Name = "LockInfo query" };
            try
            {
                return await ExecuteMesQuery(async (cmd) =>
                {
                    using var reader = await cmd.ExecuteReaderAsync(GlobalToken);
                    // Only the first matching row is used.
                    if (await reader.ReadAsync(GlobalToken))
                    {
                        rtn.Order = reader["JOB"].ToString();
                        rtn.LockId = reader["LOCK_DESCRIPT"].ToString();
                        rtn.LockOperator = reader["OPERATOR"].ToString();
                        rtn.LockComment = reader["USER_COMMENT"].ToString();
                        rtn.LockFrom = reader["UNIT_ID_IN"].ToString();
                        rtn.LockCreated = reader.IsDBNull(reader.GetOrdinal("CREATED")) ? null : reader.GetDateTime(reader.GetOrdinal("CREATED"));
                        rtn.LockDeleted = reader.IsDBNull(reader.GetOrdinal("DELETED")) ? null : reader.GetDateTime(reader.GetOrdinal("DELETED"));
                        rtn.UnlockOperator = reader["UNLOCK_OPERATOR"].ToString();
                        rtn.UnlockComment = reader["UNLOCK_USER_COMMENT"].ToString();
                        // The end time is stamped only when a row was read. Otherwise
                        // ExecuteMesQuery stamps it after the callback returns.
                        rtn.SetEndTime();
                    }
                    return rtn;
                }, qry);
            }
            catch (Exception e)
            {
                // Errors from the lookup above happen outside this try and are not caught here.
                DebugTerminal.Send($"QueryException : {e.Message}");
                if (DebugTerminal.IgnoreThrow)
                    return null;
                throw;
            }
        }

        /// <summary>
        /// Returns one EvaInfo per run row, in reader order, with an empty Values list when nothing
        /// matches.
        /// </summary>
        public async Task<ArrayResult<EvaInfo>> GetEvaInfo(string unitId)
        {
            var qry = QuerySelector.Get("DefaultQueries", "EvaInfo", new()
            {
                { ":unitId", unitId }
            }, throws: true);
            var rtn = new ArrayResult<EvaInfo>() { Name = "EvaInfo query array" };

            try
            {
                return await ExecuteMesQuery(async (cmd) =>
                   {
                       using var reader = await cmd.ExecuteReaderAsync(GlobalToken);
                       // Each row's end time is set as it is added, and the array's end time once
                       // after the last row, so the wrapper leaves it unchanged.
                       while (await reader.ReadAsync(GlobalToken))
                       {
                           var subRow = new EvaInfo() { Name = "EvaInfo" };
                           subRow.UnitId = reader["RUNID"].ToString();
                           subRow.RunDate = reader.IsDBNull(reader.GetOrdinal("RUN_DATE")) ? null : reader.GetDateTime(reader.GetOrdinal("RUN_DATE"));
                           subRow.UnitIdType = reader["ID_TYPE"].ToString();
                           subRow.Material = reader["MATERIAL"].ToString();
                           // RESULT is passed to Converters.StringToUnitResult as text. A null
                           // column arrives there as "".
                           subRow.Result = Converters.StringToUnitResult(reader["RESULT"].ToString());
                           subRow.TestPlan = reader["TESTPLAN"].ToString();
                           subRow.TestPlanVersion = reader["TESTPLAN_VERSION"].ToString();
                           subRow.Station = reader["STATION"].ToString();
                           subRow.TestSoftware = reader["TSW"].ToString();
                           subRow.TestSoftwareVersion = reader["TSW_VERSION"].ToString();
                           subRow.TestSoftwareType = reader["TSW_TYPE"].ToString();
                           subRow.Order = reader["JOB"].ToString();
                           subRow.RunKey = reader["KEY"].ToString();
                           subRow.RunSeq = reader["SEQ"].ToString();
                           subRow.SetEndTime();
                           rtn.Values.Add(subRow);
                       }
                       rtn.SetEndTime();
                       return rtn;
                   }, qry);
            }
            catch (Exception e)
            {
                DebugTerminal.Send($"QueryException : {e.Message}");
                if (DebugTerminal.IgnoreThrow)
                    return null;
                throw;
            }
        }

        /// <summary>
        /// Same mapping as GetEvaInfo but uses the EvaInfoHistory query, whose result set names the
        /// plan version column differently.
        /// </summary>
        public async Task<ArrayResult<EvaInfo>> GetEvaInfoHistory(string unitId)
        {
            var qry = QuerySelector.Get("DefaultQueries", "EvaInfoHistory", new()
            {
                { ":unitId", unitId }
            }, throws: true);
            var rtn = new ArrayResult<EvaInfo>() { Name = "EvaInfoHistory query array" };

            try
            {
                return await ExecuteMesQuery(async (cmd) =>
                {
                    using var reader = await cmd.ExecuteReaderAsync(GlobalToken);
                    while (await reader.ReadAsync(GlobalToken))
                    {
                        var subRow = new EvaInfo() { Name = "EvaInfo" };
                        subRow.UnitId = reader["RUNID"].ToString();
                        subRow.RunDate = reader.IsDBNull(reader.GetOrdinal("RUN_DATE")) ? null : reader.GetDateTime(reader.GetOrdinal("RUN_DATE"));
                        subRow.UnitIdType = reader["ID_TYPE"].ToString();
                        subRow.Material = reader["MATERIAL"].ToString();
                        subRow.Result = Converters.StringToUnitResult(reader["RESULT"].ToString());
                        subRow.TestPlan = reader["TESTPLAN"].ToString();
                        // This query exposes TESTPLAN_VER rather than TESTPLAN_VERSION, and
                        // reading the wrong name would throw IndexOutOfRangeException for every
                        // row.
                        subRow.TestPlanVersion = reader["TESTPLAN_VER"].ToString();
                        subRow.Station = reader["STATION"].ToString();
                        subRow.TestSoftware = reader["TSW"].ToString();
                        subRow.TestSoftwareVersion = reader["TSW_VERSION"].ToString();
                        subRow.TestSoftwareType = reader["TSW_TYPE"].ToString();
                        subRow.Order = reader["JOB"].ToString();
                        subRow.RunKey = reader["KEY"].ToString();
                        subRow.RunSeq = reader["SEQ"].ToString();
                        subRow.SetEndTime();
                        rtn.Values.Add(subRow);
                    }
                    rtn.SetEndTime();
                    return rtn;
                }, qry);
            }
            catch (Exception e)
            {
                // Failures are logged with their message only, then either rethrown or turned into
                // null according to IgnoreThrow.
                DebugTerminal.Send($"QueryException : {e.Message}");
                if (DebugTerminal.IgnoreThrow)
                    return null;
                throw;
            }
        }
    }
}
