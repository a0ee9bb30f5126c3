/*
 * Flattens an order's header and its steps into display strings and computed counts for the order
 * pop-up. The two-argument constructor fills the int? fields from OrderInfo and wraps each step in
 * an OrderStepViewModel. The string properties format those fields when they are read, so setting
 * a field later changes what is shown. The parameterless constructor, or a null orderInfo, leaves
 * every field null.
 */
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Controls;
using System.Collections.Generic;
using System.Linq;

namespace AnalyseToolWpf.Pages.UnitSearchPage.PopUp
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
        /// Nullable&lt;int&gt;.ToString() returns "" when there is no value. This string is
        /// therefore "" only after the parameterless constructor or a null orderInfo, because the
        /// other constructor always stores a number. The same holds for the other ...Int-backed
        /// strings.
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
        public string Terminated { get; set; }
        public string TargetStart { get; set; }
        public string TargetEnd { get; set; }
        public string ProcessStart { get; set; }
        public string ProcessEnd { get; set; }
        public string HistoryUpdated { get; set; }

        public string QtyInitial => QtyInitialInt.ToString() ?? "0";
        public int? QtyInitialInt { get; set; }
        /// <summary>
        /// Started as a rounded share of the initial quantity, e.g. started 45 of initial 60 gives
        /// "75%". A null or zero initial quantity gives "0%".
        /// </summary>
        public string OrderSizePercentage => $"{(QtyInitialInt == 0 ? 0 : (int)System.Math.Round(((100 * QtyStartedInt) ?? 0) / (double?)QtyInitialInt ?? 0))}%";
        /// <summary>
        /// Shows the adjusted total before the started count, e.g. "60 / 45". A null side prints as
        /// nothing.
        /// </summary>
        public string OrderSize => $"{QtyTotalInt} / {QtyStartedInt}";
        public string QtyLeft => QtyLeftInt.ToString() ?? "0";
        public int? QtyLeftInt { get; set; }
        public string QtyTotal => QtyTotalInt.ToString() ?? "0";
        public int? QtyTotalInt { get; set; }
        public string QtyStarted => QtyStartedInt.ToString() ?? "0";
        public int? QtyStartedInt { get; set; }
        /// <summary>
        /// The pass share is computed as total minus loss over total, then rounded to a whole
        /// number before the F2 formatting. So total 80 and loss 6 give 7400/80 = 92.5, which
        /// Math.Round's to-even rounding turns into 92, shown as "92.00%". A total of 0 gives
        /// "0.00%". A null total makes the division null, which also gives "0.00%".
        /// </summary>
        public string QtyPassPercentage => $"{(QtyTotalInt == 0 ? 0 : (int)System.Math.Round((double)(100 * ((QtyTotalInt ?? 0) - (QtyLossInt ?? 0)) / QtyTotalInt ?? 0))):F2}%";
        public string QtyPass => QtyPassInt.ToString() ?? "0";
        public int? QtyPassInt { get; set; }
        public string QtyFail => QtyFailInt.ToString() ?? "0";
        public int? QtyFailInt { get; set; }
        public string QtyLoss => QtyLossInt.ToString() ?? "0";
        public int? QtyLossInt { get; set; }

        public string LockDescript { get; set; }

        public OrderInfo OrderInfo { get; private set; }


        public OrderViewModel() { }

        public List<OrderStepViewModel> Steps { get; set; }

        /// <summary>
        /// Steps must not be null, because it is summed and projected below. An empty list gives
        /// QtyFailInt 0 and no step rows.
        /// </summary>
        public OrderViewModel(OrderInfo orderInfo, List<OrderStep> steps)
        {
            if (orderInfo == null)
                return;

            Order = orderInfo.Job;
            OrderType = orderInfo.JobType;
            OrderNumber = orderInfo.OrderNumber;
            Material = orderInfo.Material;
            MaterialGroup = orderInfo.MaterialGroup;
            MaterialType = orderInfo.MaterialType;
            MaterialVersion = orderInfo.MaterialVersion;
            TargetStart = orderInfo.TargetStart?.ToString("yyyy.MM.dd HH:mm:ss");
            TargetEnd = orderInfo.TargetEnd?.ToString("yyyy.MM.dd HH:mm:ss");
            ProcessStart = orderInfo.ProcessStart?.ToString("yyyy.MM.dd HH:mm:ss");
            ProcessEnd = orderInfo.ProcessEnd?.ToString("yyyy.MM.dd HH:mm:ss");
            Created = orderInfo.Created?.ToString("yyyy.MM.dd HH:mm:ss");
            Updated = orderInfo.Updated?.ToString("yyyy.MM.dd HH:mm:ss");
            HistoryUpdated = orderInfo.HistoryUpdated?.ToString("yyyy.MM.dd HH:mm:ss");
            Terminated = orderInfo.Terminated?.ToString("yyyy.MM.dd HH:mm:ss");

            // Stock still held is started + received - removed + yield - yieldTotal. For example,
            // 50 + 5 - 2 + 10 - 30 = 33. If any operand is null, the whole sum is null and becomes
            // 0.
            InventoryInt = ((orderInfo.QtyStarted + orderInfo.QtyReceived - orderInfo.QtyRemoved + orderInfo.QtyYield - orderInfo.QtyYieldTotal) ?? 0);
            // In progress is started + received - removed - yieldTotal - loss. For example, 50 + 5
            // - 2 - 30 - 3 = 20.
            InProgressInt = (orderInfo.QtyStarted + orderInfo.QtyReceived - orderInfo.QtyRemoved - orderInfo.QtyYieldTotal - orderInfo.QtyLoss) ?? 0;
            DeletedCountInt = orderInfo.QtyRemoved ?? 0;

            // The total is adjusted for received and removed units. For example, 60 + 5 - 2 = 63.
            // QtyInitialInt keeps the raw QtyTotal.
            QtyTotalInt = (orderInfo.QtyTotal + orderInfo.QtyReceived - orderInfo.QtyRemoved) ?? 0;
            // There is no ?? 0 here, so a null total or a null started count leaves QtyLeftInt
            // null and QtyLeft "". For example, 60 - 45 = 15.
            QtyLeftInt = (orderInfo.QtyTotal - orderInfo.QtyStarted);

            QtyStartedInt = orderInfo.QtyStarted ?? 0;
            QtyPassInt = orderInfo.QtyYieldTotal ?? 0;
            QtyLossInt = orderInfo.QtyLoss ?? 0;
            QtyInitialInt = orderInfo.QtyTotal ?? 0;

            // The fail count comes from the steps, not from orderInfo. A null count on a step adds
            // 0.
            QtyFailInt = steps.Sum(pcs => pcs.QtyFail ?? 0);

            OrderInfo = orderInfo;

            // Each OrderStep gets its own view model, in the order the list gives.
            Steps = steps.Select(x => new OrderStepViewModel(x)).ToList();
        }
    }
}
