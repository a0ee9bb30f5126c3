using System;
using System.Collections.Generic;

namespace AnalyseToolQueryExtension.Objects
{
    /// <summary>
    /// One test run (EVA) of a unit.
    /// </summary>
    public class EvaInfo : QueryResult
    {
        public string UnitId { get; set; } = string.Empty;
        public string UnitIdType { get; set; } = string.Empty;
        public string Material { get; set; } = string.Empty;
        public string Order { get; set; } = string.Empty;
        public DateTime? RunDate { get; set; } = null;
        public UnitResult Result { get; set; } = UnitResult.None;

        public string TestPlan { get; set; } = string.Empty;
        public string TestPlanVersion { get; set; } = string.Empty;
        public string Station { get; set; } = string.Empty;
        public string TestSoftware { get; set; } = string.Empty;
        public string TestSoftwareVersion { get; set; } = string.Empty;
        public string TestSoftwareType { get; set; } = string.Empty;

        public string RunKey { get; set; } = string.Empty;
        public string RunSeq { get; set; } = string.Empty;

        /// <summary>
        /// The failed test steps; filled for failed runs only.
        /// </summary>
        public List<EvaTestRunInfo> FailRuns { get; set; } = null;
    }

    /// <summary>
    /// One test step of a run. The queries give NaN for a missing number.
    /// </summary>
    public class EvaTestRunInfo : QueryResult
    {
        public string Sequence { get; set; } = string.Empty;
        public string SubSequence { get; set; } = string.Empty;
        public string Id { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public float? Value { get; set; } = null;
        public float? MinValue { get; set; } = null;
        public float? MaxValue { get; set; } = null;
        public UnitResult Result { get; set; } = UnitResult.None;
        public string ValueType { get; set; } = string.Empty;
        public string Attribute { get; set; } = string.Empty;
        public string TextInfo { get; set; } = string.Empty;
    }

    /// <summary>
    /// The text comment of one test step of a run.
    /// </summary>
    public class EvaTestInfoText : QueryResult
    {
        public string Id { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string TextInfo { get; set; } = string.Empty;
    }

    /// <summary>
    /// One step of a test plan with its limits.
    /// </summary>
    public class TestPlanTestStep : QueryResult
    {
        public string Sequence { get; set; } = string.Empty;
        public string Id { get; set; } = string.Empty;
        public string StepName { get; set; } = string.Empty;
        public string SubSequence { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string DataType { get; set; } = string.Empty;
        public string Format { get; set; } = string.Empty;
        public string Unit { get; set; } = string.Empty;
        public float MinValue { get; set; } = float.NaN;
        public float MaxValue { get; set; } = float.NaN;
    }

    /// <summary>
    /// One attribute of a test plan.
    /// </summary>
    public class TestPlanAttribute : QueryResult
    {
        public string Sequence { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string Result { get; set; } = string.Empty;
        public string GroupName { get; set; } = string.Empty;
        public string GroupDescription { get; set; } = string.Empty;
    }
}
