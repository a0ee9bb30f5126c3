using System;

namespace AnalyseToolQueryExtension.Objects
{
    /// <summary>
    /// The place of a unit on a carrier.
    /// </summary>
    public class CarrierSubUnitInfo : QueryResult
    {
        public string UnitId { get; set; } = string.Empty;
        public string UnitIdType { get; set; } = string.Empty;
        public string CarrierId { get; set; } = string.Empty;
        public string CarrierIdType { get; set; } = string.Empty;
        public string Position { get; set; } = string.Empty;
        public DateTime? Created { get; set; } = null;
        public DateTime? Deleted { get; set; } = null;

        /// <summary>
        /// The unit has been taken off the carrier.
        /// </summary>
        public bool IsDeleted => Deleted.HasValue;
    }

    /// <summary>
    /// A carrier of a unit with its capacity and state.
    /// </summary>
    public class CarrierInfo : CarrierSubUnitInfo
    {
        public string CarrierType { get; set; } = string.Empty;
        public string LockId { get; set; } = string.Empty;
        public string ShortDescription { get; set; } = string.Empty;
        public string LongDescription { get; set; } = string.Empty;
        public string LocationId { get; set; } = string.Empty;
        public string Status { get; set; } = string.Empty;
        public string SupplierId { get; set; } = string.Empty;
        public bool HasDeleted { get; set; } = false;
        public bool IsTemporary { get; set; } = false;
        public int? MaxCapacity { get; set; } = null;
        public int? ActualCapacity { get; set; } = null;
        public int? UseCount { get; set; } = null;
    }
}
