/*
 * Turns test plan steps and parameters into flat string rows for the run popup's grids. Each
 * constructor copies the source fields once; the properties are plain settable values without
 * change notification.
 */
using AnalyseToolQueryExtension.Objects;

namespace AnalyseToolWpf.Pages.UnitSearchPage.PopUp
{
    /// <summary>
    /// One step of the run's test plan; the limits are shown as text, empty when missing.
    /// </summary>
    public class EvaTestPlanStepViewModel
    {
        public EvaTestPlanStepViewModel(TestPlanTestStep step)
        {
            Sequence = step.Sequence;
            SubSequence = step.SubSequence;
            Id = step.Id;
            Name = step.StepName;
            Description = step.Description;
            DataType = step.DataType;
            Format = step.Format;
            // NaN marks a missing limit and becomes empty text; otherwise up to 13 decimals are
            // printed without trailing zeros in the current culture, e.g. 2.5f gives "2.5" and 3f
            // gives "3".
            LowerLimit = float.IsNaN(step.MinValue) ? string.Empty : step.MinValue.ToString("0.#############");
            UpperLimit = float.IsNaN(step.MaxValue) ? string.Empty : step.MaxValue.ToString("0.#############");
            Unit = step.Unit;
        }

        public string Sequence { get; set; }
        public string SubSequence { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string DataType { get; set; }
        public string Format { get; set; }
        public string LowerLimit { get; set; }
        public string UpperLimit { get; set; }
        public string Unit { get; set; }
    }

    /// <summary>
    /// One parameter of the run's test plan.
    /// </summary>
    public class EvaTestPlanParameterViewModel
    {
        public EvaTestPlanParameterViewModel(TestPlanParameter parameter)
        {
            // A straight copy; nothing is formatted or checked.
            Nr = parameter.Nr;
            Parameter = parameter.Parameter;
            Value = parameter.Value;
            Format = parameter.Format;
        }

        public string Nr { get; set; }
        public string Parameter { get; set; }
        public string Value { get; set; }
        public string Format { get; set; }
    }
}
