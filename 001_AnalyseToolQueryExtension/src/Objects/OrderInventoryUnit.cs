using System;

namespace AnalyseToolQueryExtension.Objects
{
	/// <summary>
	/// Description of OrderInventoryUnit.
	/// </summary>
	public class OrderInventoryUnit : QueryResult
	{
		public string Job { get; set; } = string.Empty;
		public string UnitId { get; set; } = string.Empty;
		public string UnitIdType { get; set; } = string.Empty;
		public string ProcessStepId { get; set; } = string.Empty;
		public string ProcessStep { get; set; } = string.Empty;
		public string SubsetId { get; set; } = string.Empty;
		public string Equipment { get; set; } = string.Empty;
		public string SubDevice { get; set; } = string.Empty;
		/// <summary>
		/// No initialiser, so this is null until the query fills it.
		/// </summary>
		public int? RepeatCounter { get; set; }

		public int? QtyCheckIn { get; set; } = null; // Qty On Wip (in the line)
		public int? QtyYield { get; set; } = null; // Qty of Pass-es on Step
		public int? QtyLoss { get; set; } = null; // Qty errors "Child + Delta / 2)", Exipry QTIME
		public int? QtyFail { get; set; } = null; // Qty fails on Step

		/// <summary>
		/// Recomputed on every read from the four quantities; missing ones count as 0, so an
		/// unloaded unit still yields a result.
		/// </summary>
		public UnitResult Result => Converters.ResArrayToUnitState(QtyCheckIn ?? 0, QtyFail ?? 0, QtyYield ?? 0, QtyLoss ?? 0);

		public string UserStringId { get; set; } = string.Empty;
		public string LockId { get; set; } = string.Empty;
		public string AttachId { get; set; } = string.Empty;

		public DateTime? Created { get; set; } = null;
		public DateTime? Updated { get; set; } = null;

		/// <summary>
		/// Null unless lock details were loaded; check before dereferencing.
		/// </summary>
		public LockInfoShort LockInfo { get; set; } = null;
	}
}
