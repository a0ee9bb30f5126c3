using System;
using System.Collections.Generic;

namespace AnalyseToolQueryExtension.Objects
{
    /// <summary>
    /// Everything GetUnitInfo gathers about one unit: WIP and MAMA rows, the neighbour unit ids,
    /// built-in parts, EVA runs, carrier and product analyses.
    /// </summary>
    public class UnitInfo : QueryResult
    {
        public string UnitId { get; set; } = string.Empty;
        public string UnitIdType { get; set; } = string.Empty;
        public string Material { get; set; } = string.Empty;
        public string Order { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;

        public string BeforeUnitId { get; set; } = null;
        public string AfterUnitId { get; set; } = null;

        public List<WipInfo> WipInfo { get; set; } = null;
        public WipInfo ActualWipInfo { get; set; } = null;
        public MamaInfo MamaInfo { get; set; } = null;
        public UnitLocation Location { get; set; } = UnitLocation.None;
        public LockInfoShort LockInfoShort { get; set; } = null;

        public bool OrderIsTerminated { get; set; } = false;
        public bool OrderIsLocked { get; set; } = false;

        public List<BuildInfo> BuildInfos { get; set; } = null;
        public List<EvaInfo> EvaInfo { get; set; } = null;
        public CarrierSubUnitInfo CarrierUnitInfo { get; set; } = null;
        public List<CarrierSubUnitInfo> CurrentCarrierUnitInfos { get; set; } = null;
        public List<ProductAnalyzeInfo> ProductAnalyzeInfo { get; set; } = null;
    }

    /// <summary>
    /// One WIP row of a unit (online or history).
    /// </summary>
    public class WipInfo : QueryResult
    {
        public string Order { get; set; } = string.Empty;
        public DateTime? OrderTerminated { get; set; } = null;
        public string OrderLockId { get; set; } = string.Empty;
        public string UnitId { get; set; } = string.Empty;
        public string UnitIdType { get; set; } = string.Empty;
        public string SubsetId { get; set; } = string.Empty;
        public string Process { get; set; } = string.Empty;
        public string Material { get; set; } = string.Empty;
        public string Equipment { get; set; } = string.Empty;
        public string Station { get; set; } = string.Empty;
        public string StationDescription { get; set; } = string.Empty;
        public UnitResult Result { get; set; } = UnitResult.None;
        public bool IsHistory { get; set; } = false;

        public DateTime? Created { get; set; } = null;
        public DateTime? Updated { get; set; } = null;

        public string LockId { get; set; } = string.Empty;
        public LockInfoShort LockInfo { get; set; } = null;

        /// <summary>
        /// The scrap record that an actual record replaced (see GetUnitInfo).
        /// </summary>
        public WipInfo LatestStatus { get; set; } = null;
    }

    /// <summary>
    /// MAMA (unit master) record of a unit.
    /// </summary>
    public class MamaInfo : QueryResult
    {
        public string UnitId { get; set; } = string.Empty;
        public string UnitIdType { get; set; } = string.Empty;
        public string Material { get; set; } = string.Empty;
        public string LockId { get; set; } = string.Empty;
        public LockInfoShort LockInfo { get; set; } = null;
    }

    /// <summary>
    /// The lock of a unit or an order as the row queries carry it.
    /// </summary>
    public class LockInfoShort : QueryResult
    {
        public string Id { get; set; } = string.Empty;
        public string StepId { get; set; } = string.Empty;
        public string Operator { get; set; } = string.Empty;
        public string Comment { get; set; } = string.Empty;
        public DateTime? Created { get; set; } = null;
    }

    /// <summary>
    /// A lock record with its unlock data.
    /// </summary>
    public class LockInfo : QueryResult
    {
        public string Order { get; set; } = string.Empty;
        public string LockId { get; set; } = string.Empty;
        public string LockOperator { get; set; } = string.Empty;
        public string LockComment { get; set; } = string.Empty;
        public string LockFrom { get; set; } = string.Empty;
        public DateTime? LockCreated { get; set; } = null;
        public DateTime? LockDeleted { get; set; } = null;
        public string UnlockOperator { get; set; } = string.Empty;
        public string UnlockComment { get; set; } = string.Empty;
    }

    /// <summary>
    /// A part or semi-finished unit built into (or removed from) a unit.
    /// </summary>
    public class BuildInfo : QueryResult
    {
        public BuildType Type { get; set; } = BuildType.None;
        public string UnitId { get; set; } = string.Empty;
        public string UnitIdType { get; set; } = string.Empty;
        public string Material { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public DateTime? Created { get; set; } = null;
        public DateTime? Removed { get; set; } = null;
        public DateTime? Updated { get; set; } = null;
    }
}
