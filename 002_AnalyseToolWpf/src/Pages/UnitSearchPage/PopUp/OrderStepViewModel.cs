/*
 * Wraps one order step for display and turns each of its values into a string. A missing StepBase
 * gives "" for the text fields and the date fields and "0" for the quantities.
 */
using AnalyseToolQueryExtension.Objects;

namespace AnalyseToolWpf.Pages.UnitSearchPage.PopUp
{
    public class OrderStepViewModel
    {
        public OrderStepViewModel(OrderStep stepBase)
        {
            // StepBase is the only state, and it is settable, so every property reads the step it
            // holds at that moment.
            StepBase = stepBase;
        }

        public string Name => StepBase?.StepName ?? "";
        public string WorkCenter => StepBase?.Equipment ?? "";
        public string StepId => StepBase?.StepId ?? "";

        public string YieldTotal => StepBase?.QtyYieldTotal.ToString() ?? "0";
        public string QtyYield => StepBase?.QtyYield.ToString() ?? "0";
        /// <summary>
        /// OrderStep.QtyFail is nullable (OrderViewModel sums it with ?? 0), so a step whose count
        /// is null gives "" here, not "0". Only a null StepBase falls back to "0".
        /// </summary>
        public string QtyFail => StepBase?.QtyFail.ToString() ?? "0";
        public string QtyCheckIn => StepBase?.QtyCheckIn.ToString() ?? "0";
        public string QtyProcessStart => StepBase?.QtyProcessStart.ToString() ?? "0";
        public string QtyProcessEnd => StepBase?.QtyProcessEnd.ToString() ?? "0";
        public string QtyLoss => StepBase?.QtyLoss.ToString() ?? "0";
        public string QtyStartTotal => StepBase?.QtyStartTotal.ToString() ?? "0";

        /// <summary>
        /// A null step or a null date gives "". Otherwise the date is shown as, for example,
        /// "2024.03.05 14:07:09".
        /// </summary>
        public string Created => StepBase?.Created?.ToString("yyyy.MM.dd HH:mm:ss") ?? "";
        public string Updated => StepBase?.Updated?.ToString("yyyy.MM.dd HH:mm:ss") ?? "";

        public bool IsVirtual => StepBase?.IsOptionalStep ?? false;
        public OrderStep StepBase { get; set; }

        public string StepIndex => StepBase?.StepIndex.ToString() ?? "";
    }
}
