using System.Collections.Generic;
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Pages.UnitSearchPage.PopUp;

namespace AnalyseToolWpf.Pages.UnitSearchPage;

/// <summary>
/// One EVA run row of the unit search page; the run itself opens the EVA run popup.
/// </summary>
public class EvaInfoViewModel
{
    public string Date { get; set; }
    public string Type { get; set; }
    public string Material { get; set; }
    public string Result { get; set; }
    public string TestPlan { get; set; }
    public string TestPlanVersion { get; set; }
    public string Station { get; set; }
    public string Key { get; set; }
    public string Seq { get; set; }
    public EvaInfo EvaInfo { get; set; }

    /// <summary>The failed steps of the run; null for a run that did not fail.</summary>
    public List<EvaTestInfoViewModel> FailRuns { get; set; }
}

/// <summary>
/// How often one test step failed over the unit's runs of a test plan.
/// </summary>
public class EvaInfoStatViewModel
{
    public string CountRate { get; set; }
    public string TestId { get; set; }
    public string Testplan { get; set; }
    public string TestDescription { get; set; }
}
