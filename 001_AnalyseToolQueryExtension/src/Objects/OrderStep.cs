using System;
using System.Collections.Generic;

namespace AnalyseToolQueryExtension.Objects
{
    /// <summary>
    /// Description of OrderStep.
    /// </summary>
    public class OrderStep : QueryResult
    {
        /* NOTES
		 * 	 
		 * With Qty that is always calculated: Loss = QtyStart - (Yield + Fail)
		 *
		 * SubsetCounter Id is not unique for shared order model, in combination with StepId it play role of a Unit primary key 
		 * 
		 * */

        public string Job { get; set; } = string.Empty;
        /// <summary>
        /// Paired with SubsetCounter this identifies a unit, since SubsetCounter alone repeats
        /// across a shared order model.
        /// </summary>
        public string StepId { get; set; } = string.Empty;
        public string StepName { get; set; } = string.Empty;
        public string Equipment { get; set; } = string.Empty;
        public string StepDescription { get; set; } = string.Empty;
        /// <summary>
        /// Null means the index was not loaded, not index zero.
        /// </summary>
        public int? StepIndex { get; set; } = null; // Index of current step in process list
        public int? RepeatCounter { get; set; } = null; // Index of Retest (it replace commonly userd term - Child+Delta/2)
        public int? SubsetCounter { get; set; } = null; // Index of Subset
        public bool IsOptionalStep { get; set; } = false; // Show is step optional

        public DateTime? ProcessStart { get; set; } = null;
        public DateTime? ProcessEnd { get; set; } = null;

        public int? QtyCheckIn { get; set; } = null; // Qty On Wip (in the line)
        /// <summary>
        /// Holds Yield + Fail + Loss; for example 100 started with 90 yield and 6 fail leaves a
        /// loss of 4.
        /// </summary>
        public int? QtyProcessStart { get; set; } = null; // Qty count + Fail + Loss (Loss = QtyStart - (Yield + Fail) = QtyStart - Qty)

        public int? QtyProcessEnd { get;set; } = null;

        public int? QtyYield { get; set; } = null; // Qty of Qty OK on Step
        /// <summary>
        /// Derived as start minus end, so it stays null unless both quantities are known.
        /// </summary>
        public int? QtyLoss { get; set; } = null; // Calculated: QtyProcessStart - QtyProcessEnd. Qty from transactions Pass | Unscrap
        public int? QtyFail { get; set; } = null; // Qty from transactions Fail|Scrap
        /// <summary>
        /// Differs by level: the order takes step 1's start quantity, a subset takes its parent's.
        /// </summary>
        public int? QtyStartTotal { get; set; } = null; // Calculated on server: for the Order == QtyStart of steo 1, for Subset == QtyStart of Parent. In case OR not found - sum of QtyStart by all records contain specific step Id
        /// <summary>
        /// Sums yield, fail and loss over all records, so it can exceed a single record's start
        /// quantity.
        /// </summary>
        public int? QtyYieldTotal { get; set; } = null; // It is contain qty summary of all records (Y + F + L)

        public string UserStringId { get; set; } = string.Empty;
        public string LockId { get; set; } = string.Empty;
        public string AttachId { get; set; } = string.Empty;


        public string ProcessPlan { get; set; } = string.Empty;
        public string ProcessGroup { get; set; } = string.Empty;
        

        public DateTime? Created { get; set; } = null;
        public DateTime? Updated { get; set; } = null;

        /// <summary>
        /// Additional fields
        /// </summary>
        public List<OrderStepFlow> Flow { get; set; } = new List<OrderStepFlow>();
    }
}
