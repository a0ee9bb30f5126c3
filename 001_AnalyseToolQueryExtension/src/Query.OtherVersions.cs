/*
 * Lookups of units and orders against an Oracle MES database (OracleCommand) and a SQL Server
 * product-analysis database (SqlCommand). Each single lookup takes its SQL text by name from
 * QuerySelector with the values substituted. It runs that text through ExecuteMesQuery or
 * ExecuteProductAnalyseQuery with a callback that reads rows into result objects and stamps them
 * with SetEndTime. On error it sends the message to DebugTerminal, then returns null when
 * IgnoreThrow is set or rethrows. The GetUnitInfo in the UNIT INFO region calls the other lookups
 * one after another and folds WIP state, MAMA data, builds, evaluations with their test runs, and
 * carrier and analysis records into one UnitInfo.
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
    // Other versions of Query members, kept as they were and left out of the build
    // (see README): GetUnitInfo from Query.cs, GetOrderInventory from Query_FA.cs,
    // and the WIP INFO / UNIT INFO regions of Query.Orders.cs with the methods only they call.
    public partial class Query
    {
        /// <summary>
        /// Reads the GoodUnitInfo query for one unit into a UnitInfo. Each row read overwrites the
        /// same fields, so with several rows the last one wins. With no rows the object keeps its
        /// defaults and is still returned, not null.
        /// </summary>
        public async Task<UnitInfo> GetUnitInfo(string unitId)
        {
            // The query lookup runs before the try block, so any exception it raises goes straight
            // to the caller without the DebugTerminal handling below.
            var qry = QuerySelector.Get("DefaultQueries", "GoodUnitInfo", new()
            {
                { ":unitId", unitId }
            }, throws: true);
            // The result object is created outside the callback, so the callback fills and returns
            // this same instance.
            var rtn = new UnitInfo() { Name = "UnitInfo query" };
            try
            {
                return await ExecuteMesQuery(async (cmd) =>
                {
                    // GlobalToken is passed to both the reader open and each row read, so
                    // cancelling it stops either step.
                    using var reader = await cmd.ExecuteReaderAsync(GlobalToken);
                    while (await reader.ReadAsync(GlobalToken))
                    {
                        rtn.UnitId = reader["UNIT_ID"].ToString();
                        rtn.Material = reader["MATERIAL"].ToString();
                        rtn.Sublot = reader["SUBLOT"].ToString();
                        rtn.Originator = reader["ORIGINATOR"].ToString();
                        rtn.Subset = reader["SUBSET"].ToString();
                        rtn.Order = reader["JOB"].ToString();
                        rtn.HostwareOrder = reader["JOB_PS"].ToString();
                        rtn.UnitIdType = reader["ID_TYPE"].ToString();
                        rtn.Equipment = reader["EQUIPMENT"].ToString();
                        // RUN_COUNT, SUB_RUN and CREATED are read with GetInt32 and GetDateTime,
                        // which throw on DBNull. Only UPDATED is checked with IsDBNull first and
                        // becomes null.
                        rtn.RunCount = reader.GetInt32(reader.GetOrdinal("RUN_COUNT"));
                        rtn.SubRun = reader.GetInt32(reader.GetOrdinal("SUB_RUN"));
                        rtn.HasDatalog = reader["HAS_DATALOG"].ToString();
                        rtn.Created = reader.GetDateTime(reader.GetOrdinal("CREATED"));
                        rtn.Updated = reader.IsDBNull(reader.GetOrdinal("UPDATED")) ? null : reader.GetDateTime(reader.GetOrdinal("UPDATED"));
                        rtn.DistributionCode = reader["DISTRIBUTION_CODE"].ToString();
                        // EN_WIP goes through int.Parse of its text, so a null column (empty text)
                        // or non-numeric text throws FormatException. The catch below handles it.
                        rtn.EnWip = int.Parse(reader["EN_WIP"].ToString());
                        // SetEndTime runs once per row, so the end time recorded is the one from
                        // the last row read.
                        rtn.SetEndTime();
                    }
                    return rtn;

                }, qry);
            }
            catch (Exception e)
            {
                // Every failure inside the query is logged first. With IgnoreThrow set, the caller
                // gets null instead of the exception; otherwise it is rethrown with its stack
                // trace kept.
                DebugTerminal.Send(e.Message);
                if (DebugTerminal.IgnoreThrow)
                    return null;
                throw;
            }
        }

        /// <summary>
        /// Gets order inventory from MES.WIP.V_WIP_SUBSET_JOIN using sql query OrderInventory from file defaultQueries.xml.
        /// </summary>
        /// <param name="order">Order number</param>
        /// <param name="settings">Custom Query settings</param>
        /// <returns>new ArrayResult of type OrderInventoryUnit</returns>
        public async Task<ArrayResult<OrderInventoryUnit>> GetOrderInventory(string order, QuerySettings settings = null)
        {
            // SecondPriority picks the OrderInventoryLimited query instead of OrderInventory. A
            // null settings object picks OrderInventory.
            string qry = QuerySelector.Get("DefaultQueries", 
                    settings?.SecondPriority == true ? "OrderInventoryLimited" : "OrderInventory",
                    new Dictionary<string, string>() {{ ":jobId", order }});

            // Single quotes are doubled so the order can sit inside a quoted SQL literal. For
            // example O'1 becomes O''1. A null order stays null and ends up as the empty literal
            // ''.
            string safeOrder = order?.Replace("'", "''");
            // CustomWhere is appended raw after the quoted order. For example, order A1 with
            // CustomWhere "AND X = 1" gives 'A1' AND X = 1, which is passed to GetResultCount as
            // the value for the JOB column.
            string custom = settings?.CustomWhere != null ? $"'{safeOrder}' {settings.CustomWhere}" : $"'{safeOrder}'";

            // The count is a separate query that runs before the row query, and its result is not
            // tied to the rows read later. A null count becomes InitialCount 0.
            int? qtyRes = await GetResultCount("WIP.V_WIP_SUBSET_JOIN", "JOB", $"{custom}");

            ArrayResult<OrderInventoryUnit> rtn
                = new ArrayResult<OrderInventoryUnit>() { Name = "OrderInventoryInfo query", InitialCount = qtyRes ?? 0 };

            try
            {
                // The callback fills rtn from the command built for qry. The same rtn, with all
                // rows, is what the caller receives.
                return await ExecuteMesQuery(async cmd =>
                {
                    using OracleDataReader reader = await cmd.ExecuteReaderAsync(GlobalToken);

                    while (await reader.ReadAsync())
                    {
                        // Each reader row becomes its own OrderInventoryUnit.
                        OrderInventoryUnit inventoryUnit = new OrderInventoryUnit();

                        inventoryUnit.ProcessPlan = reader["PROCESS_PLAN"].ToString();
                        inventoryUnit.Subset = reader["SUBSET"].ToString();
                        inventoryUnit.SubsetType = reader["SUBSET_TYPE"].ToString();
                        inventoryUnit.SubsetGroup = reader["SUBSET_GROUP"].ToString();
                        inventoryUnit.SubsetNewGroup = reader["NEW_GROUP"].ToString();

                        int inventoryStep;
                        // Numeric columns are parsed from their text with TryParse. DBNull (empty
                        // text) or non-integer text gives null instead of throwing. For example
                        // "12" gives 12, while "" or "1.5" gives null.
                        inventoryUnit.InventoryStepIndex = int.TryParse(reader["U_INVENTORY_STEP"].ToString(), out inventoryStep)
                            ? inventoryStep
                            : (int?)null;

                        inventoryUnit.InventoryState = reader["SUBSET_STATE_SHORTTEXT"].ToString();
                        inventoryUnit.InventoryStep = reader["PROCESS_STEP"].ToString();

                        int qtyCheckIn;
                        inventoryUnit.QtyCheckIn = int.TryParse(reader["QTY_CHECKIN"].ToString(), out qtyCheckIn)
                            ? qtyCheckIn
                            : (int?)null;

                        // The total, in-production and out-of-production quantities follow the
                        // same rule: a null or non-integer value becomes null.
                        inventoryUnit.QtyTotal = int.TryParse(reader["U_TOTAL_OUT"].ToString(), out int qtyTotal)
                            ? qtyTotal
                            : (int?)null;

                        inventoryUnit.QtyInProduction = int.TryParse(reader["U_INVENTORY_ON_PROCESS"].ToString(), out int qtyInPro)
                            ? qtyInPro
                            : (int?)null;

                        inventoryUnit.QtyOutOfProduction = int.TryParse(reader["U_OUTOFPRODUCTION"].ToString(), out int qtyOutOfPro)
                            ? qtyOutOfPro
                            : (int?)null;

                        inventoryUnit.OutOfProdReason = reader["U_OOP_REASON"].ToString();

                        int qtyAtInvent;
                        // The quantity awaiting the inventory step also becomes null when it
                        // cannot be parsed.
                        inventoryUnit.QtyAtInventoryStep = int.TryParse(reader["U_INVENTORY_AWAITING"].ToString(), out qtyAtInvent)
                            ? qtyAtInvent
                            : (int?)null;

                        inventoryUnit.ProductionArea = reader["PRODUCTION_AREA"].ToString();

                        inventoryUnit.SetEndTime();

                        rtn.Values.Add(inventoryUnit);
                    }

                    // The overall end time and the executed command text are recorded once, after
                    // the last row has been read.
                    rtn.SetEndTime();
                    rtn.AddQueryString(cmd.CommandText);
                    return rtn;
                }, qry);
            }
            catch (Exception e)
            {
                // Same handling as the other lookups: log the message, then return null under
                // IgnoreThrow or rethrow.
                DebugTerminal.Send($"QueryException : {e.Message}");

                if (DebugTerminal.IgnoreThrow)
                    return null;

                throw;
            }
        }

        #region WIP INFO
        /// <summary>
        /// Lists every WIP row of a unit, one WipInfo per row. Lock details are attached only to
        /// rows that carry a lock.
        /// </summary>
        public async Task<ArrayResult<WipInfo>> GetWipInfo(string unitId)
        {
            // The unit id goes through ToSqlLiteral, while the :__AT_TEXTID value is passed
            // already quoted as a literal.
            string qry = QuerySelector.Get("DefaultQueries", "WipInfo", new Dictionary<string, string>
            {
                { ":unitId", ToSqlLiteral(unitId) },
                { ":__AT_TEXTID", "'880'" }
            }, false);

            // The list starts empty, so a unit without rows yields an empty list rather than null.
            var rtn = new ArrayResult<WipInfo> { Name = "WIP info query" };

            try
            {
                return await ExecuteMesQuery(async (OracleCommand cmd) =>
                {
                    using var reader = await cmd.ExecuteReaderAsync(GlobalToken);

                    while (await reader.ReadAsync(GlobalToken))
                    {
                        // A new WipInfo is made for every row. Rows are not merged here;
                        // GetUnitInfo later picks among them.
                        var sub = new WipInfo { Name = "WipInfo" };
                        sub.UnitId = reader["UNIT_ID_IN"].ToString();
                        sub.UnitIdType = reader["UNIT_ID_IN_TYPE"].ToString();
                        sub.Job = reader["JOB"].ToString();
                        sub.ProcessStep = reader["PROCESS_STEP"].ToString();
                        sub.ProcessStepId = reader["PROCESS_STEP_ID"].ToString();
                        // QTY_STATE and RPT_CNT fall back to 0 when null or not an integer.
                        // GetUnitInfo compares RPT_CNT values to find the latest repeat of a unit.
                        sub.QtyState = int.TryParse(reader["QTY_STATE"].ToString(), out var state) ? state : 0;
                        sub.RepeatCounter = int.TryParse(reader["RPT_CNT"].ToString(), out var repeat) ? repeat : 0;
                        sub.EntryOperator = reader["OPERATOR"].ToString();

                        // Dates are checked with IsDBNull first, so a null column gives null
                        // rather than an exception from GetDateTime.
                        sub.Created = reader.IsDBNull(reader.GetOrdinal("CREATED"))
                            ? (DateTime?)null : reader.GetDateTime(reader.GetOrdinal("CREATED"));

                        sub.Updated = reader.IsDBNull(reader.GetOrdinal("UPDATED"))
                            ? (DateTime?)null : reader.GetDateTime(reader.GetOrdinal("UPDATED"));

                        sub.LockId = reader["LOCK_DESCRIPT"].ToString();

                        // A lock is built only when LOCK_DESCRIPT is non-blank and not "0", so "0"
                        // counts as no lock. In every other case LockInfo stays null.
                        if (!string.IsNullOrWhiteSpace(sub.LockId) && sub.LockId != "0")
                        {
                            // The lock takes its id from LOCK_DESCRIPT and its other fields from
                            // the LOCK_* and REASON_DESCRIPT columns of the same row.
                            sub.LockInfo = new LockInfo
                            {
                                Name = "Wip LockInfo",
                                Id = sub.LockId,
                                StepId = reader["LOCK_STEP_ID"].ToString(),
                                Operator = reader["LOCK_OPERATOR"].ToString(),
                                Comment = reader["LOCK_COMMENT"].ToString(),
                                Reason = reader["REASON_DESCRIPT"].ToString(),
                                Created = reader.IsDBNull(reader.GetOrdinal("LOCK_CREATED"))
                                    ? (DateTime?)null : reader.GetDateTime(reader.GetOrdinal("LOCK_CREATED"))
                            };

                            sub.LockInfo?.SetEndTime();
                        }

                        sub.SetEndTime();
                        rtn.Values.Add(sub);
                    }

                    return rtn;

                }, qry);
            }
            catch (Exception e)
            {
                DebugTerminal.Send($"QueryException : {e.Message}");
                if (DebugTerminal.IgnoreThrow) return null; else throw;
            }
        }
        #endregion WIP INFO

        #region UNIT INFO
        public async Task<UnitInfo> GetUnitInfo(string unitId)
        {
            // There is no try block here, so an exception rethrown by any lookup below reaches the
            // caller. Lookups that return null under IgnoreThrow are skipped or stored as null.
            var rtn = new UnitInfo { Name = "Unit info query" };

            //--------------------------------------------------
            // UnitInfo/WipInfo/MamaResults
            //--------------------------------------------------
            var strMat = await GetOrderMaterial(order: rtn.Job);
            // WIP rows come first, because both the serial-number lookup and the state calculation
            // below depend on them.
            var wips = await GetWipInfo(unitId: unitId);
            var mama = default(MamaInfo);

            // The MAMA lookup uses the id of the first WIP row typed SERIAL_NUMBER, not the id
            // passed in. Without such a row, mama stays null and only an error message is sent.
            var sn = wips?.Values?.FirstOrDefault(x => x.UnitIdType == "SERIAL_NUMBER")?.UnitId;
            if (sn != null)
            {
                DebugTerminal.Send($"Found SERIAL_NUMBER {sn} for unit_id {unitId}");
                mama = await GetMamaMeasuresInfo(unitId: sn);
            }
            else
            {
                DebugTerminal.SendError($"Did not find SERIAL_NUMBER for unit_id {unitId}");
            }

            //--------------------------------------------------
            // UnitInfo/WipInfo
            //--------------------------------------------------
            foreach (var Id in wips?.Values?.Select(x => x.UnitId)?.Distinct().ToArray() ?? new string[0])
            {
                // The starting candidate for each distinct unit id is a WIP row carrying that id.
                // The loop below may then replace it with a later repeat.
                var aWip = wips.Values.SingleOrDefault(x => x.UnitId == Id) ?? wips.Values.FirstOrDefault(x => x.UnitId == Id);
                // These flags collect, over the WIP rows, whether the unit was produced, completed
                // or queued. They are cleared whenever a row with a higher repeat counter takes
                // over.
                bool wipProduced = false;
                bool wipCompleted = false;
                bool wipInQueue = false;

                // Every WIP row is visited, not only rows of the current id. Only the produced
                // checks compare unit ids.
                foreach (var wip in wips?.Values)
                {
                    // A row other than the candidate whose Updated is later than its Created marks
                    // the unit produced, but only when it has the same id. A null date makes the
                    // comparison false.
                    if (wip != aWip && wip.Updated > wip?.Created)
                    {
                        if (wip.UnitId == aWip.UnitId)
                        {
                            wipProduced = true;
                        }
                    }

                    // A row with a higher repeat counter becomes the candidate and the flags are
                    // cleared, so state is taken from the latest repeat. For example, rows with
                    // counters 0, 2 and 1 leave the candidate at the row with 2.
                    if (wip?.RepeatCounter > aWip.RepeatCounter)
                    {
                        aWip = wip;
                        wipInQueue = false;
                        wipProduced = false;
                        wipCompleted = false;
                    }

                    // Only rows of the same repeat as the candidate set a state, and only when
                    // PROCESS_STEP parses as an OverallProcessStep member. Enum.TryParse here is
                    // case-sensitive and also accepts numeric text.
                    if (aWip.RepeatCounter == wip.RepeatCounter && Enum.TryParse(wip.ProcessStep, out OverallProcessStep wipStep))
                    {
                        // Each matched step writes ProcessState on the candidate and moves to the
                        // next row. Later rows overwrite earlier ones, so the state left is the
                        // one from the last row that set it.
                        if (wipStep == OverallProcessStep.Scrap)
                        {
                            aWip.ProcessState = WipProcessState.Scrapped;
                            continue;
                        }
                        if (wipStep == OverallProcessStep.New)
                        {
                            aWip.ProcessState = WipProcessState.Entry;
                            continue;
                        }
                        if (wipStep == OverallProcessStep.Waiting)
                        {
                            // A Waiting row does not replace Repair, Testing or Verification
                            // already set. PROCESS_STEP_ID then decides: Repair, Ic, Eval and
                            // Verify give Waiting regardless, Initial gives Entry, and Me or Mi
                            // give Plating. Any other id falls through to the checks below.
                            if (aWip.ProcessState != WipProcessState.Repair
                             && aWip.ProcessState != WipProcessState.Testing
                             && aWip.ProcessState != WipProcessState.Verification)
                            {
                                aWip.ProcessState = WipProcessState.Waiting;
                            }
                            if (Enum.TryParse(wip.ProcessStepId, out OverallProcessStep wipStepType))
                            {
                                if (wipStepType == OverallProcessStep.Repair)
                                {
                                    aWip.ProcessState = WipProcessState.Waiting;
                                    continue;
                                }
                                else if (wipStepType == OverallProcessStep.Ic)
                                {
                                    aWip.ProcessState = WipProcessState.Waiting;
                                    continue;
                                }
                                else if (wipStepType == OverallProcessStep.Eval)
                                {
                                    aWip.ProcessState = WipProcessState.Waiting;
                                    continue;
                                }
                                else if (wipStepType == OverallProcessStep.Verify)
                                {
                                    aWip.ProcessState = WipProcessState.Waiting;
                                    continue;
                                }
                                else if (wipStepType == OverallProcessStep.Initial)
                                {
                                    aWip.ProcessState = WipProcessState.Entry;
                                    continue;
                                }
                                else if (wipStepType == OverallProcessStep.Me)
                                {
                                    aWip.ProcessState = WipProcessState.Plating;
                                    continue;
                                }
                                else if (wipStepType == OverallProcessStep.Mi)
                                {
                                    aWip.ProcessState = WipProcessState.Plating;
                                    continue;
                                }
                            }
                        }
                        // A Queue row only sets a flag. The InQueue state is applied after the
                        // loop, where a produced flag can still cancel it.
                        if (wipStep == OverallProcessStep.Queue)
                        {
                            wipInQueue = true;
                            continue;
                        }
                        // Test maps to Responsible, Repair to Repair, and Initial to Entry, each
                        // ending work on that row.
                        if (wipStep == OverallProcessStep.Test)
                        {
                            aWip.ProcessState = WipProcessState.Responsible;
                            continue;
                        }
                        if (wipStep == OverallProcessStep.Repair)
                        {
                            aWip.ProcessState = WipProcessState.Repair;
                            continue;
                        }
                        if (wipStep == OverallProcessStep.Initial)
                        {
                            aWip.ProcessState = WipProcessState.Entry;
                            continue;
                        }
                        // This is reached only by rows whose step matched none of the cases above.
                        // The candidate counts as produced when its own Updated is after its
                        // Created and the row has the same id.
                        if (aWip.Updated > aWip?.Created && aWip.UnitId == wip.UnitId)
                        {
                            wipProduced = true;
                        }
                        // A row whose route step type is Execute and whose step is Completed marks
                        // the unit both completed and produced and sets the Produced state.
                        if (Enum.TryParse(wip.RouteProcessStepType, out OverallProcessStep wrpst))
                        {
                            if (wrpst == OverallProcessStep.Execute)
                            {
                                if (wipStep == OverallProcessStep.Completed)
                                {
                                    wipCompleted = true;
                                    wipProduced = true;
                                    aWip.ProcessState = WipProcessState.Produced;
                                    continue;
                                }
                            }
                        }
                    }
                }

                // InQueue applies only when nothing marked the unit produced. For example, a Queue
                // row plus a same-id row updated after creation leaves whatever state the loop
                // set.
                if (wipInQueue && !wipProduced)
                {
                    aWip.ProcessState = WipProcessState.InQueue;
                }

                // One chosen row is added for each distinct unit id, carrying the ProcessState
                // worked out above.
                rtn.Values.Add(aWip);
            }

            //--------------------------------------------------
            // UnitInfo/WipInfo/MamaResults
            //--------------------------------------------------
            rtn.MamaInfo = mama;

            //--------------------------------------------------
            // UnitInfo/BuildResults
            //--------------------------------------------------
            var builds = await GetUnitBuild(unitId: unitId);
            // Build rows are appended as they come. A null result from a failed lookup under
            // IgnoreThrow adds nothing.
            if (builds != null)
            {
                foreach (var build in builds.Values)
                {
                    rtn.Values.Add(build);
                }
            }

            //--------------------------------------------------
            // UnitInfo/EvaResults
            //--------------------------------------------------
            var evals = await GetUnitEvaluation(unitId: unitId, top: 10);

            // Pass and fail counts are taken over the evaluations returned for top 10. Both are 0
            // when that lookup returned null.
            rtn.EvaluationResultPass = evals?.Values?.Count(r => r.Result == UnitResult.Pass) ?? 0;
            rtn.EvaluationResultFail = evals?.Values?.Count(r => r.Result == UnitResult.Fail) ?? 0;

            if (evals?.Values.Any() == true)
            {
                foreach (var eval in evals.Values)
                {
                    if (eval != null)
                    {
                        // For each evaluation, the regular and the static test-run queries run one
                        // after the other, keyed by the evaluation's Identity.
                        var evalTestRuns = await GetUnitEvaluationTestRuns(identity: eval.Identity);
                        var evalTestRuns_static = await GetUnitEvaluationTestRuns_static(identity: eval.Identity);

                        // Regular runs are appended to TestRuns before static runs. A null result
                        // from either query is skipped.
                        if (evalTestRuns != null)
                        {
                            foreach (var tr in evalTestRuns.Values)
                            {
                                eval.TestRuns.Add(tr);
                            }
                        }

                        if (evalTestRuns_static != null)
                        {
                            foreach (var tr in evalTestRuns_static.Values)
                            {
                                eval.TestRuns.Add(tr);
                            }
                        }
                    }

                    rtn.Values.Add(eval);
                }
            }

            //--------------------------------------------------
            // UnitInfo/CarrierSubUnitResults
            //--------------------------------------------------
            var carrierSubUnit = await GetCarrierSubUnit(unitId: unitId);
            // The carrier result is stored as returned, so it is null when that lookup failed
            // under IgnoreThrow.
            rtn.CarrierSubUnitInfo = carrierSubUnit;

            //--------------------------------------------------
            // UnitInfo/ProductAnalyze
            //--------------------------------------------------
            var analyse = await GetAnalyseInfo(unitId: unitId);
            // Analysis records are appended only when the lookup returned a result.
            if (analyse != null)
            {
                foreach (var a in analyse.Values)
                {
                    rtn.Values.Add(a);
                }
            }

            // The end time is stamped after every lookup has finished, so it covers the whole
            // composition.
            rtn.SetEndTime();
            return rtn;
        }

        #region Query/UnitInfo - GetAnalyseInfo
        /// <summary>
        /// Reads the product-analysis records of a unit in two passes over SQL Server. The first
        /// query builds one ProductAnalyzeInfo per row. The second attaches material rows to the
        /// record they match.
        /// </summary>
        public async Task<ArrayResult<ProductAnalyzeInfo>> GetAnalyseInfo(string unitId)
        {
            string qry = QuerySelector.Get("DefaultQueries", "ProductAnalyze", new Dictionary<string, string>
            {
                { ":unitId", ToSqlLiteral(unitId) }
            });

            // Both queries get the same quoted unit id. They are prepared before the try, so a
            // lookup error here is not caught below.
            string qry2 = QuerySelector.Get("DefaultQueries", "ProductAnalyzeMat", new Dictionary<string, string>
            {
                { ":unitId", ToSqlLiteral(unitId) }
            });

            var analyseResults = new ArrayResult<ProductAnalyzeInfo> { Name = "Product analyze info query" };

            try
            {
                // The callback fills the list created above and returns that same instance, so the
                // assignment keeps the object that the second pass searches.
                analyseResults = await ExecuteProductAnalyseQuery(async (SqlCommand cmd) =>
                {
                    using var reader = await cmd.ExecuteReaderAsync(GlobalToken);

                    while (await reader.ReadAsync(GlobalToken))
                    {
                        var sub = new ProductAnalyzeInfo { Name = "ProductAnalyze" };
                        sub.UnitId = reader["UNITIDIN"].ToString();
                        sub.UnitIdType = reader["unitidintype"].ToString();
                        sub.Job = reader["JOB"].ToString();
                        sub.ProcessStep = reader["PROCESS_STEP"].ToString();
                        sub.AnalyzeStatus = reader["ANALYZESTATUS"].ToString();
                        sub.AnalyzeResult = reader["ANALYZERESULT"].ToString();
                        // ANALYZEDATE and the other analysis columns are kept as text, because the
                        // second pass matches on their text values.
                        sub.AnalyzeDate = reader["ANALYZEDATE"].ToString();
                        sub.FailureType = reader["FAILURETYPE"].ToString();
                        sub.FailureReason = reader["FAILUREREASON"].ToString();
                        sub.FailureMsg = reader["FAILUREMSG"].ToString();
                        sub.FailureCode = reader["FAILURECODE"].ToString();
                        sub.Status = reader["STATUS"].ToString();
                        sub.FailMat = reader["FAILMAT"].ToString();
                        sub.ErrorMat = reader["ERRORMAT"].ToString();
                        sub.SetEndTime();

                        analyseResults.Values.Add(sub);
                    }

                    return analyseResults;

                }, qry);

                // The second pass's return value is not used. Its effect is the Materials added to
                // records already in analyseResults.
                var analyseMatResults = await ExecuteProductAnalyseQuery(async (SqlCommand cmd) =>
                {
                    using var reader = await cmd.ExecuteReaderAsync(GlobalToken);

                    while (await reader.ReadAsync(GlobalToken))
                    {
                        // A material row is matched by comparing every analysis column as text.
                        // With no match SingleOrDefault gives null and the material is dropped. If
                        // two records are identical on all columns, SingleOrDefault throws
                        // InvalidOperationException, which the catch below handles.
                        var analyzeInfo = analyseResults.Values.SingleOrDefault(r =>
                        {
                            return r.UnitId == reader["UNITIDIN"].ToString()
                                && r.UnitIdType == reader["unitidintype"].ToString()
                                && r.Job == reader["JOB"].ToString()
                                && r.AnalyzeStatus == reader["ANALYZESTATUS"].ToString()
                                && r.AnalyzeResult == reader["ANALYZERESULT"].ToString()
                                && r.AnalyzeDate == reader["ANALYZEDATE"].ToString()
                                && r.FailureType == reader["FAILURETYPE"].ToString()
                                && r.FailureReason == reader["FAILUREREASON"].ToString()
                                && r.FailureMsg == reader["FAILUREMSG"].ToString()
                                && r.FailureCode == reader["FAILURECODE"].ToString()
                                && r.Status == reader["STATUS"].ToString()
                                && r.FailMat == reader["FAILMAT"].ToString()
                                && r.ErrorMat == reader["ERRORMAT"].ToString();
                        });

                        // The material's own unit id comes from UNITID, while the match above used
                        // UNITIDIN.
                        analyzeInfo?.Materials.Add(new ProductAnalyzeMat
                        {
                            UnitId = reader["UNITID"].ToString(),
                            UnitIdType = reader["unitidintype"].ToString(),
                            Job = reader["JOB"].ToString(),
                            Count = reader["COUNT"].ToString(),
                            PartName = reader["PARTNAME"].ToString(),
                            Group = reader["GRPCOMPONENT"].ToString(),
                        });
                    }

                    return analyseResults;

                }, qry2);

                // Returns the records from the first pass, now carrying any matched materials.
                return analyseResults;
            }
            catch (Exception e)
            {
                DebugTerminal.Send($"QueryException : {e.Message}");
                if (DebugTerminal.IgnoreThrow) return null; else throw;
            }
        }
        #endregion Query/UnitInfo - GetAnalyseInfo

        #region Query/UnitInfo - GetUnitBuild
        /// <summary>
        /// Lists the parts built into a unit, one BuildInfo per row, including location and
        /// material.
        /// </summary>
        public async Task<ArrayResult<BuildInfo>> GetUnitBuild(string unitId)
        {
            string qry = QuerySelector.Get("DefaultQueries", "BuildInfo", new Dictionary<string, string>
            {
                { ":unitId", ToSqlLiteral(unitId) }
            });

            // The list starts empty, so a unit with no build rows yields an empty list rather than
            // null.
            var dataResult = new ArrayResult<BuildInfo> { Name = "Build info query" };

            try
            {
                return await ExecuteMesQuery(async (OracleCommand cmd) =>
                {
                    using var reader = await cmd.ExecuteReaderAsync(GlobalToken);

                    while (await reader.ReadAsync(GlobalToken))
                    {
                        var sub = new BuildInfo { Name = "TestRun" };
                        sub.SetOrderId = reader["SETORDER_ID"].ToString();
                        sub.Job = reader["JOB"].ToString();
                        sub.Upn = reader["UPN"].ToString();
                        sub.UnitId = reader["UNIT_ID_IN"].ToString();
                        sub.UnitIdType = reader["UNIT_ID_IN_TYPE"].ToString();
                        sub.ProcessStep = reader["PROCESS_STEP"].ToString();
                        sub.ProcessStepId = reader["PROCESS_STEP_ID"].ToString();
                        sub.Material = reader["MATERIAL"].ToString();
                        sub.Location = reader["LOC"].ToString();
                        // CREATED and UPDATED are checked with IsDBNull first, so a null column
                        // gives null instead of an exception.
                        sub.Created = reader.IsDBNull(reader.GetOrdinal("CREATED"))
                            ? (DateTime?)null : reader.GetDateTime(reader.GetOrdinal("CREATED"));

                        sub.Updated = reader.IsDBNull(reader.GetOrdinal("UPDATED"))
                            ? (DateTime?)null : reader.GetDateTime(reader.GetOrdinal("UPDATED"));

                        sub.SetEndTime();
                        dataResult.Values.Add(sub);
                    }

                    return dataResult;

                }, qry);
            }
            catch (Exception e)
            {
                DebugTerminal.Send($"QueryAsync Exception : {e.Message}");
                if (DebugTerminal.IgnoreThrow) return null; else throw;
            }
        }
        #endregion Query/UnitInfo - GetUnitBuild

        #region Query/UnitInfo - GetCarrierSubUnit
        /// <summary>
        /// Fetches the carrier placement of a unit into one CarrierSubUnitInfo. With several rows
        /// the last row's values remain. With none the object keeps its defaults and is still
        /// returned.
        /// </summary>
        public async Task<CarrierSubUnitInfo> GetCarrierSubUnit(string unitId)
        {
            // The unit id is substituted as given, without ToSqlLiteral.
            string carrierQry = QuerySelector.Get("DefaultQueries", "CarrierSubUnitInfo", new Dictionary<string, string>
            {
                { ":unitId", unitId }
            });

            var rtn = new CarrierSubUnitInfo { Name = $"Carrier sub unit info query" };

            try
            {
                return await ExecuteMesQuery(async (OracleCommand cmd) =>
                {
                    using var reader = await cmd.ExecuteReaderAsync(GlobalToken);

                    while (await reader.ReadAsync(GlobalToken))
                    {
                        // Each row overwrites Equipment and SubDevice on the same object.
                        rtn.Equipment = reader["EQUIPMENT"].ToString();
                        rtn.SubDevice = reader["SUB_DEVICE"].ToString();
                    }

                    rtn.SetEndTime();
                    return rtn;

                }, carrierQry);
            }
            catch (Exception e)
            {
                DebugTerminal.Send($"QueryAsync Exception : {e.Message}");
                if (DebugTerminal.IgnoreThrow) return null; else throw;
            }
        }
        #endregion Query/UnitInfo - GetCarrierSubUnit

        #region Query/UnitInfo - GetMamaMeasuresInfo
        /// <summary>
        /// Reads the MAMA record of a unit into one MamaInfo. With several rows the last row's
        /// values remain. With none, the fields keep their defaults but an object is still
        /// returned, not null.
        /// </summary>
        public async Task<MamaInfo> GetMamaMeasuresInfo(string unitId)
        {
            string qry = QuerySelector.Get("DefaultQueries", "MamaInfo", new Dictionary<string, string>
            {
                { ":unitId", ToSqlLiteral(unitId) }
            });

            var rtn = new MamaInfo { Name = "Mama info query" };

            try
            {
                return await ExecuteMesQuery(async (OracleCommand cmd) =>
                {
                    using var reader = await cmd.ExecuteReaderAsync(GlobalToken);

                    // The object is created before the read loop and is what the callback returns,
                    // so an empty result still gives an instance.
                    var sub = new MamaInfo { Name = "MamaInfo" };

                    while (await reader.ReadAsync(GlobalToken))
                    {
                        sub.Job = reader["JOB"].ToString();
                        sub.Upn = reader["UPN"].ToString();
                        sub.ProcessStep = reader["PROCESS_STEP"].ToString();
                        sub.ProcessStepId = reader["PROCESS_STEP_ID"].ToString();
                        // MEASURE_0001 to MEASURE_0080 are copied as text into Measure_01 to
                        // Measure_80 in the same order. A null column becomes empty text.
                        sub.Measure_01 = reader["MEASURE_0001"].ToString();
                        sub.Measure_02 = reader["MEASURE_0002"].ToString();
                        sub.Measure_03 = reader["MEASURE_0003"].ToString();
                        sub.Measure_04 = reader["MEASURE_0004"].ToString();
                        sub.Measure_05 = reader["MEASURE_0005"].ToString();
                        sub.Measure_06 = reader["MEASURE_0006"].ToString();
                        sub.Measure_07 = reader["MEASURE_0007"].ToString();
                        sub.Measure_08 = reader["MEASURE_0008"].ToString();
                        sub.Measure_09 = reader["MEASURE_0009"].ToString();
                        sub.Measure_10 = reader["MEASURE_0010"].ToString();
                        sub.Measure_11 = reader["MEASURE_0011"].ToString();
                        sub.Measure_12 = reader["MEASURE_0012"].ToString();
                        sub.Measure_13 = reader["MEASURE_0013"].ToString();
                        sub.Measure_14 = reader["MEASURE_0014"].ToString();
                        sub.Measure_15 = reader["MEASURE_0015"].ToString();
                        sub.Measure_16 = reader["MEASURE_0016"].ToString();
                        sub.Measure_17 = reader["MEASURE_0017"].ToString();
                        sub.Measure_18 = reader["MEASURE_0018"].ToString();
                        sub.Measure_19 = reader["MEASURE_0019"].ToString();
                        sub.Measure_20 = reader["MEASURE_0020"].ToString();
                        sub.Measure_21 = reader["MEASURE_0021"].ToString();
                        sub.Measure_22 = reader["MEASURE_0022"].ToString();
                        sub.Measure_23 = reader["MEASURE_0023"].ToString();
                        sub.Measure_24 = reader["MEASURE_0024"].ToString();
                        sub.Measure_25 = reader["MEASURE_0025"].ToString();
                        sub.Measure_26 = reader["MEASURE_0026"].ToString();
                        sub.Measure_27 = reader["MEASURE_0027"].ToString();
                        sub.Measure_28 = reader["MEASURE_0028"].ToString();
                        sub.Measure_29 = reader["MEASURE_0029"].ToString();
                        sub.Measure_30 = reader["MEASURE_0030"].ToString();
                        sub.Measure_31 = reader["MEASURE_0031"].ToString();
                        sub.Measure_32 = reader["MEASURE_0032"].ToString();
                        sub.Measure_33 = reader["MEASURE_0033"].ToString();
                        sub.Measure_34 = reader["MEASURE_0034"].ToString();
                        sub.Measure_35 = reader["MEASURE_0035"].ToString();
                        sub.Measure_36 = reader["MEASURE_0036"].ToString();
                        sub.Measure_37 = reader["MEASURE_0037"].ToString();
                        sub.Measure_38 = reader["MEASURE_0038"].ToString();
                        sub.Measure_39 = reader["MEASURE_0039"].ToString();
                        sub.Measure_40 = reader["MEASURE_0040"].ToString();
                        sub.Measure_41 = reader["MEASURE_0041"].ToString();
                        sub.Measure_42 = reader["MEASURE_0042"].ToString();
                        sub.Measure_43 = reader["MEASURE_0043"].ToString();
                        sub.Measure_44 = reader["MEASURE_0044"].ToString();
                        sub.Measure_45 = reader["MEASURE_0045"].ToString();
                        sub.Measure_46 = reader["MEASURE_0046"].ToString();
                        sub.Measure_47 = reader["MEASURE_0047"].ToString();
                        sub.Measure_48 = reader["MEASURE_0048"].ToString();
                        sub.Measure_49 = reader["MEASURE_0049"].ToString();
                        sub.Measure_50 = reader["MEASURE_0050"].ToString();
                        sub.Measure_51 = reader["MEASURE_0051"].ToString();
                        sub.Measure_52 = reader["MEASURE_0052"].ToString();
                        sub.Measure_53 = reader["MEASURE_0053"].ToString();
                        sub.Measure_54 = reader["MEASURE_0054"].ToString();
                        sub.Measure_55 = reader["MEASURE_0055"].ToString();
                        sub.Measure_56 = reader["MEASURE_0056"].ToString();
                        sub.Measure_57 = reader["MEASURE_0057"].ToString();
                        sub.Measure_58 = reader["MEASURE_0058"].ToString();
                        sub.Measure_59 = reader["MEASURE_0059"].ToString();
                        sub.Measure_60 = reader["MEASURE_0060"].ToString();
                        sub.Measure_61 = reader["MEASURE_0061"].ToString();
                        sub.Measure_62 = reader["MEASURE_0062"].ToString();
                        sub.Measure_63 = reader["MEASURE_0063"].ToString();
                        sub.Measure_64 = reader["MEASURE_0064"].ToString();
                        sub.Measure_65 = reader["MEASURE_0065"].ToString();
                        sub.Measure_66 = reader["MEASURE_0066"].ToString();
                        sub.Measure_67 = reader["MEASURE_0067"].ToString();
                        sub.Measure_68 = reader["MEASURE_0068"].ToString();
                        sub.Measure_69 = reader["MEASURE_0069"].ToString();
                        sub.Measure_70 = reader["MEASURE_0070"].ToString();
                        sub.Measure_71 = reader["MEASURE_0071"].ToString();
                        sub.Measure_72 = reader["MEASURE_0072"].ToString();
                        sub.Measure_73 = reader["MEASURE_0073"].ToString();
                        sub.Measure_74 = reader["MEASURE_0074"].ToString();
                        sub.Measure_75 = reader["MEASURE_0075"].ToString();
                        sub.Measure_76 = reader["MEASURE_0076"].ToString();
                        sub.Measure_77 = reader["MEASURE_0077"].ToString();
                        sub.Measure_78 = reader["MEASURE_0078"].ToString();
                        sub.Measure_79 = reader["MEASURE_0079"].ToString();
                        sub.Measure_80 = reader["MEASURE_0080"].ToString();

                        // CREATED is the only column read as a date, and it is null when the
                        // column is null.
                        sub.Created = reader.IsDBNull(reader.GetOrdinal("CREATED"))
                            ? (DateTime?)null : reader.GetDateTime(reader.GetOrdinal("CREATED"));
                    }

                    sub.SetEndTime();
                    return sub;

                }, qry);
            }
            catch (Exception e)
            {
                DebugTerminal.Send($"QueryAsync Exception : {e.Message}");
                if (DebugTerminal.IgnoreThrow) return null; else throw;
            }
        }
        #endregion Query/UnitInfo - GetMamaMeasuresInfo

        #region Query/UnitInfo - GetUnitEvaluation
        /// <summary>
        /// Lists the evaluation rows of a unit. top is inserted as plain number text into the :top
        /// slot of the EvaInfo query.
        /// </summary>
        public async Task<ArrayResult<EvaInfo>> GetUnitEvaluation(string unitId, int top)
        {
            string qry = QuerySelector.Get("DefaultQueries", "EvaInfo", new Dictionary<string, string>
            {
                { ":unitId", ToSqlLiteral(unitId) },
                { ":top", $"{top}" },
            });

            var rtn = new ArrayResult<EvaInfo> { Name = "Eval info query" };

            try
            {
                return await ExecuteMesQuery(async (OracleCommand cmd) =>
                {
                    using var reader = await cmd.ExecuteReaderAsync(GlobalToken);

                    while (await reader.ReadAsync(GlobalToken))
                    {
                        // Each row becomes its own EvaInfo. Identifiers and steps are read as
                        // text.
                        var sub = new EvaInfo { Name = "EvaInfo" };
                        sub.Job = reader["JOB"].ToString();
                        sub.Upn = reader["UPN"].ToString();
                        sub.SetOrderId = reader["SETORDER_ID"].ToString();
                        sub.UnitId = reader["UNIT_ID_IN"].ToString();
                        sub.UnitIdType = reader["UNIT_ID_IN_TYPE"].ToString();
                        sub.ProcessStep = reader["PROCESS_STEP"].ToString();
                        sub.ProcessStepId = reader["PROCESS_STEP_ID"].ToString();
                        // RESULT, ERRORCODE, OPERATOR, TEST_TIME and TIMEOUT_AND_RELEASE_TIME are
                        // assigned as raw column objects, so DBNull values are handed on as they
                        // are.
                        sub.ResultAsInt = reader["RESULT"];
                        sub.ErrorCode = reader["ERRORCODE"];
                        sub.Operator = reader["OPERATOR"];
                        sub.TestTimeAsInt = reader["TEST_TIME"];
                        sub.TimeoutAndRelease = reader["TIMEOUT_AND_RELEASE_TIME"];

                        // CREATED is checked with IsDBNull first and becomes null for a null
                        // column.
                        sub.Created = reader.IsDBNull(reader.GetOrdinal("CREATED"))
                            ? (DateTime?)null : reader.GetDateTime(reader.GetOrdinal("CREATED"));

                        sub.SetEndTime();
                        rtn.Values.Add(sub);
                    }

                    rtn.SetEndTime();
                    return rtn;

                }, qry);
            }
            catch (Exception e)
            {
                DebugTerminal.Send($"QueryAsync Exception : {e.Message}");
                if (DebugTerminal.IgnoreThrow) return null; else throw;
            }
        }
        #endregion Query/UnitInfo - GetUnitEvaluation

        #region Query/UnitInfo - GetUnitEvaluation - Static
        /// <summary>
        /// Static form of the evaluation lookup. It uses if instead of while, so it reads at most
        /// the first row and the list holds zero or one entry.
        /// </summary>
        public async Task<ArrayResult<EvaInfo>> GetUnitEvaluation_Static(string unitId)
        {
            string qry = QuerySelector.Get("DefaultQueries", "EvaInfo_STATIC", new Dictionary<string, string>
            {
                { ":unitId", ToSqlLiteral(unitId) }
            });

            var rtn = new ArrayResult<EvaInfo> { Name = "Static Eval info query" };

            try
            {
                return await ExecuteMesQuery(async (OracleCommand cmd) =>
                {
                    using var reader = await cmd.ExecuteReaderAsync(GlobalToken);

                    if (await reader.ReadAsync(GlobalToken))
                    {
                        var sub = new EvaInfo { Name = "EvaInfo" };

                        sub.Job = reader["JOB"].ToString();
                        sub.Upn = reader["UPN"].ToString();
                        sub.SetOrderId = reader["SETORDER_ID"].ToString();
                        sub.UnitId = reader["UNIT_ID_IN"].ToString();
                        sub.UnitIdType = reader["UNIT_ID_IN_TYPE"].ToString();
                        sub.ProcessStep = reader["PROCESS_STEP"].ToString();
                        sub.ProcessStepId = reader["PROCESS_STEP_ID"].ToString();
                        // Static rows get Result Unknown rather than a value read from a column,
                        // and the error code is taken from the OPERATION column.
                        sub.Result = UnitResult.Unknown;
                        sub.ErrorCode = reader["OPERATION"];
                        sub.Operator = reader["OPERATOR"];
                        sub.TestTimeAsInt = reader["TEST_TIME"];
                        sub.TimeoutAndRelease = reader["TIMEOUT_AND_RELEASE_TIME"];

                        sub.Created = reader.IsDBNull(reader.GetOrdinal("CREATED"))
                            ? (DateTime?)null : reader.GetDateTime(reader.GetOrdinal("CREATED"));

                        sub.SetEndTime();
                        rtn.Values.Add(sub);
                    }

                    rtn.SetEndTime();
                    return rtn;

                }, qry);
            }
            catch (Exception e)
            {
                DebugTerminal.Send($"QueryAsync Exception : {e.Message}");
                if (DebugTerminal.IgnoreThrow) return null; else throw;
            }
        }
        #endregion Query/UnitInfo - GetUnitEvaluation - Static

        #region Query/UnitInfo - GetUnitEvaluationTestRun
        /// <summary>
        /// Lists the test runs of one evaluation, selected by its numeric identity.
        /// </summary>
        public async Task<ArrayResult<EvaTestRunInfo>> GetUnitEvaluationTestRuns(long identity)
        {
            // identity is a long turned into text, so only its number reaches the query text.
            string qry = QuerySelector.Get("DefaultQueries", "EvaTestRunsInfo", new Dictionary<string, string>
            {
                { ":identity", identity.ToString() }
            });

            var rtn = new ArrayResult<EvaTestRunInfo> { Name = "Eval run info query" };

            try
            {
                return await ExecuteMesQuery(async (OracleCommand cmd) =>
                {
                    using var reader = await cmd.ExecuteReaderAsync(GlobalToken);

                    while (await reader.ReadAsync(GlobalToken))
                    {
                        var sub = new EvaTestRunInfo { Name = "EvaTestRunResult" };
                        // IDENTITY falls back to 0 when null or not a whole number. Times, states
                        // and results are kept as text exactly as the reader gives them.
                        sub.Identity = long.TryParse(reader["IDENTITY"].ToString(), out var id) ? id : 0;
                        sub.QueueTime = reader["QUEUE_TIME"].ToString();
                        sub.TestStartTime = reader["TEST_START_TIME"].ToString();
                        sub.TestEndTime = reader["TEST_END_TIME"].ToString();
                        sub.TestTime = reader["TEST_TIME"].ToString();
                        sub.TestProgTime = reader["TEST_PROG_TIME"].ToString();
                        sub.InternalState = reader["INTERNAL_STATE"].ToString();
                        sub.TestResultName = reader["TEST_RESULT_NAME"].ToString();
                        sub.TestResult = reader["TEST_RESULT"].ToString();
                        sub.ErrorCode = reader["ERROR_CODE"].ToString();
                        sub.Created = reader.IsDBNull(reader.GetOrdinal("CREATED"))
                            ? (DateTime?)null : reader.GetDateTime(reader.GetOrdinal("CREATED"));

                        sub.SetEndTime();
                        rtn.Values.Add(sub);
                    }

                    rtn.SetEndTime();
                    return rtn;

                }, qry);
            }
            catch (Exception e)
            {
                DebugTerminal.Send($"QueryAsync Exception : {e.Message}");
                if (DebugTerminal.IgnoreThrow) return null; else throw;
            }
        }
        #endregion Query/UnitInfo - GetUnitEvaluationTestRun

        #region Query/UnitInfo - GetUnitEvaluationTestRun - Static
        /// <summary>
        /// Static form of the test-run lookup with the same result shape, read from the
        /// EvaTestRunsInfo_STATIC query.
        /// </summary>
        public async Task<ArrayResult<EvaTestRunInfo>> GetUnitEvaluationTestRuns_static(long identity)
        {
            string qry = QuerySelector.Get("DefaultQueries", "EvaTestRunsInfo_STATIC", new Dictionary<string, string>
            {
                { ":identity", $"{identity}" }
            });

            var rtn = new ArrayResult<EvaTestRunInfo> { Name = "Static Eval run info query" };

            try
            {
                return await ExecuteMesQuery(async (OracleCommand cmd) =>
                {
                    using var reader = await cmd.ExecuteReaderAsync(GlobalToken);

                    while (await reader.ReadAsync(GlobalToken))
                    {
                        var sub = new EvaTestRunInfo { Name = "EvaTestRunResult" };

                        sub.Identity = long.TryParse(reader["IDENTITY"].ToString(), out var id) ? id : 0;
                        // Queue, start and end times are fixed text, and InternalState is set to
                        // STATIC. This marks these rows once they share TestRuns with regular
                        // runs.
                        sub.QueueTime = "01.01.1900 00:00:00";
                        sub.TestStartTime = "01.01.1900 00:00:00";
                        sub.TestEndTime = "01.01.1900 00:00:00";
                        sub.TestTime = reader["TEST_TIME"].ToString();
                        // The program time comes from the PROG_TIME column here, not
                        // TEST_PROG_TIME as in the regular lookup.
                        sub.TestProgTime = reader["PROG_TIME"].ToString();
                        sub.InternalState = "STATIC";
                        sub.TestResultName = reader["TEST_RESULT_NAME"].ToString();
                        sub.TestResult = reader["TEST_RESULT"].ToString();
                        sub.ErrorCode = reader["ERROR_CODE"].ToString();

                        // CREATED is checked with IsDBNull first and becomes null for a null
                        // column.
                        sub.Created = reader.IsDBNull(reader.GetOrdinal("CREATED"))
                            ? (DateTime?)null : reader.GetDateTime(reader.GetOrdinal("CREATED"));

                        sub.SetEndTime();
                        rtn.Values.Add(sub);
                    }

                    rtn.SetEndTime();
                    return rtn;

                }, qry);
            }
            catch (Exception e)
            {
                DebugTerminal.Send($"QueryAsync Exception : {e.Message}");
                if (DebugTerminal.IgnoreThrow) return null; else throw;
            }
        }
        #endregion Query/UnitInfo - GetUnitEvaluationTestRun - Static
        #endregion UNIT INFO
    }
}
