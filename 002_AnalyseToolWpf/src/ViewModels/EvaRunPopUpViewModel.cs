/*
 * Turns an EVA run record and its measurement list into display-ready view models for the run
 * popup. EvaRunPopUpViewModel formats the run header, maps the result enum to a label and a
 * translucent brush, and projects each EvaTestRunInfo into an EvaTestInfoViewModel. The note rows
 * arrive already built as EvaTestInfoTextViewModel. Each measurement row keeps its source object
 * so that its row header brush can be derived from the raw result.
 */
namespace AnalyseToolWpf.ViewModels;

using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

/// <summary>
/// View model for the EVA Run popup.
/// Wraps EvaInfo, EvaTestRunInfo list and the global info text.
/// </summary>
public class EvaRunPopUpViewModel
{
    public string IdType { get; set; }
    public string RunDate { get; set; }
    public string Result { get; set; }
    public Brush ResultBrush { get; set; }
    public string Material { get; set; }
    public string TestPlan { get; set; }
    public string TestPlanVersion { get; set; }
    public string Station { get; set; }
    public string Order { get; set; }
    public string Tsw { get; set; }
    public string TswVersion { get; set; }
    public string TswType { get; set; }
    public string GlobalText { get; set; }
    public List<EvaTestInfoViewModel> TestInfo { get; set; }
    public List<EvaTestInfoTextViewModel> TestInfoText { get; set; }

    /// <summary>
    /// eva and testInfo are dereferenced without checks, so both must be non-null; testInfoText is
    /// stored as given, so a null list stays null.
    /// </summary>
    public EvaRunPopUpViewModel(
        AnalyseToolQueryExtension.Objects.EvaInfo eva,
        List<AnalyseToolQueryExtension.Objects.EvaTestRunInfo> testInfo,
        string globalText,
        List<EvaTestInfoTextViewModel> testInfoText)
    {
        IdType = eva.UnitIdType;
        // A missing run date stays null rather than becoming an empty string; otherwise it is
        // shown as year-month-day with 24-hour time and seconds.
        RunDate = eva.RunDate?.ToString("yyyy-MM-dd HH:mm:ss");

        // A result not listed here leaves both Result and ResultBrush null. Each listed colour
        // uses alpha 200 of 255, so the badges are slightly translucent.
        switch (eva.Result)
        {
            case AnalyseToolQueryExtension.Objects.UnitResult.None:
                Result = string.Empty;
                ResultBrush = Brushes.Transparent;
                break;
            case AnalyseToolQueryExtension.Objects.UnitResult.Pass:
                Result = "PASS";
                ResultBrush = new SolidColorBrush(Color.FromArgb(200, 0, 238, 0));
                break;
            case AnalyseToolQueryExtension.Objects.UnitResult.Fail:
                Result = "FAIL";
                ResultBrush = new SolidColorBrush(Color.FromArgb(200, 255, 0, 0));
                break;
            case AnalyseToolQueryExtension.Objects.UnitResult.Scrap:
                Result = "SCRAP";
                ResultBrush = new SolidColorBrush(Color.FromArgb(200, 255, 165, 0));
                break;
            case AnalyseToolQueryExtension.Objects.UnitResult.CheckIn:
                Result = "CHECKIN";
                ResultBrush = new SolidColorBrush(Color.FromArgb(200, 0, 191, 255));
                break;
        }

        Material = eva.Material;
        TestPlan = eva.TestPlan;
        TestPlanVersion = eva.TestPlanVersion;
        Station = eva.Station;
        GlobalText = globalText;
        Order = eva.Order;
        Tsw = eva.TestSoftware;
        TswVersion = eva.TestSoftwareVersion;
        TswType = eva.TestSoftwareType;
        // This projection repeats the field mapping of the EvaTestInfoViewModel constructor that
        // takes an EvaTestRunInfo, so a change to one mapping has to be made in the other as well.
        TestInfo = testInfo.Select(ti => new EvaTestInfoViewModel
        {
            TestId = ti.Id,
            TestCount = ti.Sequence,
            SubCount = ti.SubSequence,
            Attribute = ti.Attribute,
            Description = ti.Description,
            Result = ti.Result.ToString("G"),
            Value = ti.Value?.ToString("0.#############"),
            ValueType = ti.ValueType,
            MinValue = ti.MinValue?.ToString("0.#############"),
            MaxValue = ti.MaxValue?.ToString("0.#############"),
            TestInfo = ti
        }).ToList();
        TestInfoText = testInfoText;
    }
}

/// <summary>
/// View model for a single test run measurement row.
/// </summary>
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
    public AnalyseToolQueryExtension.Objects.EvaTestRunInfo TestInfo { get; set; }

    /// <summary>
    /// Creates a new brush on every read: red when the source result is Fail and transparent
    /// otherwise. It reads TestInfo, so a row built with the parameterless constructor needs
    /// TestInfo set before this is read.
    /// </summary>
    public Brush RowHeaderBrush
    {
        get => TestInfo.Result == AnalyseToolQueryExtension.Objects.UnitResult.Fail
            ? new SolidColorBrush(Colors.Red)
            : new SolidColorBrush(Colors.Transparent);
    }

    /// <summary>
    /// Used by the object-initializer projection in EvaRunPopUpViewModel.
    /// </summary>
    public EvaTestInfoViewModel()
    {
    }

    public EvaTestInfoViewModel(AnalyseToolQueryExtension.Objects.EvaTestRunInfo testInfo)
    {
        TestId = testInfo.Id;
        TestCount = testInfo.Sequence;
        SubCount = testInfo.SubSequence;
        Attribute = testInfo.Attribute;
        Description = testInfo.Description;
        // The "G" format gives the enum member name, for example Fail.
        Result = testInfo.Result.ToString("G");
        // The format prints up to 13 decimals and drops trailing zeros, so 2.50 becomes 2.5 and
        // 3.0 becomes 3; a null value stays null.
        Value = testInfo.Value?.ToString("0.#############");
        ValueType = testInfo.ValueType;
        MinValue = testInfo.MinValue?.ToString("0.#############");
        MaxValue = testInfo.MaxValue?.ToString("0.#############");
        TestInfo = testInfo;
    }
}

/// <summary>
/// View model for a note/comment attached to a test run measurement.
/// </summary>
public class EvaTestInfoTextViewModel
{
    public string TestId { get; set; }
    public string Description { get; set; }
    public string Comment { get; set; }

    /// <summary>
    /// Copies the note fields one to one, with TextInfo becoming Comment.
    /// </summary>
    public EvaTestInfoTextViewModel(AnalyseToolQueryExtension.Objects.EvaTestInfoText testInfoText)
    {
        TestId = testInfoText.Id;
        Description = testInfoText.Description;
        Comment = testInfoText.TextInfo;
    }
}
