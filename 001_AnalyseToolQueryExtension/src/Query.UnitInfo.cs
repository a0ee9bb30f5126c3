/*
 * Builds a UnitInfo for one unit id by awaiting a series of lookups one at a time, and returns
 * null without querying when the id is null or empty. The WIP rows are reduced to one chosen
 * record, which sets material, type, order, location and lock. A MAMA record that has a unit id is
 * then applied on top, either merged into "(WIP) … | (MAMA) …" strings or replacing the WIP
 * values. The order of steps matters: the after-unit lookup takes the before-unit result, and the
 * MAMA branch reads the ActualWipInfo chosen earlier. QueryLogging holds one process-wide
 * QueryLogConfig that gates logging and shortens SQL text.
 */
using AnalyseToolQueryExtension.Objects;
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace AnalyseToolQueryExtension
{
    public partial class Query
    {
        // UnitInfo query UnitId-re

        public async Task<UnitInfo> GetUnitInfo(string unitId)
        {
            UnitInfo unitInfo = null;

            if (!string.IsNullOrEmpty(unitId))
            {

                unitInfo = new UnitInfo()
                {
                    Name = "UnitInfo query"
                };

                unitInfo.UnitId = unitId;

                unitInfo.BeforeUnitId = (await GetBeforeUnitId(unitId)).Value;
                // AfterUnitId is looked up with the BeforeUnitId from the line above, so these two
                // calls must stay in this order.
                unitInfo.AfterUnitId = (await GetAfterUnitId(unitId, unitInfo.BeforeUnitId)).Value;

                unitInfo.WipInfo = (await GetWipInfo(unitId)).Values;

                MamaInfo mamaInfo = (await GetMamaInfo(unitId));
                unitInfo.MamaInfo = mamaInfo;

                // Több azonos serial rekord kezelése.
                if (unitInfo.WipInfo?.Count > 0)
                {
                    // The first row, in whatever order GetWipInfo returns, is the default choice
                    // before the Scrap and None rules below.
                    WipInfo wipInfo = unitInfo.WipInfo.First();

                    // This is null when no row has an Updated value, and then the first row is
                    // kept unchanged.
                    WipInfo actualWipInfo = unitInfo.WipInfo
                                                    .Where(x => x.Updated != null)
                                                    .OrderByDescending(x => x.Updated)
                                                    .FirstOrDefault();

                    // Terméken egyedül a 30-as státusz lehet åjra megkezdve.
                    // De van selejtezéskor is rekord insert a wip_serials táblába azonos unit-al
                    // ezért a másodlagos rekordot, mint valóságos berögzítést információként hozzáfüznünk.
                    if (actualWipInfo != null)
                    {
                        // Example: the first row is Scrap and a Pass row has the latest Updated.
                        // The Pass row becomes the chosen record, and the Scrap row is kept on it
                        // as LatestStatus.
                        if (wipInfo.Result == UnitResult.Scrap)
                        {
                            actualWipInfo.LatestStatus = wipInfo;
                            wipInfo = actualWipInfo;
                        }
                        else if (wipInfo.Result == UnitResult.None && actualWipInfo.Result != UnitResult.None )
                        {
                            wipInfo = actualWipInfo;
                        }
                    }

                    unitInfo.ActualWipInfo = wipInfo;

                    unitInfo.Material = wipInfo.Material;
                    unitInfo.UnitIdType = wipInfo.UnitIdType;
                    unitInfo.Order = wipInfo.Order;

                    // Result values not listed here leave Location at whatever it already holds.
                    unitInfo.Location = wipInfo.Result switch
                    {
                        UnitResult.Pass or UnitResult.Fail or UnitResult.Scrap or UnitResult.Learning => UnitLocation.Wip,
                        UnitResult.None => UnitLocation.None,
                        _ => unitInfo.Location,
                    };

                    // A history row that has a result overrides the Wip location above.
                    if (wipInfo.IsHistory && wipInfo.Result != UnitResult.None)
                    {
                        unitInfo.Location = UnitLocation.WipHistory;
                    }

                    // A LockId of "0" counts as no lock, the same as an empty one.
                    if (!string.IsNullOrWhiteSpace(wipInfo.LockId) && wipInfo.LockId != "0")
                    {
                        unitInfo.LockInfoShort = wipInfo.LockInfo;
                    }

                    // The product-analyse material name is tried first, and the WIP material name
                    // is used only when it comes back blank. ActualWipInfo is wipInfo at this
                    // point, so both calls use the same material.
                    StringResult description = await GetProductAnalyseMaterialName(wipInfo.Material);
                    
                    if (string.IsNullOrWhiteSpace(description.Value))
                    {
                        description = await GetWipMaterialName(unitInfo.ActualWipInfo.Material);
                    }

                    unitInfo.Description = description.Value;
                }

                // This branch runs after the WIP branch and overwrites Location, Material,
                // UnitIdType and Description.
                if (!string.IsNullOrWhiteSpace(mamaInfo?.UnitId))
                {
                    StringResult description = await GetProductAnalyseMaterialName(mamaInfo.Material);

                    if (string.IsNullOrWhiteSpace(description.Value))
                    {
                        description = await GetWipMaterialName(mamaInfo.Material);
                    }

                    // When both a WIP record with a result and a MAMA record exist, both values
                    // are joined. Example: WIP material A and MAMA material B give "(WIP) A |
                    // (MAMA) B".
                    if (unitInfo.ActualWipInfo != null && unitInfo.ActualWipInfo.Result != UnitResult.None && !string.IsNullOrWhiteSpace(unitInfo.ActualWipInfo.UnitId))
                    {
                        StringResult description2 = await GetProductAnalyseMaterialName(unitInfo.ActualWipInfo.Material);

                        if (string.IsNullOrWhiteSpace(description2.Value))
                        {
                            description2 = await GetWipMaterialName(unitInfo.ActualWipInfo.Material);
                        }

                        unitInfo.Description = $"(WIP) {description2.Value} | (MAMA) {description.Value}";
                        unitInfo.UnitIdType = $"(WIP) {unitInfo.ActualWipInfo.UnitIdType} | (MAMA) {mamaInfo.UnitIdType}";
                        unitInfo.Material = $"(WIP) {unitInfo.ActualWipInfo.Material} | (MAMA) {mamaInfo.Material}";

                        unitInfo.Location = unitInfo.ActualWipInfo.IsHistory ? UnitLocation.WipHistory : UnitLocation.Wip;
                    }
                    else
                    {
                        unitInfo.Location = UnitLocation.Mama;
                        unitInfo.Material = mamaInfo.Material;
                        unitInfo.UnitIdType = mamaInfo.UnitIdType;
                        unitInfo.Description = description.Value;
                    }

                    // When the MAMA lock is set, it replaces any LockInfoShort taken from the WIP
                    // record.
                    if (mamaInfo.LockId != null && mamaInfo.LockId != "0")
                    {
                        unitInfo.LockInfoShort = mamaInfo.LockInfo;
                    }
                }

                // Both order flags are false when no WIP record was chosen.
                unitInfo.OrderIsTerminated = unitInfo.ActualWipInfo?.OrderTerminated != null;
                unitInfo.OrderIsLocked = !string.IsNullOrWhiteSpace(unitInfo.ActualWipInfo?.OrderLockId) && unitInfo.ActualWipInfo?.OrderLockId != "0";

                unitInfo.BuildInfos = (await GetBuildInfo(unitId)).Values;

                unitInfo.EvaInfo = (await GetEvaInfo(unitId)).Values;
                // Only failed EVA runs get a further query for their failed test runs, made one
                // run at a time.
                foreach (EvaInfo evaInfo in unitInfo?.EvaInfo?.Where(e => e.Result == UnitResult.Fail))
                {
                    evaInfo.FailRuns = (await GetEvaFailTestRunInfo(unitId, evaInfo.RunKey, evaInfo.RunSeq)).Values;
                }

                unitInfo.CarrierUnitInfo = await GetCarrierSubUnitInfo(unitId);
                // Units on the same carrier are fetched only when this unit was found on a
                // carrier.
                if (unitInfo.CarrierUnitInfo != null)
                {
                    unitInfo.CurrentCarrierUnitInfos = (await GetCarrierSubUnitsInfo(unitInfo.CarrierUnitInfo.CarrierId, unitInfo.CarrierUnitInfo.CarrierIdType))?.Values;
                }

                unitInfo.ProductAnalyzeInfo = (await GetProductAnalyseInfo(unitId)).Values;

                // SetEndTime is called after every lookup has finished.
                unitInfo.SetEndTime();
            }

            return unitInfo;
        }
    }

    /// <summary>
    /// Logging is off for both databases by default, with Basic detail and a 2000-character SQL
    /// limit.
    /// </summary>
    public sealed class QueryLogConfig
    {
        public bool MesEnabled { get; set; } = false;
        public QueryLogDetail MesDetail { get; set; } = QueryLogDetail.Basic;

        public bool PaEnabled { get; set; } = false;
        public QueryLogDetail PaDetail { get; set; } = QueryLogDetail.Basic;

        public int MaxSqlLen { get; set; } = 2000;
    }

    public static class QueryLogging
    {
        /// <summary>
        /// One shared setting for the whole process; Configure replaces it, and passing null
        /// restores the defaults.
        /// </summary>
        private static QueryLogConfig _cfg = new QueryLogConfig();

        public static void Configure(QueryLogConfig cfg) => _cfg = cfg ?? new QueryLogConfig();

        /// <summary>
        /// Logging is on only when it is enabled and its detail level is not None; the same holds
        /// for PaOn.
        /// </summary>
        public static bool MesOn => _cfg.MesEnabled && _cfg.MesDetail != QueryLogDetail.None;
        public static bool PaOn => _cfg.PaEnabled && _cfg.PaDetail != QueryLogDetail.None;

        public static QueryLogDetail MesDetail => _cfg.MesDetail;
        public static QueryLogDetail PaDetail => _cfg.PaDetail;

        public static string TrimSql(string sql)
        {
            if (string.IsNullOrWhiteSpace(sql)) return "";
            var s = sql.Replace("\r"," ").Replace("\n"," ").Trim();
            // A MaxSqlLen of zero or less turns off truncation. Example: a 2500-character
            // statement with the default limit keeps its first 2000 characters and gets "
            // ...[truncated]" appended.
            if (_cfg.MaxSqlLen > 0 && s.Length > _cfg.MaxSqlLen)
                return s.Substring(0, _cfg.MaxSqlLen) + " ...[truncated]";
            return s;
        }
    }
}
