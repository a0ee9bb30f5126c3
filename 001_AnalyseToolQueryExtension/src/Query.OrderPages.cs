/*
 * Fetches one page of order data from an Oracle database, together with the total number of rows
 * that match the same filters. Each method turns the optional filters into a WHERE clause and
 * parameter list with BuildWhere and wraps a named base query from QuerySelector in a WITH clause.
 * It then runs a COUNT query, adds offset and page-size parameters, and runs the paged SELECT,
 * mapping each row into a result object. Both queries go through ExecuteMesQuery with a callback
 * that copies the shared parameter list onto the command. Failures are sent to DebugTerminal and
 * are either rethrown or returned as (0, null), depending on IgnoreThrow.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using AnalyseToolQueryExtension.Objects;
using System.Threading;
using System.Threading.Tasks;
using Oracle.ManagedDataAccess.Client;

namespace AnalyseToolQueryExtension
{
    public partial class Query
    {
        /// <summary>
        /// Returns the inventory units of one order, whose value is bound as :jobId, plus the total
        /// count of units that pass the filters. The count comes from a separate query, so it
        /// covers all pages, not just the rows returned.
        /// </summary>
        public async Task<(int count, ArrayResult<OrderInventoryUnit> res)> GetOrderInventoryPageAsync(string order, IEnumerable<QueryFilter> filters = null, QueryPage page = null, QueryOrder orderBy = null)
        {
            List<OracleParameter> ps;
            string whereSql;
            // With no filters the parameter list starts empty and whereSql stays null, which
            // string interpolation renders as nothing, so the SQL has no WHERE clause.
            if (filters == null)
            {
                ps = new List<OracleParameter>();
                whereSql = null;
            }
            else
            {
                (whereSql, ps) = BuildWhere(filters);
            }

            var baseSql = QuerySelector.Get("DefaultQueries", "OrderInventoryInfo");
            // Inserted at the front, ahead of the filter parameters and the paging parameters
            // added later. Order in this list matters if the command binds by position, which is
            // ODP.NET's default.
            ps.Insert(0, new OracleParameter(":jobId", order));

            if (page == null) page = new QueryPage();

            // Uses the same base query and WHERE clause as the page query, so the count matches
            // the rows that paging walks through. It carries no ORDER BY or OFFSET because only
            // the total is needed.
            var countSql = $@"WITH INV AS ( {baseSql} ) SELECT COUNT(1) FROM INV {whereSql}";

            // orderBy is written into the SQL text through its string form. When it is null, no
            // ORDER BY clause is emitted at all.
            var pageSql = $@"WITH INV AS ( {baseSql} ) 
                              SELECT * FROM INV {whereSql} 
                              {(orderBy == null ? "" : $"ORDER BY {orderBy}")} 
                              OFFSET :off ROWS FETCH NEXT :psize ROWS ONLY";

            int? totalCount;
            try
            {
                // This runs before :off and :psize are added, so the count command gets only
                // :jobId and the filter parameters. Each parameter is copied by name and value
                // into a new object, so the objects in ps are never attached to a command and the
                // list can be reused for the page query.
                totalCount = await ExecuteMesQuery(async (cmd) =>
                {
                    // add filter params
                    foreach (var p in ps) cmd.Parameters.Add(new OracleParameter(p.ParameterName, p.Value));

                    // ExecuteScalarAsync returns the COUNT as an object, and Convert.ToInt32 turns
                    // it into an int.
                    return Convert.ToInt32(await cmd.ExecuteScalarAsync(CancellationToken));
                }, countSql);
            }
            catch (Exception e)
            {
                DebugTerminal.Send($"QueryException : {e.Message}");
                // When IgnoreThrow is set, the caller gets a count of 0 and a null result instead
                // of an exception, so callers must check res for null.
                if (DebugTerminal.IgnoreThrow) return (0, null);
                else throw;
            }

            // The offset treats PageIndex as 1-based. For example, PageIndex 3 with PageSize 50
            // gives an offset of (3-1)*50 = 100, so the page holds rows 101 to 150.
            ps.Add(new OracleParameter(":off", (page.PageIndex - 1) * page.PageSize));
            ps.Add(new OracleParameter(":psize", page.PageSize));

            // The result wrapper is created before the query runs; SetEndTime is called on it only
            // after all rows are read.
            var orderList = new ArrayResult<OrderInventoryUnit>()
            {
                Name = "OrderInventoryUnit list query"
            };
            try
            {
                orderList.Values = await ExecuteMesQuery(async (cmd) =>
                {
                    // add filter params
                    foreach (var p in ps) cmd.Parameters.Add(new OracleParameter(p.ParameterName, p.Value));

                    // The reader is disposed when the callback returns, so every row is copied
                    // into the list inside this block.
                    using (var reader = await cmd.ExecuteReaderAsync(CancellationToken))
                    {
                        var oil = new List<OrderInventoryUnit>();

                        while (await reader.ReadAsync(CancellationToken))
                        {
                            // Text columns use ToString, so a database NULL becomes an empty
                            // string. Integer columns go through int.TryParse, so NULL or
                            // non-numeric text becomes null rather than 0. Date columns are
                            // checked with IsDBNull before GetDateTime.
                            var sub = new OrderInventoryUnit()
                            {
                                Name = "OrderInventoryUnit",

                                Job = reader["JOB"].ToString(),
                                Equipment = reader["EQUIPMENT"].ToString(),
                                SubDevice = reader["SUB_DEVICE"].ToString(),

                                UnitId = reader["UNIT_ID_IN"].ToString(),
                                UnitIdType = reader["UNIT_ID_IN_TYPE"].ToString(),

                                ProcessStepId = reader["PROCESS_STEP_ID"].ToString(),
                                ProcessStep = reader["PROCESS_STEP"].ToString(),

                                SubsetId = reader["SUBSET_ID_L"].ToString(),

                                RepeatCounter = int.TryParse(reader["STEP_REPEAT_COUNTER"].ToString(), out var repeatCounter) ? repeatCounter : null,
                                QtyCheckIn = int.TryParse(reader["QTY_CHECKIN"].ToString(), out var qtyCheckIn) ? qtyCheckIn : null,
                                QtyFail = int.TryParse(reader["QTY_FAIL"].ToString(), out var qtyFail) ? qtyFail : null,
                                QtyYield = int.TryParse(reader["QTY_YIELD"].ToString(), out var qtyYield) ? qtyYield : null,
                                QtyLoss = int.TryParse(reader["QTY_LOSS"].ToString(), out var qtyLoss) ? qtyLoss : null,

                                UserStringId = reader["USER_STR_DESCRIPT"].ToString(),
                                LockId = reader["LOCK_DESCRIPT"].ToString(),

                                Created = !reader.IsDBNull(reader.GetOrdinal("CREATED")) ? reader.GetDateTime(reader.GetOrdinal("CREATED")) : null,
                                Updated = !reader.IsDBNull(reader.GetOrdinal("UPDATED")) ? reader.GetDateTime(reader.GetOrdinal("UPDATED")) : null,
                            };

                            // Lock details are built only when LockId is non-blank and not "0".
                            // Otherwise LockInfo stays unset and the LOCK_* columns are not read
                            // for that row.
                            if (!string.IsNullOrWhiteSpace(sub.LockId) && sub.LockId != "0")
                            {
                                sub.LockInfo = new LockInfoShort()
                                {
                                    Name = "Unit LockInfo",
                                    Id = sub.LockId,
                                    StepId = reader["LOCK_STEP_ID"].ToString(),
                                    Operator = reader["LOCK_OPERATOR"].ToString(),
                                    Comment = reader["LOCK_COMMENT"].ToString(),
                                    Created = !reader.IsDBNull(reader.GetOrdinal("LOCK_CREATED")) ? reader.GetDateTime(reader.GetOrdinal("LOCK_CREATED")) : null,
                                };
                                // The nested lock object gets its own SetEndTime call after its
                                // fields are filled, separate from the unit's own call below.
                                sub.LockInfo.SetEndTime();
                            }

                            sub.SetEndTime();
                            oil.Add(sub);
                        }

                        return oil;
                    }
                }, pageSql);
            }
            catch (Exception e)
            {
                DebugTerminal.Send($"QueryException : {e.Message}");
                if (DebugTerminal.IgnoreThrow) return (0, null);
                else throw;
            }

            orderList.SetEndTime();
            // totalCount falls back to 0 if it has no value.
            return (totalCount ?? 0, orderList);
        }
        /// <summary>
        /// Works like the inventory method but takes no order value, so no :jobId is bound. The
        /// locator chooses which stored base query supplies the rows.
        /// </summary>
        public async Task<(int count, ArrayResult<OrderInfo> res)> GetOrderInfoPageAsync(IEnumerable<QueryFilter> filters = null, QueryPage page = null, QueryOrder orderBy = null, QueryLocator locator = QueryLocator.All)
        {
            List<OracleParameter> ps;
            string whereSql;
            if (filters == null)
            {
                ps = new List<OracleParameter>();
                whereSql = null;
            }
            else
            {
                (whereSql, ps) = BuildWhere(filters);
            }

            string baseSql;
            // Online and History each pick their own base query. None, All and any other enum
            // value fall through to OrderInfoBaseJoin.
            switch (locator)
            {
                case QueryLocator.Online:
                    baseSql = QuerySelector.Get("DefaultQueries", "OrderInfoOnline");
                    break;
                case QueryLocator.History:
                    baseSql = QuerySelector.Get("DefaultQueries", "OrderInfoHistory");
                    break;
                case QueryLocator.None:
                case QueryLocator.All:
                default:
                    baseSql = QuerySelector.Get("DefaultQueries", "OrderInfoBaseJoin");
                    break;
            }

            if (page == null) page = new QueryPage();

            // The CTE is named JOBS here, so filter and orderBy column references must match the
            // columns of whichever base query the locator selected.
            var countSql = $@"WITH JOBS AS ( {baseSql} ) SELECT COUNT(1) FROM JOBS {whereSql}";

            var pageSql = $@"WITH JOBS AS ( {baseSql} ) 
                              SELECT * FROM JOBS {whereSql} 
                              {(orderBy == null ? "" : $"ORDER BY {orderBy}")} 
                              OFFSET :off ROWS FETCH NEXT :psize ROWS ONLY";

            int? totalCount;
            try
            {
                // As in the inventory method, this count runs with only the filter parameters,
                // before the paging parameters are appended.
                totalCount = await ExecuteMesQuery(async (cmd) =>
                {
                    // add filter params
                    foreach (var p in ps) cmd.Parameters.Add(new OracleParameter(p.ParameterName, p.Value));

                    return Convert.ToInt32(await cmd.ExecuteScalarAsync(CancellationToken));
                }, countSql);
            }
            catch (Exception e)
            {
                DebugTerminal.Send($"QueryException : {e.Message}");
                if (DebugTerminal.IgnoreThrow) return (0, null);
                else throw;
            }

            // Same 1-based offset rule: PageIndex 1 with PageSize 20 gives an offset of 0 and
            // returns rows 1 to 20.
            ps.Add(new OracleParameter(":off", (page.PageIndex - 1) * page.PageSize));
            ps.Add(new OracleParameter(":psize", page.PageSize));

            var orderList = new ArrayResult<OrderInfo>()
            {
                Name = "OrderInfo list query"
            };
            try
            {
                orderList.Values = await ExecuteMesQuery(async (cmd) =>
                {
                    // add filter params
                    foreach (var p in ps) cmd.Parameters.Add(new OracleParameter(p.ParameterName, p.Value));

                    using (var reader = await cmd.ExecuteReaderAsync(CancellationToken))
                    {
                        var oil = new List<OrderInfo>();

                        while (await reader.ReadAsync(CancellationToken))
                        {
                            // Both flags are strict. PPlanComplete is true only for the exact text
                            // "Y". IsHistory uses bool.TryParse, so only "True" or "False" text,
                            // in any letter case, parses; a column value such as "Y" or "1" fails
                            // to parse and yields false.
                            var rtn = new OrderInfo
                            {
                                Job = reader["JOB"].ToString(),

                                JobType = reader["JOB_TYPE"].ToString(),
                                OrderNumber = reader["ORDER_NUMBER"].ToString(),

                                Material = reader["PRODUCT_DEFINITION"].ToString(),
                                MaterialType = reader["PRODUCT_TYPE"].ToString(),
                                MaterialGroup = reader["PRODUCT_GROUP"].ToString(),
                                MaterialVersion = reader["PRODUCT_VERSION"].ToString(),

                                PPlan = reader["PPLAN_NAME"].ToString(),
                                PPlanVersion = reader["PPLAN_VERSION"].ToString(),
                                PPlanReleased = !reader.IsDBNull(reader.GetOrdinal("PPLAN_RELEASED")) ? reader.GetDateTime(reader.GetOrdinal("PPLAN_RELEASED")) : null,
                                PPlanComplete = reader["PPLAN_COMPLETE"].ToString() == "Y",

                                HistoryUpdated = !reader.IsDBNull(reader.GetOrdinal("HISTORY_UPDATED")) ? reader.GetDateTime(reader.GetOrdinal("HISTORY_UPDATED")) : null,
                                Terminated = !reader.IsDBNull(reader.GetOrdinal("TERMINATED")) ? reader.GetDateTime(reader.GetOrdinal("TERMINATED")) : null,

                                ProductionArea = reader["PRODUCTION_AREA"].ToString(),
                                Priority = reader["PRIORITY"].ToString(),
                                UserComment = reader["USER_COMMENT"].ToString(),
                                CreationComplete = !reader.IsDBNull(reader.GetOrdinal("CREATION_COMPLETE")) ? reader.GetDateTime(reader.GetOrdinal("CREATION_COMPLETE")) : null,

                                TargetStart = !reader.IsDBNull(reader.GetOrdinal("TARGET_START")) ? reader.GetDateTime(reader.GetOrdinal("TARGET_START")) : null,
                                TargetEnd = !reader.IsDBNull(reader.GetOrdinal("TARGET_END")) ? reader.GetDateTime(reader.GetOrdinal("TARGET_END")) : null,
                                ProcessStart = !reader.IsDBNull(reader.GetOrdinal("PROCESS_START")) ? reader.GetDateTime(reader.GetOrdinal("PROCESS_START")) : null,
                                ProcessEnd = !reader.IsDBNull(reader.GetOrdinal("PROCESS_END")) ? reader.GetDateTime(reader.GetOrdinal("PROCESS_END")) : null,

                                QtyTotal = int.TryParse(reader["QTY_TOTAL"].ToString(), out var qtyTotal) ? qtyTotal : null,
                                QtyStarted = int.TryParse(reader["QTY_STARTED"].ToString(), out var qtyStarted) ? qtyStarted : null,
                                QtyYield = int.TryParse(reader["QTY_YIELD"].ToString(), out var qtyYield) ? qtyYield : null,
                                QtyLoss = int.TryParse(reader["QTY_LOSS"].ToString(), out var qtyLoss) ? qtyLoss : null,
                                QtyRemoved = int.TryParse(reader["QTY_REMOVED"].ToString(), out var qtyRemoved) ? qtyRemoved : null,
                                QtyReceived = int.TryParse(reader["QTY_RECEIVED"].ToString(), out var qtyReceived) ? qtyReceived : null,
                                QtyYieldTotal = int.TryParse(reader["QTY_YIELD_TOTAL"].ToString(), out var qtyYieldTotal) ? qtyYieldTotal : null,
                                QtyYieldTarget = int.TryParse(reader["QTY_YIELD_TARGET"].ToString(), out var qtyYieldTarget) ? qtyYieldTarget : null,

                                LockId = reader["LOCK_DESCRIPT"].ToString(),

                                Created = !reader.IsDBNull(reader.GetOrdinal("CREATED")) ? reader.GetDateTime(reader.GetOrdinal("CREATED")) : null,
                                Updated = !reader.IsDBNull(reader.GetOrdinal("UPDATED")) ? reader.GetDateTime(reader.GetOrdinal("UPDATED")) : null,
                                IsHistory = bool.TryParse(reader["IS_HISTORY"].ToString(), out var isHistory) && isHistory,
                            };

                            // SetEndTime is called on each row object after all its fields are set
                            // and before it is added to the list.
                            rtn.SetEndTime();

                            oil.Add(rtn);
                        }

                        return oil;
                    }
                }, pageSql);
            }
            catch (Exception e)
            {
                DebugTerminal.Send($"QueryException : {e.Message}");
                // Either query failing returns (0, null) under IgnoreThrow, so a failed page query
                // also discards a count that had already succeeded.
                if (DebugTerminal.IgnoreThrow) return (0, null);
                else throw;
            }

            orderList.SetEndTime();
            // The count is the total across all pages, while orderList holds at most PageSize
            // rows.
            return (totalCount ?? 0, orderList);
        }
    }
}
