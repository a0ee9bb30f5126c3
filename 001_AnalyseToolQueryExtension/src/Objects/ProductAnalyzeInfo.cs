/*
 * Holds one product-analysis record in short form: who recorded the fault, where, when and with
 * what status, then who analysed it and the outcome.
 */
using System;

namespace AnalyseToolQueryExtension.Objects
{
    /// <summary>
    /// Short form of a product-analysis (repair) record.
    /// </summary>
    public class ProductAnalyzeInfo : QueryResult
    {
        public string RecordUser { get; set; } = string.Empty;
        /// <summary>
        /// RecordDate and AnalyzeDate stay null when no date is known. All text fields default to
        /// empty.
        /// </summary>
        public DateTime? RecordDate { get; set; } = null;
        public string RecordStation { get; set; } = string.Empty;
        public string RecordFault { get; set; } = string.Empty;
        public string RecordStatus { get; set; } = string.Empty;

        public string AnalyzeUser { get; set; } = string.Empty;
        public DateTime? AnalyzeDate { get; set; } = null;
        public string AnalyzeStation { get; set; } = string.Empty;
        public string AnalyzeStatus { get; set; } = string.Empty;
        public string AnalyzeState { get; set; } = string.Empty;
        public string AnalyzeDescription { get; set; } = string.Empty;
    }
}
