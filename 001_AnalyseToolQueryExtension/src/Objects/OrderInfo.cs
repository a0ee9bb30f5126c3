/*
 * Plain data holders for production orders. OrderInfo carries one order's header: its identifiers,
 * material, plan, dates, quantities and lock. OrderIntegration carries one material row tied to an
 * order step.
 */
using System;

namespace AnalyseToolQueryExtension.Objects
{
    /// <summary>
    /// Header of a production order.
    /// </summary>
    public class OrderInfo : QueryResult
    {
        public string Job { get; set; } = string.Empty;
        public string JobType { get; set; } = string.Empty;
        public string OrderNumber { get; set; } = string.Empty;

        public string Material { get; set; } = string.Empty;
        public string MaterialType { get; set; } = string.Empty;
        public string MaterialGroup { get; set; } = string.Empty;
        public string MaterialVersion { get; set; } = string.Empty;

        public string PPlan { get; set; } = string.Empty;
        public string PPlanVersion { get; set; } = string.Empty;
        /// <summary>
        /// Dates are nullable and start as null, so an unknown date stays null rather than being a
        /// default date. The text fields start as empty strings instead.
        /// </summary>
        public DateTime? PPlanReleased { get; set; } = null;
        public bool PPlanComplete { get; set; } = false;

        public string ProductionArea { get; set; } = string.Empty;
        public string Priority { get; set; } = string.Empty;
        public string UserComment { get; set; } = string.Empty;
        public string UserStringId { get; set; } = string.Empty;

        public DateTime? HistoryUpdated { get; set; } = null;
        public DateTime? Terminated { get; set; } = null;
        public DateTime? CreationComplete { get; set; } = null;
        public DateTime? TargetStart { get; set; } = null;
        public DateTime? TargetEnd { get; set; } = null;
        public DateTime? ProcessStart { get; set; } = null;
        public DateTime? ProcessEnd { get; set; } = null;
        public DateTime? Created { get; set; } = null;
        public DateTime? Updated { get; set; } = null;

        /// <summary>
        /// Quantities are nullable, so a count the query does not supply stays null and is not read
        /// as zero.
        /// </summary>
        public int? QtyTotal { get; set; } = null;
        public int? QtyStarted { get; set; } = null;
        public int? QtyYield { get; set; } = null;
        public int? QtyLoss { get; set; } = null;
        public int? QtyRemoved { get; set; } = null;
        public int? QtyReceived { get; set; } = null;
        public int? QtyYieldTotal { get; set; } = null;
        public int? QtyYieldTarget { get; set; } = null;

        public bool IsHistory { get; set; } = false;

        public string LockId { get; set; } = string.Empty;
        /// <summary>
        /// LockInfo starts as null and is set separately from LockId. A non-empty LockId alone does
        /// not fill it.
        /// </summary>
        public LockInfoShort LockInfo { get; set; } = null;
    }

    /// <summary>
    /// A material built in at a step of an order, or listed in a material's BOM.
    /// </summary>
    public class OrderIntegration : QueryResult
    {
        public string Job { get; set; } = string.Empty;
        public string ProcessStep { get; set; } = string.Empty;
        public string ProcessStepId { get; set; } = string.Empty;
        public string Material { get; set; } = string.Empty;
        public string MaterialType { get; set; } = string.Empty;
        public string MaterialGroup { get; set; } = string.Empty;
        public string MaterialName { get; set; } = string.Empty;
        /// <summary>
        /// Qty is a double, so fractional amounts are kept. It defaults to 0 rather than null, so a
        /// missing quantity cannot be told apart from a real zero.
        /// </summary>
        public double Qty { get; set; } = 0;
    }
}
