namespace AnalyseToolWpf.ViewModels;

using System.Windows.Media;
using MaterialDesignThemes.Wpf;

/// <summary>
/// ViewModel representing a single build entry displayed in the OrderInfo TreeTable.
/// </summary>
public class BuildInfoViewModel
{
    /// <summary>
    /// Gets or sets the icon shown for the build part.
    /// </summary>
    public PackIconKind PartIcon { get; set; }

    /// <summary>
    /// Gets the text representation of the build count.
    /// Always returns the string value of BuildCountInt.
    /// </summary>
    public string BuildCount => BuildCountInt.ToString();

    /// <summary>
    /// Gets the brush used for the entire build part row.
    /// </summary>
    public Brush RowBrush => new SolidColorBrush(RowColor);

    /// <summary>
    /// Gets or sets the color used for the entire build part row.
    /// </summary>
    public Color RowColor { get; set; } = Colors.Transparent;

    /// <summary>
    /// Gets or sets the font color used for the build part row.
    /// </summary>
    public Color FontColor { get; set; }

    /// <summary>
    /// Gets the font brush used for the build part row.
    /// </summary>
    public Brush FontBrush => new SolidColorBrush(FontColor);

    /// <summary>
    /// Gets or sets the status text of the build part (e.g., "In Process", "Completed").
    /// </summary>
    public string LongStatusText { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier for the build part.
    /// </summary>
    public string UnitId { get; set; }

    /// <summary>
    /// Gets or sets the type of the build part identifier (e.g., "Serial", "Material", etc.).
    /// </summary>
    public string UnitIdType { get; set; }

    /// <summary>
    /// Gets or sets the brush used for the row header cell in the main DataTable.
    /// </summary>
    public Brush RowHeaderBrush { get; set; }

    /// <summary>
    /// Gets or sets the formatted creation date of the build part.
    /// </summary>
    public string Created { get; set; }

    /// <summary>
    /// Gets or sets the formatted removal date of the build part.
    /// </summary>
    public string Removed { get; set; }

    /// <summary>
    /// Gets or sets the order associated with the build part.
    /// </summary>
    public string Order { get; set; }

    /// <summary>
    /// Gets or sets the part number of the component or assembly.
    /// </summary>
    public string PartNumber { get; set; }

    /// <summary>
    /// Gets or sets the descriptive name of the build part.
    /// </summary>
    public string PartName { get; set; }

    /// <summary>
    /// Gets or sets the descriptive type of the build part.
    /// </summary>
    public string PartType { get; set; }

    /// <summary>
    /// Gets or set the build count of the build part
    /// </summary>
    public int BuildCountInt { get; set; }
}
