/*
 * Holds a product-analysis record in two shapes. The parameterless constructor leaves everything
 * unset for callers that fill the short row (Detection, Causer, Message, RowColor). The
 * ProductAnalyzeAllInfo constructor fills only the full-record string properties and leaves those
 * four unset. ProdAnaRecordViewModel groups one side's user, date, station, fault, status and
 * analyze state.
 */
using System.Windows.Media;
using AnalyseToolQueryExtension.Objects;

namespace AnalyseToolWpf.Pages.UnitSearchPage.PopUp;

/// <summary>
/// A product-analysis record: the short row of the unit search page (Detection, Causer, Message,
/// RowColor) or the full record of the product-analysis popup.
/// </summary>
public class ProdAnaInfoViewModel
{
    public ProdAnaInfoViewModel()
    {
    }

    public ProdAnaInfoViewModel(ProductAnalyzeAllInfo info)
    {
        UnitId = info.UnitId;
        Shift = info.Shift;
        // A missing detection date stays null; otherwise it becomes year-month-day text with a
        // 24-hour time down to seconds.
        RecordDate = info.DetectionDate?.ToString("yyyy-MM-dd HH:mm:ss");
        RecordUser = info.UserFullName;
        // The source's second user and second status feed DecisionUser and CauserStatus; the first
        // status goes to Status.
        DecisionUser = info.UserFullName2;
        Description = info.Message;
        AnalyzeState = info.AnalyzeState;
        // The source's protocol fields feed the scrap columns, and its cost collector feeds
        // ScrapCostFault.
        Scrap = info.Protocol;
        ScrapType = info.ProtocolType;
        ScrapCostFault = info.CostCollector;
        Building = info.Building;
        DetectionProduction = info.DetectionProduction;
        DetectionLine = info.DetectionLine;
        DetectionStation = info.DetectionStation;
        Fault = info.DetectedFault;
        Status = info.Status;
        CauserProduction = info.CauserProduction;
        CauserLine = info.CauserLine;
        CauserStation = info.CauserStation;
        CauserFault = info.CauserFault;
        CauserStatus = info.Status2;
    }

    public ProdAnaRecordViewModel Detection { get; set; }
    public ProdAnaRecordViewModel Causer { get; set; }
    public string Message { get; set; }
    /// <summary>
    /// Neither constructor sets it, so unless a caller does, it stays default(Color), all channels
    /// zero and thus transparent.
    /// </summary>
    public Color RowColor { get; set; }

    public string UnitId { get; set; }
    public string Shift { get; set; }
    public string RecordDate { get; set; }
    public string RecordUser { get; set; }
    public string DecisionUser { get; set; }
    public string Description { get; set; }
    public string AnalyzeState { get; set; }
    public string Scrap { get; set; }
    public string ScrapType { get; set; }
    public string ScrapCostFault { get; set; }
    public string Building { get; set; }
    public string DetectionProduction { get; set; }
    public string DetectionLine { get; set; }
    public string DetectionStation { get; set; }
    public string Fault { get; set; }
    public string Status { get; set; }
    public string CauserProduction { get; set; }
    public string CauserLine { get; set; }
    public string CauserStation { get; set; }
    public string CauserFault { get; set; }
    public string CauserStatus { get; set; }
}

/// <summary>
/// The detection or the analysis side of a product-analysis row.
/// </summary>
public class ProdAnaRecordViewModel
{
    public string UserFullName { get; set; }
    public string Date { get; set; }
    public string Station { get; set; }
    public string Fault { get; set; }
    public string Status { get; set; }
    public string AnalyzeState { get; set; }
}
