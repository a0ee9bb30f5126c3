/*
 * Flattens one UnitInfo into read-only text columns for the list search grid. Station and date
 * texts come from a UnitSearchModel wrapped around the same UnitInfo; the rest is read directly.
 * Missing parts of the info leave their columns null, and ObjectIndex is the only property set
 * afterwards.
 */
using System.Linq;
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Pages.UnitSearchPage;

namespace AnalyseToolWpf.ViewModels
{
    /// <summary>
    /// One unit of the list search: what GetUnitInfo found, flattened to the grid's text columns.
    /// </summary>
    public class UnitInfoViewModel
    {
        public UnitInfoViewModel(UnitInfo unitInfo)
        {
            var model = new UnitSearchModel { UnitInfo = unitInfo };
            var wip = unitInfo.ActualWipInfo;
            var lastEva = unitInfo.EvaInfo?.FirstOrDefault();
            // Only entries with at least one failed step are kept, so FailRuns[0] below always
            // exists.
            var failRuns = unitInfo.EvaInfo?.Where(e => e.FailRuns is { Count: > 0 }).ToList();
            // LastFail takes the first failed step of the first failing entry and FirstFail that
            // of the last; with one failing entry both are the same step.
            var lastFail = failRuns?.FirstOrDefault()?.FailRuns[0];
            var firstFail = failRuns?.LastOrDefault()?.FailRuns[0];
            // Unlike the EVA list, the product-analysis list is read from its end.
            var lastPa = unitInfo.ProductAnalyzeInfo?.LastOrDefault();

            UnitId = unitInfo.UnitId;
            Description = unitInfo.Description;
            UnitIdType = unitInfo.UnitIdType;
            Material = unitInfo.Material;
            Carrier = unitInfo.CarrierUnitInfo?.CarrierId;
            Order = unitInfo.Order;
            OrderTerminated = wip?.OrderTerminated?.ToString("yyyy-MM-dd HH:mm:ss");
            Location = unitInfo.Location.ToString();
            Lock = unitInfo.LockInfoShort?.Comment;
            WipStation = model.WipStation;
            WipResult = wip?.Result.ToString();
            WipDate = model.WipDate;
            EvaStation = model.EvaStation;
            EvaResult = lastEva?.Result.ToString();
            EvaDate = model.EvaDate;
            FirstFail = firstFail?.Id;
            // Values print with up to 13 decimals and no trailing zeros, e.g. 0.250 as "0.25"; a
            // missing value gives null.
            FirstFailValue = firstFail?.Value?.ToString("0.#############");
            LastFail = lastFail?.Id;
            LastFailValue = lastFail?.Value?.ToString("0.#############");
            // With no product-analysis list the count is 0 rather than null.
            PaCount = unitInfo.ProductAnalyzeInfo?.Count ?? 0;
            PaStatus1 = lastPa?.RecordStatus;
            PaStatus2 = lastPa?.AnalyzeStatus;
        }

        /// <summary>The unit's place (1-based) in the searched list.</summary>
        public int ObjectIndex { get; set; }
        public string UnitId { get; }
        public string Description { get; }
        public string UnitIdType { get; }
        public string Material { get; }
        public string Carrier { get; }
        public string Order { get; }
        public string OrderTerminated { get; }
        public string Location { get; }
        public string Lock { get; }
        public string WipStation { get; }
        public string WipResult { get; }
        public string WipDate { get; }
        public string EvaStation { get; }
        public string EvaResult { get; }
        public string EvaDate { get; }
        public string FirstFail { get; }
        public string FirstFailValue { get; }
        public string LastFail { get; }
        public string LastFailValue { get; }
        public int PaCount { get; }
        public string PaStatus1 { get; }
        public string PaStatus2 { get; }
    }
}
