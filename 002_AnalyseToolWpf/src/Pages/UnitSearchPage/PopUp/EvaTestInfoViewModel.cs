/*
 * Turns an EvaTestRunInfo into display strings for one row of the popup, and keeps the source
 * object so the row header colour can be taken from its result.
 */
using System;
using System.Windows.Media;
using AnalyseToolQueryExtension.Objects;

namespace AnalyseToolWpf.Pages.UnitSearchPage.PopUp
{
    public class EvaTestInfoViewModel
    {
        public string TestCount { get; set; }
        public string SubCount { get; set; }
        public string TestId { get; set; }
        public string Description { get; set; }
        public string Result { get; set; }
        public string Value { get; set; }
        public string MinValue { get; set; }
        public string MaxValue { get; set; }
        public string ValueType { get; set; }
        public string Attribute { get; set; }
        public EvaTestRunInfo TestInfo { get; set; }
        /// <summary>
        /// Red when TestInfo's Result is UnitResult.Fail, otherwise transparent, with a new brush
        /// made on each read; it needs TestInfo, which only the constructor taking an
        /// EvaTestRunInfo sets.
        /// </summary>
        public Brush RowHeaderBrush
        {
            get
            { return TestInfo.Result == UnitResult.Fail ? new SolidColorBrush(Colors.Red) : new SolidColorBrush(Colors.Transparent); }
        }
        public EvaTestInfoViewModel()
        {

        }
        public EvaTestInfoViewModel(EvaTestRunInfo testInfo)
        {
            TestId = testInfo.Id;
            TestCount = testInfo.Sequence;
            SubCount = testInfo.SubSequence;
            Attribute = testInfo.Attribute;
            Description = testInfo.Description;
            Result = testInfo.Result.ToString("G");
            // The custom format drops trailing zeros and shows up to 13 decimals, so 2.50 gives
            // "2.5" and 3.0 gives "3"; a null value leaves the string null.
            Value = testInfo.Value?.ToString("0.#############"); 
            ValueType = testInfo.ValueType;
            MinValue = testInfo.MinValue?.ToString("0.#############");
            MaxValue = testInfo.MaxValue?.ToString("0.#############");
            TestInfo = testInfo;
        }
    }
}
