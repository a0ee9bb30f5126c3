/*
 * Runs order-related lookups against the MES database (Oracle) and, for bill-of-material data, a
 * SQL Server database. Every public method follows the same shape: it asks QuerySelector for the
 * query text with its placeholders filled in, creates an empty result object, and passes a reader
 * callback plus the text to ExecuteMesQuery or ExecuteProductAnalyseQuery. The callback turns each
 * row into a typed object, calls SetEndTime on each one and then on the container, and returns the
 * container. On failure the message goes to DebugTerminal, and the method then returns null or
 * rethrows depending on DebugTerminal.IgnoreThrow. GetOrderInventory calls GetResultCount before
 * its main query to fill InitialCount.
 */
using Oracle.ManagedDataAccess.Client;

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;

using AnalyseToolQueryExtension.Objects;

namespace AnalyseToolQueryExtension
{
    public partial class Query
    {
        #region ORDER INFO
        /// <summary>
        /// Returns every integration row for one job. An empty result set gives a container with no
        /// values, not null.
        /// </summary>
        public async Task<ArrayResult<OrderIntegration>> GetOrderAllIntegrations(string order)
        {
            // The order string is substituted for ":jobId" exactly as given, without ToSqlLiteral
            // quoting.
            string qry = QuerySelector.Get("DefaultQueries", "OrderAllIntegrations", new Dictionary<string, string>
            {
                { ":jobId", order }
            });

            var rtn = new ArrayResult<OrderIntegration> { Name = "OrderAllIntegrations query" };

            try
            {
                // The value the callback returns is what this method returns. Exceptions from
                // inside the callback, including cancellation through GlobalToken, reach the catch
                // below.
                return await ExecuteMesQuery(async (OracleCommand cmd) =>
                {
                    // The using declaration disposes the reader when the callback returns, after
                    // rtn has been filled. GlobalToken is passed here and to ReadAsync so a
                    // cancellation can stop the read part-way.
                    using var reader = await cmd.ExecuteReaderAsync(GlobalToken);

                    while (await reader.ReadAsync(GlobalToken))
                    {
                        var sub = new OrderIntegration { Name = "OrderIntegration" };
                        sub.Job = reader["JOB"].ToString();
                        sub.ProcessStep = reader["PROCESS_STEP"].ToString();
                        sub.ProcessStepId = reader["PROCESS_STEP_ID"].ToString();
                        sub.Material = reader["PART_NUMBER"].ToString();
                        sub.MaterialType = reader["PART_TYPE"].ToString();
                        sub.MaterialGroup = reader["PART_GROUP"].ToString();
                        sub.MaterialName = reader["PART_NAME"].ToString();
                        // A DBNull quantity becomes an empty string, which fails to parse and
                        // gives 0, as does any non-numeric text. Parsing uses the current culture,
                        // so with a comma decimal separator the text "1.5" does not parse as one
                        // and a half.
                        sub.Qty = double.TryParse(reader["PART_QTY_DOUBLE"].ToString(), out var q) ? q : 0;
                        // Called only after all fields are set, so each row is stamped when its
                        // mapping is complete.
                        sub.SetEndTime();

                        rtn.Values.Add(sub);
                    }

                    rtn.SetEndTime();
                    return rtn;

                }, qry);
            }
            catch (Exception e)
            {
                // Only the message is logged, not the stack trace. With IgnoreThrow set, callers
                // get null instead of an empty container and must check for both.
                DebugTerminal.Send($"QueryException : {e.Message}");
                if (DebugTerminal.IgnoreThrow) return null; else throw;
            }
        }

        /// <summary>
        /// Uses the same row mapping as GetOrderAllIntegrations, but the query is narrowed by step
        /// name and step id as well as the job.
        /// </summary>
        public async Task<ArrayResult<OrderIntegration>> GetOrderStepIntegrations(string order, string step, string stepId)
        {
            string qry = QuerySelector.Get("DefaultQueries", "OrderStepIntegrations", new Dictionary<string, string>
            {
                { ":jobId", order },
                { ":stepName", step },
                { ":stepId", stepId }
            });

            var rtn = new ArrayResult<OrderIntegration> { Name = "OrderStepIntegrations query" };

            try
            {
                return await ExecuteMesQuery(async (OracleCommand cmd) =>
                {
                    using var reader = await cmd.ExecuteReaderAsync(GlobalToken);

                    while (await reader.ReadAsync(GlobalToken))
                    {
                        var sub = new OrderIntegration { Name = "OrderIntegration" };
                        sub.Job = reader["JOB"].ToString();
                        sub.ProcessStep = reader["PROCESS_STEP"].ToString();
                        sub.ProcessStepId = reader["PROCESS_STEP_ID"].ToString();
                        sub.Material = reader["PART_NUMBER"].ToString();
                        sub.MaterialType = reader["PART_TYPE"].ToString();
                        sub.MaterialGroup = reader["PART_GROUP"].ToString();
                        sub.MaterialName = reader["PART_NAME"].ToString();
                        sub.Qty = double.TryParse(reader["PART_QTY_DOUBLE"].ToString(), out var q) ? q : 0;
                        sub.SetEndTime();

                        rtn.Values.Add(sub);
                    }

                    rtn.SetEndTime();
                    return rtn;

                }, qry);
            }
            catch (Exception e)
            {
                DebugTerminal.Send($"QueryException : {e.Message}");
                if (DebugTerminal.IgnoreThrow) return null; else throw;
            }
        }

        /// <summary>
        /// Returns the transaction log entries for one job, in the order the query text gives them.
        /// </summary>
        public async Task<ArrayResult<OrderLog>> GetOrderLog(string order)
        {
            string qry = QuerySelector.Get("DefaultQueries", "OrderLog", new Dictionary<string, string>
            {
                { ":jobId", order }
            });

            var rtn = new ArrayResult<OrderLog> { Name = "OrderLog query" };

            try
            {
                return await ExecuteMesQuery(async (OracleCommand cmd) =>
                {
                    using var reader = await cmd.ExecuteReaderAsync(GlobalToken);

                    while (await reader.ReadAsync(GlobalToken))
                    {
                        var sub = new OrderLog { Name = "OrderLog" };
                        sub.Job = reader["JOB"].ToString();
                        sub.Transaction = reader["TRANSACTION_TYPE"].ToString();
                        sub.Comment = reader["USER_COMMENT"].ToString();
                        sub.Operator = reader["OPERATOR"].ToString();

                        // GetDateTime would throw on a NULL column, so the ordinal is checked
                        // first and a missing timestamp becomes null.
                        sub.Created = reader.IsDBNull(reader.GetOrdinal("CREATED"))
                            ? null : reader.GetDateTime(reader.GetOrdinal("CREATED"));

                        sub.Log = reader["LOG_TEXT"].ToString();
                        sub.SetEndTime();

                        rtn.Values.Add(sub);
                    }

                    rtn.SetEndTime();
                    return rtn;

                }, qry);
            }
            catch (Exception e)
            {
                DebugTerminal.Send($"QueryException : {e.Message}");
                if (DebugTerminal.IgnoreThrow) return null; else throw;
            }
        }

        /// <summary>
        /// Looks up integrations by material rather than by job, through the SQL Server connection.
        /// The result rows have no job column, so Job and ProcessStepId stay unset on each
        /// OrderIntegration.
        /// </summary>
        public async Task<ArrayResult<OrderIntegration>> GetOrderBomIntegrations(string material)
        {
            string qry = QuerySelector.Get("DefaultQueries", "OrderBomIntegrations", new Dictionary<string, string>
            {
                { ":material", material }
            });

            var rtn = new ArrayResult<OrderIntegration> { Name = "OrderAllIntegrations query" };

            try
            {
                // Takes a SqlCommand instead of an OracleCommand; the reader loop is otherwise the
                // same as in the MES methods.
                return await ExecuteProductAnalyseQuery(async (SqlCommand cmd) =>
                {
                    using var reader = await cmd.ExecuteReaderAsync(GlobalToken);

                    while (await reader.ReadAsync(GlobalToken))
                    {
                        var sub = new OrderIntegration { Name = "OrderIntegration" };
                        sub.ProcessStep = reader["PROCESS_STEP"].ToString();
                        sub.Material = reader["PART_NUMBER"].ToString();
                        sub.MaterialType = reader["PART_TYPE"].ToString();
                        sub.MaterialGroup = reader["PART_GROUP"].ToString();
                        sub.MaterialName = reader["PART_NAME"].ToString();
                        sub.Qty = double.TryParse(reader["PART_QTY_DOUBLE"].ToString(), out var q) ? q : 0;
                        sub.SetEndTime();

                        rtn.Values.Add(sub);
                    }

                    rtn.SetEndTime();
                    return rtn;

                }, qry);
            }
            catch (Exception e)
            {
                DebugTerminal.Send($"QueryException : {e.Message}");
                if (DebugTerminal.IgnoreThrow) return null; else throw;
            }
        }
        #endregion ORDER INFO

        #region ORDER INVENTORY
        /// <summary>
        /// Returns the inventory units of a job, either all at once or one page at a time.
        /// InitialCount carries the total from a separate count query, so callers can size
        /// pagination even when only one page is returned.
        /// </summary>
        public async Task<ArrayResult<OrderInventoryUnit>> GetOrderInventory(string order, QuerySettings settings = null)
        {
            // Unlike the order-info methods, the job id is inlined as a quoted literal. The sort
            // column defaults to CREATED when settings or its OrderBy is null.
            string qry = QuerySelector.Get("DefaultQueries", "OrderInventoryInfo", new Dictionary<string, string>
            {
                { ":jobId", ToSqlLiteral(order) },
                { ":order", settings?.OrderBy ?? "CREATED" }
            }, false);

            // A null settings makes the comparison false, so the unpaged query stays in effect.
            // Only a positive ResultCount switches to the paged query.
            if (settings?.ResultCount > 0)
            {
                // CustomWhere is appended after the quoted job literal inside the same
                // substitution. The page is clamped so that 0 or a negative value requests page 1;
                // for example Page 0 with ResultCount 50 gives pageNumber 1 and pageSize 50.
                qry = QuerySelector.Get("DefaultQueries", "OrderInventoryInfoTest", new Dictionary<string, string>
                {
                    { ":jobId", $"{ToSqlLiteral(order)} {settings.CustomWhere}" },
                    { ":order", settings?.OrderBy ?? "CREATED" },
                    { ":pageNumber", $"{(settings.Page < 1 ? 1 : settings.Page)}" },
                    { ":pageSize", $"{settings.ResultCount}" }
                }, false);
            }

            // Counts the rows in the same view with the same job literal and custom condition, so
            // the total matches the filter of the page query. This call is made outside the try
            // below. If it rethrows, its error leaves this method after being logged once, by
            // GetResultCount.
            int? qtyRes = await GetResultCount("WIP.V_WIP_SUBSET_JOIN", "JOB", $"{ToSqlLiteral(order)} {settings?.CustomWhere}");

            // A failed or unparseable count gives null, which is stored as 0.
            ArrayResult<OrderInventoryUnit> rtn = new ArrayResult<OrderInventoryUnit> { Name = "Order inventory info query", InitialCount = qtyRes ?? 0 };

            try
            {
                return await ExecuteMesQuery(async (OracleCommand cmd) =>
                {
                    using var reader = await cmd.ExecuteReaderAsync(GlobalToken);

                    while (await reader.ReadAsync(GlobalToken))
                    {
                        var sub = new OrderInventoryUnit { Name = "OrderInventoryUnit" };
                        sub.Job = reader["JOB"].ToString();
                        sub.Equipment = reader["EQUIPMENT"].ToString();
                        sub.SubDevice = reader["SUB_DEVICE"].ToString();
                        sub.UnitId = reader["UNIT_ID_IN"].ToString();
                        sub.UnitIdType = reader["UNIT_ID_IN_TYPE"].ToString();
                        sub.ProcessStepId = reader["PROCESS_STEP_ID"].ToString();
                        sub.ProcessStep = reader["PROCESS_STEP"].ToString();
                        sub.SubsetId = reader["SUBSET_ID_L"].ToString();

                        // Each count column maps to null, not 0, when it is NULL or not an
                        // integer, so a missing count stays distinct from a real zero.
                        sub.RepeatCounter = int.TryParse(reader["STEP_REPEAT_COUNTER"].ToString(), out var repeatCounter)
                            ? repeatCounter : null;

                        sub.QtyCheckIn = int.TryParse(reader["QTY_CHECKIN"].ToString(), out var qtyCheckIn)
                            ? qtyCheckIn : null;

                        sub.QtyFail = int.TryParse(reader["QTY_FAIL"].ToString(), out var qtyFail)
                            ? qtyFail : null;

                        sub.QtyYield = int.TryParse(reader["QTY_YIELD"].ToString(), out var qtyYield)
                            ? qtyYield : null;

                        sub.QtyLoss = int.TryParse(reader["QTY_LOSS"].ToString(), out var qtyLoss)
                            ? qtyLoss : null;

                        sub.UserStringId = reader["USER_STR_DESCRIPT"].ToString();
                        sub.LockId = reader["LOCK_DESCRIPT"].ToString();

                        // The same NULL check as in the other methods applies to both timestamps,
                        // independently of each other.
                        sub.Created = reader.IsDBNull(reader.GetOrdinal("CREATED"))
                            ? null : reader.GetDateTime(reader.GetOrdinal("CREATED"));

                        sub.Updated = reader.IsDBNull(reader.GetOrdinal("UPDATED"))
                            ? null : reader.GetDateTime(reader.GetOrdinal("UPDATED"));

                        // Lock details are read only when a lock id is present and is not "0".
                        // Otherwise the LOCK_ columns are never touched and LockInfo stays unset.
                        if (!string.IsNullOrWhiteSpace(sub.LockId) && sub.LockId != "0")
                        {
                            sub.LockInfo = new LockInfoShort
                            {
                                Name = "Order LockInfo",
                                Id = sub.LockId,
                                StepId = reader["LOCK_STEP_ID"].ToString(),
                                Operator = reader["LOCK_OPERATOR"].ToString(),
                                Comment = reader["LOCK_COMMENT"].ToString(),
                                Created = reader.IsDBNull(reader.GetOrdinal("LOCK_CREATED"))
                                    ? null : reader.GetDateTime(reader.GetOrdinal("LOCK_CREATED"))
                            };

                            sub.LockInfo.SetEndTime();
                        }

                        sub.SetEndTime();
                        rtn.Values.Add(sub);
                    }

                    rtn.SetEndTime();
                    return rtn;

                }, qry);
            }
            catch (Exception e)
            {
                DebugTerminal.Send($"QueryException : {e.Message}");
                if (DebugTerminal.IgnoreThrow) return null; else throw;
            }
        }
        #endregion ORDER INVENTORY

        #region ORDER MATERIAL
        /// <summary>
        /// Returns the material of a job as a single string.
        /// </summary>
        public async Task<StringResult> GetOrderMaterial(string order)
        {
            string qry = QuerySelector.Get("DefaultQueries", "OrderInfo", new Dictionary<string, string>
            {
                { ":jobId", order }
            });

            var rtn = new StringResult { Name = "Order material query" };

            try
            {
                return await ExecuteMesQuery(async (OracleCommand cmd) =>
                {
                    using var reader = await cmd.ExecuteReaderAsync(GlobalToken);

                    // Only the first row is read. With no rows, Value keeps its initial value and
                    // the result is still returned with its end time set.
                    if (await reader.ReadAsync(GlobalToken))
                    {
                        rtn.Value = reader["MATERIAL"].ToString();
                    }

                    rtn.SetEndTime();
                    return rtn;

                }, qry);
            }
            catch (Exception e)
            {
                DebugTerminal.Send($"QueryException : {e.Message}");
                if (DebugTerminal.IgnoreThrow) return null; else throw;
            }
        }
        #endregion ORDER MATERIAL

        #region RESULT COUNTER
        /// <summary>
        /// Returns the row count reported by the counter query, or null when no row comes back or
        /// the first column is not an integer. The table, column and value arguments are placed
        /// into the query text as given, so callers must supply an already quoted value, as
        /// GetOrderInventory does with ToSqlLiteral.
        /// </summary>
        public async Task<int?> GetResultCount(string table, string column, string value)
        {
            int? rtn = null;

            // A null value is replaced by an empty string so the placeholder is still replaced.
            string qtyQry = QuerySelector.Get("DefaultQueries", "ResultCounter", new Dictionary<string, string>
            {
                { ":table", table },
                { ":column", column },
                { ":value", value ?? "" }
            }, false);

            try
            {
                return await ExecuteMesQuery(async (OracleCommand cmd) =>
                {
                    using var reader = await cmd.ExecuteReaderAsync(GlobalToken);

                    if (await reader.ReadAsync(GlobalToken))
                    {
                        // The first column is read by position, so the counter query's column name
                        // does not matter.
                        rtn = int.TryParse(reader[0].ToString(), out int count) ? count : null;
                    }

                    return rtn;

                }, qtyQry);
            }
            catch (Exception e)
            {
                DebugTerminal.Send($"QueryException : {e.Message}");
                if (DebugTerminal.IgnoreThrow) return null; else throw;
            }
        }
        #endregion RESULT COUNTER

        #region WHERE BUILDER
        /// <summary>
        /// Wraps a value in single quotes and doubles any embedded quote; for example O'Brien
        /// becomes 'O''Brien'. A null value becomes an empty quoted literal.
        /// </summary>
        private static string ToSqlLiteral(string value)
        {
            return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
        }

        /// <summary>
        /// Joins filter conditions with AND into one WHERE clause and gathers their
        /// OracleParameters in the same order. A filter group supplies several parameters, a plain
        /// filter supplies one.
        /// </summary>
        private static (string, List<OracleParameter>) BuildWhere(IEnumerable<QueryFilter> filters)
        {
            var clauses = new List<string>();
            var parameters = new List<OracleParameter>();
            int index = 0;

            foreach (var filter in filters)
            {
                // The index is increased before the skip checks, so each filter keeps the number
                // of its position in the list. For example, with three filters where the second
                // yields nothing, the clauses come from indexes 1 and 3.
                index++;

                if (filter is QueryFilterGroup group)
                {
                    var groupWhere = group.GetWhere(index, out _);
                    // A filter is dropped completely when either its clause or its parameters are
                    // null, so no clause is added without its parameters and no parameter without
                    // its clause.
                    if (groupWhere.Item1 == null || groupWhere.Item2 == null)
                    {
                        continue;
                    }

                    clauses.Add(groupWhere.Item1);
                    parameters.AddRange(groupWhere.Item2);
                }
                else
                {
                    var where = filter.GetWhere(index);
                    if (where.Item1 == null || where.Item2 == null)
                    {
                        continue;
                    }

                    clauses.Add(where.Item1);
                    parameters.Add(where.Item2);
                }
            }

            // With no usable filters the clause is an empty string and the parameter list is
            // empty. Otherwise the leading space lets the text be appended directly after a FROM
            // clause.
            return (clauses.Count > 0 ? " WHERE " + string.Join(" AND ", clauses) : string.Empty, parameters);
        }
        #endregion WHERE BUILDER
    }
}
