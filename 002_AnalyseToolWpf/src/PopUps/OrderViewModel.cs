/*
 * Turns an OrderInfo record and its OrderStep list into text values for display. The constructor
 * copies identifiers, formats timestamps and derives stock counts from the order's quantity
 * fields, storing each count as an int? with a matching string property. The percentage and size
 * strings are computed on every read from those counts, so setting a count changes them too. Each
 * step is wrapped in an OrderStepViewModel, and the steps' fail counts are summed into the order's
 * fail total.
 */
using AnalyseToolQueryExtension.Objects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AnalyseToolWpf.PopUps
{
	public class OrderViewModel
	{
		public string Order { get; set; }

		public string OrderType { get; set; }

		public string OrderNumber { get; set; }

		public string Material { get; set; }

		public string MaterialGroup { get; set; }

		public string MaterialType { get; set; }

		public string MaterialVersion { get; set; }

		/// <summary>
		/// int?.ToString() returns an empty string when there is no value, so a null count reads as
		/// blank here.
		/// </summary>
		public string Inventory => InventoryInt.ToString() ?? "";
		public int? InventoryInt { get; set; }

		public string InProgress => InProgressInt.ToString() ?? "";
		public int? InProgressInt { get; set; }

		public string DeletedCount => DeletedCountInt.ToString() ?? "";
		public int? DeletedCountInt { get; set; }

		public string InventoryPass => InventoryPassInt.ToString() ?? "";
		public int? InventoryPassInt { get; set; }

		public string Created { get; set; }

		public string Updated { get; set; }

		public string Terminated{ get; set; }

		public string TargetStart { get; set; }

		public string TargetEnd { get; set; }

		public string ProcessStart { get; set; }

		public string ProcessEnd { get; set; }

		public string HistoryUpdated { get; set; }

		public string QtyInitial => QtyInitialInt.ToString() ?? "0";
		public int? QtyInitialInt { get; set; }

		public string OrderSizePercentage
		{
			get
			{
				// Started 45 of an initial 60 gives 4500 / 60.0 = 75, shown as "75%"; an initial 0
				// gives "0%".
				return string.Format("{0}%", QtyInitialInt == 0 ? 0 : (int)Math.Round(((100 * QtyStartedInt) ?? 0) / (double?)QtyInitialInt ?? 0));
			}
		}

		public string OrderSize
		{
			get
			{
				// Total comes first and started second: a total of 40 with 25 started reads "40 /
				// 25". A null count interpolates as empty text.
				return $"{QtyTotalInt} / {QtyStartedInt}";
			}
		}

		public string QtyLeft => QtyLeftInt.ToString() ?? "0";
		public int? QtyLeftInt { get; set; }

		public string QtyTotal => QtyTotalInt.ToString() ?? "0";
		public int? QtyTotalInt { get; set; }

		public string QtyStarted => QtyStartedInt.ToString() ?? "0";
		public int? QtyStartedInt { get; set; }

		public string QtyPassPercentage
		{
			get
			{
				// The division is integer division on int? before the cast, so the fraction is
				// dropped. A total of 40 with a loss of 3 gives 3700 / 40 = 92, shown as "92.00%"; a
				// total of 0 gives "0.00%".
				return string.Format("{0:F2}%", QtyTotalInt == 0 ? 0 : (int)Math.Round((double)(100 * ((QtyTotalInt ?? 0) - (QtyLossInt ?? 0)) / QtyTotalInt ?? 0)));
			}
		}

		public string QtyPass => QtyPassInt.ToString() ?? "0";
		public int? QtyPassInt { get; set; }

		public string QtyFail => QtyFailInt.ToString() ?? "0";
		public int? QtyFailInt { get; set; }

		public string QtyLoss => QtyLossInt.ToString() ?? "0";
		public int? QtyLossInt { get; set; }

		public string LockDescript { get; set; }

		public OrderInfo OrderInfo { get; private set; }

		/// <summary>
		/// Leaves every property null, so count strings read blank, both percentages fall to 0, and
		/// Steps stays null.
		/// </summary>
		public OrderViewModel() { }

		public List<OrderStepViewModel> Steps { get; set; }

		public OrderViewModel(OrderInfo orderInfo, List<OrderStep> steps)
		{
			// A null orderInfo leaves the object as the parameterless constructor would, including
			// a null Steps list and OrderInfo.
			if (orderInfo == null) { return; }

			Order = orderInfo.Job;
			OrderType = orderInfo.JobType;
			OrderNumber = orderInfo.OrderNumber;
			Material = orderInfo.Material;
			MaterialGroup = orderInfo.MaterialGroup;
			MaterialType = orderInfo.MaterialType;
			MaterialVersion = orderInfo.MaterialVersion;
			// Null timestamps stay null instead of becoming text.
			TargetStart = orderInfo.TargetStart?.ToString("yyyy.MM.dd HH:mm:ss");
			TargetEnd = orderInfo.TargetEnd?.ToString("yyyy.MM.dd HH:mm:ss");
			ProcessStart = orderInfo.ProcessStart?.ToString("yyyy.MM.dd HH:mm:ss");
			ProcessEnd = orderInfo.ProcessEnd?.ToString("yyyy.MM.dd HH:mm:ss");
			Created = orderInfo.Created?.ToString("yyyy.MM.dd HH:mm:ss");
			Updated = orderInfo.Updated?.ToString("yyyy.MM.dd HH:mm:ss");
			HistoryUpdated = orderInfo.HistoryUpdated?.ToString("yyyy.MM.dd HH:mm:ss");
			Terminated = orderInfo.Terminated?.ToString("yyyy.MM.dd HH:mm:ss");
			// The nullable arithmetic is lifted, so one null operand makes the whole sum null and
			// it becomes 0. Started 50, received 5, removed 2, yield 10, yield total 30 gives 33.
			InventoryInt = (orderInfo.QtyStarted + orderInfo.QtyReceived - orderInfo.QtyRemoved + orderInfo.QtyYield - orderInfo.QtyYieldTotal) ?? 0;
			// Started 50, received 5, removed 2, yield total 30 and loss 3 gives 20 in progress.
			InProgressInt = (orderInfo.QtyStarted + orderInfo.QtyReceived - orderInfo.QtyRemoved - orderInfo.QtyYieldTotal - orderInfo.QtyLoss) ?? 0;
			DeletedCountInt = orderInfo.QtyRemoved ?? 0;
			QtyTotalInt = (orderInfo.QtyTotal + orderInfo.QtyReceived - orderInfo.QtyRemoved) ?? 0;
			// Unlike its neighbours this has no fallback, so it stays null if either quantity is
			// null.
			QtyLeftInt = orderInfo.QtyTotal - orderInfo.QtyStarted;
			QtyStartedInt = orderInfo.QtyStarted ?? 0;
			QtyPassInt = orderInfo.QtyYieldTotal ?? 0;
			QtyLossInt = orderInfo.QtyLoss ?? 0;
			QtyInitialInt = orderInfo.QtyTotal ?? 0;
			// steps must be non-null whenever orderInfo is non-null; it is enumerated here and
			// again below.
			QtyFailInt = steps.Sum(pcs => pcs.QtyFail ?? 0);

			OrderInfo = orderInfo;
			// One OrderStepViewModel is built per step, in the order the list gives.
			Steps = steps.Select(x => new OrderStepViewModel(x)).ToList();
		}
	}
}
