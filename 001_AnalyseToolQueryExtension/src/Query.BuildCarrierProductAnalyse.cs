/*
 * Reads production records for a unit or carrier from two databases and maps each result row onto
 * result objects. Every public method follows the same path. It fetches parameterised query text
 * from QuerySelector, creates the result container, and hands a row-mapping callback to
 * ExecuteMesQuery (Oracle reader) or ExecuteProductAnalyseQuery (SqlClient reader). Rows are then
 * read with the class-wide CancellationToken. SetEndTime is called on each mapped row and on the
 * finished container before it is returned. Failures during execution are logged through
 * DebugTerminal and then either rethrown or turned into a null result, depending on
 * DebugTerminal.IgnoreThrow.
 */
using AnalyseToolQueryExtension.Objects;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;

namespace AnalyseToolQueryExtension
{
    public partial class Query
    {
        /// <summary>
        /// Returns every BuildInfo row the "BuildInfo" query yields for unitId, in reader order.
        /// Zero rows give a container with an empty Values list rather than null. A null result
        /// only occurs when execution fails and DebugTerminal.IgnoreThrow is set.
        /// </summary>
        public async Task<ArrayResult<BuildInfo>> GetBuildInfo(string unitId)
        {
            // locate query in external file
            string qry = QuerySelector.Get("DefaultQueries", "BuildInfo", new Dictionary<string, string>() { { ":unitId", unitId } }, true);

            // initiate array result
            ArrayResult<BuildInfo> rtn = new ArrayResult<BuildInfo>() { Name = "BuildInfo query" };

            // QuerySelector.Get runs before this try, so an error while locating or filling the
            // query text is not logged here and reaches the caller directly.
            try
            {
                // The callback receives the command built for qry and returns the container it
                // filled. rtn is created outside the lambda and captured, so the object returned
                // is the same one initialised above.
                return await ExecuteMesQuery<ArrayResult<BuildInfo>>(async (cmd) =>
                {
                    // The token is passed to the execute call and to every ReadAsync below. A
                    // cancellation can therefore stop the query before it runs or between rows,
                    // and the resulting exception lands in the catch block like any other failure.
                    OracleDataReader reader = await cmd.ExecuteReaderAsync(CancellationToken);
                    // The try/finally ties the reader's lifetime to this callback: it is disposed
                    // whether mapping finishes or a column access throws halfway through a row.
                    try
                    {
                        // Rows are consumed in the order the query returns them, and Values keeps
                        // that order.
                        while (await reader.ReadAsync(CancellationToken))
                        {
                            BuildInfo subRtn = new BuildInfo() { Name = "BuildInfo" };


                            // Text columns are read with the indexer plus ToString, so a database
                            // NULL becomes an empty string rather than null. BUILD_TYPE reaches
                            // Converters.StringToBuildType in that form.
                            subRtn.Type = Converters.StringToBuildType(reader["BUILD_TYPE"].ToString());
                            subRtn.UnitId = reader["UNIT_ID"].ToString();
                            subRtn.UnitIdType = reader["UNIT_ID_TYPE"].ToString();
                            // Date columns need the IsDBNull check because GetDateTime throws on
                            // NULL, so a NULL CREATED yields a null Created instead of an
                            // exception. Each ordinal is looked up by name, so the query may
                            // return columns in any order, but a column name absent from the
                            // result throws.
                            subRtn.Created = !reader.IsDBNull(reader.GetOrdinal("CREATED")) ? reader.GetDateTime(reader.GetOrdinal("CREATED")) : default(DateTime?);
                            subRtn.Removed = !reader.IsDBNull(reader.GetOrdinal("REMOVED")) ? reader.GetDateTime(reader.GetOrdinal("REMOVED")) : default(DateTime?);
                            subRtn.Updated = !reader.IsDBNull(reader.GetOrdinal("UPDATED")) ? reader.GetDateTime(reader.GetOrdinal("UPDATED")) : default(DateTime?);
                            subRtn.Material = reader["MATERIAL"].ToString();
                            subRtn.Description = reader["DESCRIPTION"].ToString();

                            // mark as end of record collection
                            subRtn.SetEndTime();
                            // The row's end time is set before it is added, so every element in
                            // Values already carries its own end mark.
                            rtn.Values.Add(subRtn);
                        }

                        // mark as end of record collection
                        rtn.SetEndTime();

                        // Returning from inside the try still runs the finally below, so the
                        // reader is closed before the container leaves the callback.
                        return rtn;
                    }
                    finally
                    {
                        reader?.Dispose();
                    }
                }, qry);
            }
            catch (Exception ex)
            {
                // Only the message is logged; the stack trace survives only in the rethrow branch
                // below.
                DebugTerminal.Send("QueryException : " + ex.Message);
                // With IgnoreThrow set, the caller gets null instead of a container, so null means
                // the query failed, which is distinct from an empty Values list. Otherwise, throw;
                // rethrows the original exception with its stack trace intact.
                if (DebugTerminal.IgnoreThrow) return null;
                else throw;
            }
        }

        /// <summary>
        /// Maps at most one row of the "CarrierInfo" query onto a single CarrierSubUnitInfo for the
        /// given unitId.
        /// </summary>
        public async Task<CarrierSubUnitInfo> GetCarrierSubUnitInfo(string unitId)
        {
            // locate query in external file
            string qry = QuerySelector.Get("DefaultQueries", "CarrierInfo", new Dictionary<string, string>() { { ":unitId", unitId } }, true);

            // initiate result
            CarrierSubUnitInfo rtn = new CarrierSubUnitInfo() { Name = "Carrier SubUnitInfo query" };

            try
            {
                return await ExecuteMesQuery<CarrierSubUnitInfo>(async (cmd) =>
                {
                    OracleDataReader reader = await cmd.ExecuteReaderAsync(CancellationToken);
                    try
                    {
                        // Uses if rather than while, so only the first row is read and any further
                        // rows are ignored. With no rows the method still returns rtn, carrying
                        // only its Name and end time, so an empty result is not signalled by null.
                        if (await reader.ReadAsync(CancellationToken))
                        {
                            rtn.UnitId = reader["SUBUNIT_ID"].ToString();
                            rtn.CarrierId = reader["CAR_ID"].ToString();
                            rtn.CarrierIdType = reader["CAR_ID_TYPE"].ToString();
                            rtn.Position = reader["POS_ID"].ToString();
                            // A NULL in CREATED or DELETED leaves the property null rather than a
                            // default date, so callers can check HasValue to see whether the
                            // column was set.
                            rtn.Created = !reader.IsDBNull(reader.GetOrdinal("CREATED")) ? reader.GetDateTime(reader.GetOrdinal("CREATED")) : default(DateTime?);
                            rtn.Deleted = !reader.IsDBNull(reader.GetOrdinal("DELETED")) ? reader.GetDateTime(reader.GetOrdinal("DELETED")) : default(DateTime?);
                        }

                        // mark as end of record collection
                        rtn.SetEndTime();

                        return rtn;
                    }
                    finally
                    {
                        reader?.Dispose();
                    }
                }, qry);
            }
            catch (Exception ex)
            {
                DebugTerminal.Send("QueryException : " + ex.Message);
                if (DebugTerminal.IgnoreThrow) return null;
                else throw;
            }
        }

        /// <summary>
        /// Returns all carrier rows the "CarriersInfo" query yields for unitId. Besides the
        /// sub-unit columns, each row carries carrier type, lock, capacity, location, status,
        /// supplier and usage fields.
        /// </summary>
        public async Task<ArrayResult<CarrierInfo>> GetCarriersInfo(string unitId)
        {
            // locate query in external file
            string qry = QuerySelector.Get("DefaultQueries", "CarriersInfo", new Dictionary<string, string>() { { ":unitId", unitId } }, true);

            // initiate array result
            ArrayResult<CarrierInfo> rtn = new ArrayResult<CarrierInfo>() { Name = "CarrierInfo query" };

            try
            {
                return await ExecuteMesQuery<ArrayResult<CarrierInfo>>(async (cmd) =>
                {
                    OracleDataReader reader = await cmd.ExecuteReaderAsync(CancellationToken);
                    try
                    {
                        while (await reader.ReadAsync(CancellationToken))
                        {
                            CarrierInfo subRtn = new CarrierInfo() { Name = "CarrierInfo" };

                            subRtn.UnitId = reader["SUBUNIT_ID"].ToString();
                            subRtn.CarrierId = reader["CAR_ID"].ToString();
                            subRtn.CarrierIdType = reader["CAR_ID_TYPE"].ToString();
                            subRtn.Position = reader["POS_ID"].ToString();
                            subRtn.Created = !reader.IsDBNull(reader.GetOrdinal("CREATED")) ? reader.GetDateTime(reader.GetOrdinal("CREATED")) : default(DateTime?);
                            // This query names the deletion column DELETED_DATE, whereas the
                            // sub-unit queries use DELETED. The name here must match the query
                            // text in the external file.
                            subRtn.Deleted = !reader.IsDBNull(reader.GetOrdinal("DELETED_DATE")) ? reader.GetDateTime(reader.GetOrdinal("DELETED_DATE")) : default(DateTime?);
                            subRtn.CarrierType = reader["CAR_TYPE"].ToString();
                            // bool.TryParse accepts only "True" or "False" (any case, surrounding
                            // whitespace allowed). HAS_DELETED values such as "1" or "Y", or a
                            // NULL read as an empty string, all end as false, and a failed parse
                            // never throws.
                            subRtn.HasDeleted = bool.TryParse(reader["HAS_DELETED"].ToString(), out bool hasDeleted) && hasDeleted;
                            subRtn.LockId = reader["LOCK_DESCRIPT"].ToString();
                            // Capacities are parsed from text so that NULL and non-integer values
                            // become null instead of throwing. POS_MAX "12" gives 12, while a NULL
                            // POS_MAX gives "" and therefore null, as does a value like "12.5".
                            subRtn.MaxCapacity = int.TryParse(reader["POS_MAX"].ToString(), out int maxCapacity) ? maxCapacity : default(int?);
                            subRtn.ActualCapacity = int.TryParse(reader["POS_ACTUAL"].ToString(), out int actualCapacity) ? actualCapacity : default(int?);
                            subRtn.ShortDescription = reader["DESCRIPTION_SHORT"].ToString();
                            subRtn.LongDescription = reader["DESCRIPTION_LONG"].ToString();
                            subRtn.LocationId = reader["LOCATION_ID"].ToString();
                            subRtn.Status = reader["STATUS"].ToString();
                            subRtn.SupplierId = reader["SUPPLIER_ID"].ToString();
                            // USE_COUNTER follows the same rule: only text that parses as a whole
                            // Int32 gives a value. Anything else, including numbers beyond the
                            // Int32 range, gives null.
                            subRtn.UseCount = int.TryParse(reader["USE_COUNTER"].ToString(), out int useCount) ? useCount : default(int?);

                            // mark as end of record collection
                            subRtn.SetEndTime();
                            rtn.Values.Add(subRtn);
                        }

                        // mark as end of record collection
                        rtn.SetEndTime();

                        return rtn;
                    }
                    finally
                    {
                        reader?.Dispose();
                    }
                }, qry);
            }
            catch (Exception ex)
            {
                DebugTerminal.Send("QueryException : " + ex.Message);
                if (DebugTerminal.IgnoreThrow) return null;
                else throw;
            }
        }

        /// <summary>
        /// Lists all sub-units held by one carrier, identified by both its id and its id type. Both
        /// values fill the :carrierId and :idType placeholders of the "OpCarrierSubunitInfo" query,
        /// and no matches leave an empty Values list.
        /// </summary>
        public async Task<ArrayResult<CarrierSubUnitInfo>> GetCarrierSubUnitsInfo(string carrierId, string carrierIdType)
        {
            // locate query in external file
            string qry = QuerySelector.Get("DefaultQueries", "OpCarrierSubunitInfo", new Dictionary<string, string>() { { ":carrierId", carrierId }, { ":idType", carrierIdType } }, true);

            // initiate array result
            ArrayResult<CarrierSubUnitInfo> rtn = new ArrayResult<CarrierSubUnitInfo>() { Name = "Carrier SubUnitsInfo query" };

            try
            {
                return await ExecuteMesQuery<ArrayResult<CarrierSubUnitInfo>>(async (cmd) =>
                {
                    OracleDataReader reader = await cmd.ExecuteReaderAsync(CancellationToken);
                    try
                    {
                        while (await reader.ReadAsync(CancellationToken))
                        {
                            CarrierSubUnitInfo subRtn = new CarrierSubUnitInfo() { Name = "Carrier SubUnitInfo" };

                            subRtn.UnitId = reader["SUBUNIT_ID"].ToString();
                            // Unlike GetCarrierSubUnitInfo, this mapping also reads
                            // SUBUNIT_ID_TYPE, so these rows carry UnitIdType while the single-row
                            // variant leaves it unset.
                            subRtn.UnitIdType = reader["SUBUNIT_ID_TYPE"].ToString();
                            subRtn.CarrierId = reader["CAR_ID"].ToString();
                            subRtn.CarrierIdType = reader["CAR_ID_TYPE"].ToString();
                            subRtn.Position = reader["POS_ID"].ToString();
                            subRtn.Created = !reader.IsDBNull(reader.GetOrdinal("CREATED")) ? reader.GetDateTime(reader.GetOrdinal("CREATED")) : default(DateTime?);
                            subRtn.Deleted = !reader.IsDBNull(reader.GetOrdinal("DELETED")) ? reader.GetDateTime(reader.GetOrdinal("DELETED")) : default(DateTime?);

                            // mark as end of record collection
                            subRtn.SetEndTime();
                            rtn.Values.Add(subRtn);
                        }

                        // mark as end of record collection
                        rtn.SetEndTime();

                        return rtn;
                    }
                    finally
                    {
                        reader?.Dispose();
                    }
                }, qry);
            }
            catch (Exception ex)
            {
                DebugTerminal.Send("QueryException : " + ex.Message);
                if (DebugTerminal.IgnoreThrow) return null;
                else throw;
            }
        }

        /// <summary>
        /// Reads analysis records for unitId through ExecuteProductAnalyseQuery, which hands over a
        /// SqlClient command instead of an Oracle one. The mapping pattern is otherwise the same as
        /// in the methods above.
        /// </summary>
        public async Task<ArrayResult<ProductAnalyzeInfo>> GetProductAnalyseInfo(string unitId)
        {
            // locate query in external file
            string qry = QuerySelector.Get("DefaultQueries", "ProductAnalyseInfo", new Dictionary<string, string>() { { ":unitId", unitId } }, true);

            // initiate array result
            ArrayResult<ProductAnalyzeInfo> rtn = new ArrayResult<ProductAnalyzeInfo>() { Name = "ProductAnalyseInfo" };

            try
            {
                return await ExecuteProductAnalyseQuery<ArrayResult<ProductAnalyzeInfo>>(async (cmd) =>
                {
                    // SqlDataReader follows the same IsDBNull and GetDateTime rules as the Oracle
                    // reader, so the NULL handling below matches the methods above.
                    SqlDataReader reader = await cmd.ExecuteReaderAsync(CancellationToken);
                    try
                    {
                        while (await reader.ReadAsync(CancellationToken))
                        {
                            ProductAnalyzeInfo subRtn = new ProductAnalyzeInfo() { Name = "ProductAnalyseInfo" };
                            // Each record pairs a recording side (FullName, DetectionDate,
                            // DetectionStation, DetectedFault, Status) with an analysis side. The
                            // analysis properties are read from FullName2, Date2, CauserStation,
                            // Status2, AnalyzeState and Message.
                            subRtn.RecordUser = reader["FullName"].ToString();
                            subRtn.RecordDate = !reader.IsDBNull(reader.GetOrdinal("DetectionDate")) ? reader.GetDateTime(reader.GetOrdinal("DetectionDate")) : default(DateTime?);
                            subRtn.RecordStation = reader["DetectionStation"].ToString();
                            subRtn.RecordFault = reader["DetectedFault"].ToString();
                            subRtn.RecordStatus = reader["Status"].ToString();
                            subRtn.AnalyzeUser = reader["FullName2"].ToString();
                            subRtn.AnalyzeDate = !reader.IsDBNull(reader.GetOrdinal("Date2")) ? reader.GetDateTime(reader.GetOrdinal("Date2")) : default(DateTime?);
                            subRtn.AnalyzeStation = reader["CauserStation"].ToString();
                            subRtn.AnalyzeStatus = reader["Status2"].ToString();
                            subRtn.AnalyzeState = reader["AnalyzeState"].ToString();
                            subRtn.AnalyzeDescription = reader["Message"].ToString();

                            // mark as end of record collection
                            subRtn.SetEndTime();
                            rtn.Values.Add(subRtn);
                        }

                        // mark as end of record collection
                        rtn.SetEndTime();

                        return rtn;
                    }
                    finally
                    {
                        reader?.Dispose();
                    }
                }, qry);
            }
            catch (Exception ex)
            {
                DebugTerminal.Send("QueryException : " + ex.Message);
                if (DebugTerminal.IgnoreThrow) return null;
                else throw;
            }
        }

        /// <summary>
        /// Returns the full column set for unitId from the "ProductAnalyseAllInfo" query, using the
        /// same SqlClient execution path as GetProductAnalyseInfo.
        /// </summary>
        public async Task<ArrayResult<ProductAnalyzeAllInfo>> GetProductAnalyseAllInfo(string unitId)
        {
            // locate query in external file
            string qry = QuerySelector.Get("DefaultQueries", "ProductAnalyseAllInfo", new Dictionary<string, string>() { { ":unitId", unitId } }, true);

            // initiate array result
            ArrayResult<ProductAnalyzeAllInfo> rtn = new ArrayResult<ProductAnalyzeAllInfo>() { Name = "ProductAnalyseAllInfo array" };

            try
            {
                return await ExecuteProductAnalyseQuery<ArrayResult<ProductAnalyzeAllInfo>>(async (cmd) =>
                {
                    SqlDataReader reader = await cmd.ExecuteReaderAsync(CancellationToken);
                    try
                    {
                        while (await reader.ReadAsync(CancellationToken))
                        {
                            ProductAnalyzeAllInfo subRtn = new ProductAnalyzeAllInfo() { Name = "ProductAnalyseAllInfo" };

                            subRtn.Plant = reader["Plant"].ToString();
                            subRtn.Building = reader["Building"].ToString();
                            subRtn.FocusFactory = reader["FocusFactory"].ToString();
                            subRtn.ProductFamily = reader["ProductFamily"].ToString();
                            subRtn.AccountingProductFamily = reader["AccountingProductFamily"].ToString();
                            subRtn.UnitId = reader["UnitId"].ToString();
                            subRtn.UnitIdType = reader["UnitIdType"].ToString();
                            subRtn.SubsetId = reader["SubsetId"].ToString();
                            // Property and column names differ in several places, for example
                            // Material from SAP_ID, Order from OrderName and UserFullName from
                            // FullName. Renaming a property does not change which column it reads.
                            subRtn.Material = reader["SAP_ID"].ToString();
                            subRtn.Location = reader["Location"].ToString();
                            subRtn.Order = reader["OrderName"].ToString();
                            subRtn.ProductionVersion = reader["ProductionVersion"].ToString();
                            subRtn.Customer = reader["Customer"].ToString();
                            subRtn.ProductType = reader["ProductType"].ToString();
                            subRtn.Subgroup = reader["Subgroup"].ToString();
                            subRtn.DetectionProduction = reader["DetectionProduction"].ToString();
                            subRtn.DetectionLine = reader["DetectionLine"].ToString();
                            subRtn.DetectionStation = reader["DetectionStation"].ToString();
                            subRtn.DetectionOperationNumber = reader["DetectionOperationNumber"].ToString();
                            subRtn.DetectionWorkCenterGroup = reader["DetectionWorkCenterGroup"].ToString();
                            subRtn.DetectedFault = reader["DetectedFault"].ToString();
                            subRtn.DetectionParams = reader["DetectionParams"].ToString();
                            subRtn.Status = reader["Status"].ToString();
                            subRtn.AnalyzeState = reader["AnalyzeState"].ToString();
                            subRtn.DetectionDate = !reader.IsDBNull(reader.GetOrdinal("DetectionDate")) ? reader.GetDateTime(reader.GetOrdinal("DetectionDate")) : default(DateTime?);
                            // Week is read with GetInt32, which requires the column to arrive as a
                            // 32-bit integer. Other numeric types raise InvalidCastException,
                            // which the catch block below logs.
                            subRtn.Week = !reader.IsDBNull(reader.GetOrdinal("Week")) ? reader.GetInt32(reader.GetOrdinal("Week")) : default(int?);
                            subRtn.Shift = reader["Shift"].ToString();
                            subRtn.Message = reader["Message"].ToString();
                            subRtn.CauserBuilding = reader["CauserBuilding"].ToString();
                            subRtn.CauserProduction = reader["CauserProduction"].ToString();
                            subRtn.CauserLine = reader["CauserLine"].ToString();
                            subRtn.CauserStation = reader["CauserStation"].ToString();
                            subRtn.CauserFault = reader["CauserFault"].ToString();
                            subRtn.CauserParams = reader["CauserParams"].ToString();
                            subRtn.Status2 = reader["Status2"].ToString();
                            subRtn.Date2 = !reader.IsDBNull(reader.GetOrdinal("Date2")) ? reader.GetDateTime(reader.GetOrdinal("Date2")) : default(DateTime?);
                            subRtn.Protocol = reader["Protocol"].ToString();
                            subRtn.ProtocolType = reader["ProtocolType"].ToString();
                            subRtn.CostCollector = reader["CostCollector"].ToString();
                            // Price and PredictedPrice stay strings, so the column text is kept
                            // unparsed and a NULL becomes empty.
                            subRtn.Price = reader["Price"].ToString();
                            subRtn.ComputerName = reader["ComputerName"].ToString();
                            subRtn.UserName = reader["UserName"].ToString();
                            subRtn.UserFullName = reader["FullName"].ToString();
                            subRtn.UserName2 = reader["UserName2"].ToString();
                            subRtn.UserFullName2 = reader["FullName2"].ToString();
                            subRtn.MesStation = reader["MESStation"].ToString();
                            subRtn.MesDate = !reader.IsDBNull(reader.GetOrdinal("MESDate")) ? reader.GetDateTime(reader.GetOrdinal("MESDate")) : default(DateTime?);
                            subRtn.PredictedPrice = reader["PredictedPrice"].ToString();
                            subRtn.CarrierId = reader["CarrierID"].ToString();
                            // The indexer looks the column up by exactly the name
                            // CarrirerPosition. If the query returns no column with that name,
                            // this line throws IndexOutOfRangeException and the whole query fails.
                            subRtn.CarrierPosition = reader["CarrirerPosition"].ToString();
                            subRtn.TransactionType = reader["TransactionType"].ToString();

                            // mark as end of record collection
                            subRtn.SetEndTime();
                            rtn.Values.Add(subRtn);
                        }

                        // mark as end of record collection
                        rtn.SetEndTime();

                        return rtn;
                    }
                    finally
                    {
                        reader?.Dispose();
                    }
                }, qry);
            }
            catch (Exception ex)
            {
                // Handles errors the same way as the other methods: the error text goes to
                // DebugTerminal, and the caller receives either null or the rethrown exception.
                DebugTerminal.Send("QueryException : " + ex.Message);
                if (DebugTerminal.IgnoreThrow) return null;
                else throw;
            }
        }
    }
}
