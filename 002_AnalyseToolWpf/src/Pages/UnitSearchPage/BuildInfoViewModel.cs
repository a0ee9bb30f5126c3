/*
 * Holds the display values for one build row. BuildCount shows the integer count, which starts at
 * 1, and the row header colour follows whether a removal is recorded.
 */
using System.Windows.Media;
using MaterialDesignThemes.Wpf;
using AnalyseToolWpf.Services;

namespace AnalyseToolWpf.Pages.UnitSearchPage;

public class BuildInfoViewModel
{
    public PackIconKind PartIcon { get; set; }
    public string LongStatusText { get; set; }
    public string UnitId { get; set; }
    public string UnitIdType { get; set; }
    public string Created { get; set; }
    public string Removed { get; set; }
    public string Order { get; set; }
    public string PartName { get; set; }
    public string BuildCount => BuildCountInt.ToString();

    /// <summary>
    /// Each read builds a new half-transparent brush. It is blue-toned while Removed is blank or
    /// whitespace and red-toned once Removed holds text.
    /// </summary>
    public Brush RowHeaderBrush => string.IsNullOrWhiteSpace(Removed)
        ? new SolidColorBrush(Color.FromArgb(125, 0, 40, 255))
        : new SolidColorBrush(Color.FromArgb(125, 255, 40, 0));

    public int BuildCountInt { get; set; } = 1;
}
