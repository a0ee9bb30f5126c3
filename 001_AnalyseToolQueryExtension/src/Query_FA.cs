/*
 * Reads manufacturing order data for the FA part of the Query class from an Oracle MES database
 * and maps the rows into result objects. Each method fetches a named query from DefaultQueries
 * through QuerySelector, passing the order number for the ":jobId" placeholder. It then hands the
 * query text and a reader callback to ExecuteMesQuery, passing GlobalToken to every async read.
 * GetOrderInfo maps at most one row into an OrderInfo. GetOrderOperationFlow runs two queries in
 * sequence: the first builds the list of steps and the second attaches successor links to steps
 * already in that list. Exceptions are reported to DebugTerminal and then either rethrown or
 * turned into a null result.
 */
using AnalyseToolQueryExtension.Objects;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;

namespace AnalyseToolQueryExtension
{
    /// <summary>
    /// FA specific query methods
    /// </summary>
    public partial class Query
    {
        /// <summary>
        /// Gets order Info from MES.WIP.V_WIP_JOB_JOIN using sql query OrderInfo from the embedded DefaultQueries.sql.
        /// </summary>
        /// <param name="order">Order number</param>
        /// <returns>new OrderInfo</returns>
        public async Task<OrderInfo> GetOrderInfo(string order)
        {
            // The order value is mapped to the ":jobId" placeholder, so the query text returned
            // here is specific to this order.
            string qry = QuerySelector.Get("DefaultQueries", "OrderInfo",
                    new Dictionary<string, string>() { { ":jobId", order } }, true);

            // The result object is created before the query runs, so when no row matches it is
            // still returned with only Name set and its end time stamped.
            OrderInfo rtn = new OrderInfo() { Name = "OrderInfo query" };

            try
            {
                // ExecuteMesQuery gets the query text and a callback that reads the command's
                // results, and whatever it returns becomes this method's result; the reader is
                // disposed when the callback ends.
                return await ExecuteMesQuery(async cmd =>
                {
                    using OracleDataReader reader = await cmd.ExecuteReaderAsync(GlobalToken);

                    // Only the first row is read; any further rows are ignored, and with no rows
                    // every field keeps its default.
                    if (await reader.ReadAsync(GlobalToken))
                    {
                        // Calling ToString on a DBNull value gives an empty string, so null text
                        // columns become "" rather than null.
                        rtn.Job = reader["JOB"].ToString();
                        rtn.JobType = reader["JOB_TYPE"].ToString();
                        rtn.OrderNumber = reader["ORDER_NUMBER"].ToString();
                        rtn.Material = reader["MATERIAL"].ToString();
                        rtn.MaterialType = reader["MATERIAL_TYPE"].ToString();
                        rtn.MaterialGroup = reader["MATERIAL_GROUP"].ToString();
                        rtn.MaterialVersion = reader["MATERIAL_VERSION"].ToString();
                        rtn.PPlan = reader["PPLAN_NAME"].ToString();
                        rtn.PPlanVersion = reader["PPLAN_VERSION"].ToString();
                        // Date columns are checked with IsDBNull first because GetDateTime throws
                        // on a null value, and a null column becomes a null DateTime? instead.
                        rtn.PPlanReleased = !reader.IsDBNull(reader.GetOrdinal("PPLAN_RELEASED"))
                            ? reader.GetDateTime(reader.GetOrdinal("PPLAN_RELEASED"))
                            : null;
                        // Only the exact text "Y" counts as complete; "y", "N" or a null column
                        // (empty string) all give false.
                        rtn.PPlanComplete = reader["PPLAN_COMPLETE"].ToString() == "Y";
                        rtn.HistoryUpdated = !reader.IsDBNull(reader.GetOrdinal("HISTORY_UPDATED"))
                            ? reader.GetDateTime(reader.GetOrdinal("HISTORY_UPDATED"))
                            : null;
                        rtn.Terminated = !reader.IsDBNull(reader.GetOrdinal("TERMINATED"))
                            ? reader.GetDateTime(reader.GetOrdinal("TERMINATED"))
                            : null;
                        rtn.ProductionArea = reader["PRODUCTION_AREA"].ToString();
                        rtn.Priority = reader["PRIORITY"].ToString();
                        rtn.UserComment = reader["USER_COMMENT"].ToString();
                        rtn.CreationComplete = !reader.IsDBNull(reader.GetOrdinal("CREATION_COMPLETE"))
                            ? reader.GetDateTime(reader.GetOrdinal("CREATION_COMPLETE"))
                            : null;
                        rtn.TargetStart = !reader.IsDBNull(reader.GetOrdinal("TARGET_START"))
                            ? reader.GetDateTime(reader.GetOrdinal("TARGET_START"))
                            : null;
                        rtn.TargetEnd = !reader.IsDBNull(reader.GetOrdinal("TARGET_END"))
                            ? reader.GetDateTime(reader.GetOrdinal("TARGET_END"))
                            : null;
                        rtn.ProcessStart = !reader.IsDBNull(reader.GetOrdinal("PROCESS_START"))
                            ? reader.GetDateTime(reader.GetOrdinal("PROCESS_START"))
                            : null;
                        rtn.ProcessEnd = !reader.IsDBNull(reader.GetOrdinal("PROCESS_END"))
                            ? reader.GetDateTime(reader.GetOrdinal("PROCESS_END"))
                            : null;

                        // Quantities are parsed from their text form, so a null column ("") and
                        // any value that is not a whole number within int range, such as "12.5",
                        // become null rather than throwing.
                        rtn.QtyTotal = int.TryParse(reader["QTY_TOTAL"].ToString(), out int qtyTotal) ? qtyTotal : null;
                        rtn.QtyStarted = int.TryParse(reader["QTY_STARTED"].ToString(), out int qtyStarted) ? qtyStarted : null;
                        rtn.QtyYield = int.TryParse(reader["QTY_YIELD"].ToString(), out int qtyYield) ? qtyYield : null;
                        rtn.QtyLoss = int.TryParse(reader["QTY_LOSS"].ToString(), out int qtyLoss) ? qtyLoss : null;
                        rtn.QtyRemoved = int.TryParse(reader["QTY_REMOVED"].ToString(), out int qtyRemoved) ? qtyRemoved : null;
                        rtn.QtyReceived = int.TryParse(reader["QTY_RECEIVED"].ToString(), out int qtyReceived) ? qtyReceived : null;
                        rtn.QtyYieldTotal = int.TryParse(reader["QTY_YIELD_TOTAL"].ToString(), out int qtyYieldTotal) ? qtyYieldTotal : null;
                        rtn.QtyYieldTarget = int.TryParse(reader["QTY_YIELD_TARGET"].ToString(), out int qtyYieldTarget) ? qtyYieldTarget : null;

                        rtn.UserStringId = reader["USER_STR_ID"].ToString();
                        rtn.LockId = reader["LOCK_ID"].ToString();
                        rtn.Created = !reader.IsDBNull(reader.GetOrdinal("CREATED"))
                            ? reader.GetDateTime(reader.GetOrdinal("CREATED"))
                            : null;
                        rtn.Updated = !reader.IsDBNull(reader.GetOrdinal("UPDATED"))
                            ? reader.GetDateTime(reader.GetOrdinal("UPDATED"))
                            : null;

                        // Lock details are built only for a real lock: a LOCK_ID of "", whitespace
                        // or "0" leaves LockInfo unset, while "57" fills it from the LOCK_*
                        // columns of the same row.
                        if (!string.IsNullOrWhiteSpace(rtn.LockId) && rtn.LockId != "0")
                        {
                            rtn.LockInfo = new LockInfoShort()
                            {
                                Name = "Order LockInfo",
                                Id = rtn.LockId,
                                StepId = reader["LOCK_STEP_ID"].ToString(),
                                Operator = reader["LOCK_OPERATOR"].ToString(),
                                Comment = reader["LOCK_COMMENT"].ToString(),
                                Created = !reader.IsDBNull(reader.GetOrdinal("LOCK_CREATED"))
                                    ? reader.GetDateTime(reader.GetOrdinal("LOCK_CREATED"))
                                    : null
                            };
                            // The nested lock object gets its own SetEndTime call, separate from
                            // the outer result.
                            rtn.LockInfo.SetEndTime();
                        }
                    }

                    // Reached whether or not a row was found, so an empty result is finished the
                    // same way as a filled one.
                    rtn.SetEndTime();
                    return rtn;
                }, qry);
            }
            catch (Exception e)
            {
                // Only the exception message is sent, not the stack trace.
                DebugTerminal.Send($"QueryException : {e.Message}");

                // With IgnoreThrow set, the caller receives null instead of an exception, so
                // callers must be ready for a null result.
                if (DebugTerminal.IgnoreThrow)
                    return null;

                // A bare throw rethrows the caught exception with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Gets order operation flow from MES.PMS.V_PROCESS_STEP using sql query OrderOperationFlow from the embedded DefaultQueries.sql.
        /// </summary>
        /// <param name="order">Order number</param>
        /// <returns>new ArrayResult of type OrderStep</returns>
        public async Task<ArrayResult<OrderStep>> GetOrderOperationFlow(string order)
        {
            string qry = QuerySelector.Get("DefaultQueries", "OrderOperationFlow",
                    new Dictionary<string, string>() { { ":jobId", order } }, true);

            // The first pass fills rtn.Values, and the second pass attaches successor links to the
            // steps returned by the first pass.
            ArrayResult<OrderStep> rtn = new ArrayResult<OrderStep>() { Name = "OrderOperationFlow query" };

            try
            {
                // First pass: one OrderStep per step row, kept in the order the reader returns
                // them.
                ArrayResult<OrderStep> steps = await ExecuteMesQuery(
                    async cmd =>
                    {
                        using OracleDataReader reader = await cmd.ExecuteReaderAsync(GlobalToken);

                        while (await reader.ReadAsync(GlobalToken))
                        {
                            // StepIndex is the key the second pass matches on, and it is null when
                            // PROCESS_STEP_ID is not a whole number, so such a step can never
                            // receive flow links. Only a MANDATORY value of exactly "N" marks a
                            // step optional; anything else, including a null column, counts as
                            // mandatory.
                            OrderStep sub = new OrderStep()
                            {
                                Job = reader["JOB"].ToString(),
                                StepIndex = int.TryParse(reader["PROCESS_STEP_ID"].ToString(), out int stepIndex)
                                    ? stepIndex
                                    : null,
                                ProcessPlan = reader["PROCESS_PLAN"].ToString(),
                                ProcessGroup = reader["PROCESS_GROUP"].ToString(),
                                StepName = reader["DESCRIPTION_SHORT"].ToString(),
                                StepId = reader["PROCESS_STEP"].ToString(),
                                StepDescription = reader["DESCRIPTION_LONG"].ToString(),
                                RepeatCounter = int.TryParse(reader["STEP_REPEAT_COUNTER"].ToString(), out int repeatCounter)
                                    ? repeatCounter
                                    : null,
                                SubsetCounter = int.TryParse(reader["SUBSET_COUNTER"].ToString(), out int subsetCounter)
                                    ? subsetCounter
                                    : null,
                                IsOptionalStep = reader["MANDATORY"]?.ToString() == "N",
                                Equipment = reader["EQUIPMENT_LIST"].ToString(),
                                ProcessStart = !reader.IsDBNull(reader.GetOrdinal("PROCESS_START"))
                                    ? reader.GetDateTime(reader.GetOrdinal("PROCESS_START"))
                                    : null,
                                ProcessEnd = !reader.IsDBNull(reader.GetOrdinal("PROCESS_END"))
                                    ? reader.GetDateTime(reader.GetOrdinal("PROCESS_END"))
                                    : null,

                                QtyYield = int.TryParse(reader["QTY_YIELD"].ToString(), out int qtyYield) ? qtyYield : null,
                                QtyCheckIn = int.TryParse(reader["QTY_CHECKIN"].ToString(), out int qtyCheckIn) ? qtyCheckIn : null,
                                QtyProcessStart = int.TryParse(reader["QTY_PROCESS_START"].ToString(), out int qtyProcessStart) ? qtyProcessStart : null,
                                QtyProcessEnd = int.TryParse(reader["QTY_PROCESS_END"].ToString(), out int qtyProcessEnd) ? qtyProcessEnd : null,
                                QtyLoss = int.TryParse(reader["QTY_LOSS"].ToString(), out int qtyLoss) ? qtyLoss : null,
                                QtyFail = int.TryParse(reader["QTY_FAIL"].ToString(), out int qtyFail) ? qtyFail : null,

                                QtyStartTotal = int.TryParse(reader["QTY_START_TOTAL"].ToString(), out int qtyStartTotal) ? qtyStartTotal : null,
                                QtyYieldTotal = int.TryParse(reader["QTY_YIELD_TOTAL"].ToString(), out int qtyYieldTotal) ? qtyYieldTotal : null,

                                UserStringId = reader["USER_STR_ID"].ToString(),
                                LockId = reader["LOCK_ID"].ToString(),
                                AttachId = reader["ATTACH_ID"].ToString(),
                                Created = !reader.IsDBNull(reader.GetOrdinal("CREATED"))
                                    ? reader.GetDateTime(reader.GetOrdinal("CREATED"))
                                    : null,
                                Updated = !reader.IsDBNull(reader.GetOrdinal("UPDATED"))
                                    ? reader.GetDateTime(reader.GetOrdinal("UPDATED"))
                                    : null
                            };
                            // Each step gets its own end time before it is added to the list.
                            sub.SetEndTime();

                            rtn.Values.Add(sub);
                        }

                        rtn.SetEndTime();
                        return rtn;
                    }, qry);

                // The step map query is built and run only after the first query has finished
                // without an exception; a failure in either query lands in the same catch.
                string flowQry = QuerySelector.Get("DefaultQueries", "OrderStepMap",
                    new Dictionary<string, string>() { { ":jobId", order } }, true);

                return await ExecuteMesQuery(
                    async cmd =>
                    {
                        using OracleDataReader reader = await cmd.ExecuteReaderAsync(GlobalToken);

                        // Each row describes one link from a step to a successor step.
                        while (await reader.ReadAsync(GlobalToken))
                        {
                            // curStep is declared before the initializer so it stays in scope for
                            // the lookup by step index below.
                            int curStep;
                            // Unparsable step ids become -1, which matches no step unless some
                            // step really has index -1, so such links are dropped.
                            OrderStepFlow sub = new OrderStepFlow()
                            {
                                CurrentStep = int.TryParse(reader["PROCESS_STEP_ID"].ToString(), out curStep)
                                    ? curStep
                                    : -1,
                                NextStep = int.TryParse(reader["NEXT_PROCESS_STEP"].ToString(), out int nextStep)
                                    ? nextStep
                                    : -1
                            };

                            // The SUCCESSOR_TYPE text is turned into a flow type by
                            // Converters.StringToFlowType after the initializer has run.
                            sub.FlowType = Converters.StringToFlowType(reader["SUCCESSOR_TYPE"].ToString());
                            sub.SetEndTime();

                            // Find returns the first step whose StepIndex equals curStep. For
                            // example, a row with PROCESS_STEP_ID 3 and NEXT_PROCESS_STEP 4 is
                            // appended to the Flow of step 3. If no step matches, or that step's
                            // Flow is null, the null-conditional chain drops the link without an
                            // error. When steps share an index, only the first one collects links.
                            steps.Values
                                .Find(
                                    x => x.StepIndex == curStep
                                    )?
                                .Flow?
                                .Add(sub);
                        }

                        // The end time is set on rtn, the list filled during the first pass, and
                        // the method then returns steps.
                        rtn.SetEndTime();
                        return steps;
                    }, flowQry);
            }
            catch (Exception e)
            {
                // Same handling as in GetOrderInfo: the message goes to DebugTerminal, and
                // IgnoreThrow decides between returning null and rethrowing.
                DebugTerminal.Send($"QueryException : {e.Message}");

                if (DebugTerminal.IgnoreThrow)
                    return null;

                throw;
            }
        }
    }
}
