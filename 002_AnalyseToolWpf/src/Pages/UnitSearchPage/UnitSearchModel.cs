/*
 * Turns a looked-up UnitInfo into display strings for the search page. Every part tolerates nulls,
 * so a missing UnitInfo yields separators and empty text.
 */
using AnalyseToolQueryExtension.Objects;
using CodingSeb.Localization;

namespace AnalyseToolWpf.Pages.UnitSearchPage;

public class UnitSearchModel
{
    public UnitInfo UnitInfo { get; set; }

    /// <summary>
    /// Example: equipment E1 and station S with no latest status give "E1 - S ". With a latest
    /// status, a localized 'previously' part with its station and result is appended.
    /// </summary>
    public string WipStation => (UnitInfo?.ActualWipInfo?.Equipment ?? string.Empty)
                                + " - " + (UnitInfo?.ActualWipInfo?.StationDescription ?? string.Empty) + " " +
                                (UnitInfo?.ActualWipInfo?.LatestStatus != null
                                    ? $" >> ({Loc.Tr("Pages.UnitSearch.Previously", "Korábban", null)} : {UnitInfo?.ActualWipInfo?.LatestStatus.StationDescription} {UnitInfo?.ActualWipInfo?.LatestStatus.Result})"
                                    : string.Empty);

    public string WipDate => $"{UnitInfo?.ActualWipInfo?.Updated:yyyy-MM-dd HH:mm:ss}";

    public string EvaStation => (UnitInfo?.EvaInfo?.Count > 0
                                    ? UnitInfo?.EvaInfo[0].TestPlan ?? string.Empty
                                    : string.Empty)
                                + " - " + (UnitInfo?.EvaInfo?.Count > 0
                                    ? UnitInfo?.EvaInfo[0]?.Station ?? string.Empty
                                    : string.Empty);

    public string EvaDate => (UnitInfo?.EvaInfo?.Count > 0
        ? $"{UnitInfo?.EvaInfo?[0]?.RunDate:yyyy-MM-dd HH:mm:ss}"
        : string.Empty);

    public string MrgCarrier { get; set; }

    /// <summary>
    /// True only when the unit's own carrier record exists and is not deleted, and the first
    /// deleted entry among the current carrier units belongs to another unit.
    /// </summary>
    public bool CarrierContainDeletedUnit
        =>  UnitInfo is { CarrierUnitInfo.IsDeleted: false } && UnitInfo.CurrentCarrierUnitInfos.Find(x => x.IsDeleted) is { } deletedUnit && deletedUnit.UnitId != UnitInfo.UnitId;
}
