/*
 * Holds a theme's names, a source string and eight brushes for its palette, all set by callers
 * through public setters; the parameterless constructor does nothing.
 */
namespace AnalyseToolWpf.ViewModels;

using System.Runtime.CompilerServices;
using System.Windows.Media;

public class ThemeViewModel
{
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public string Source { get; set; }

    public Brush PrimaryBrush { get; set; }
    public Brush SecondaryBrush { get; set; }
    public Brush AccentBrush { get; set; }
    public Brush BackgroundBrush { get; set; }
    public Brush ForegroundBrush { get; set; }
    public Brush CardBrush { get; set; }
    public Brush BorderBrush { get; set; }
    public Brush DivBrush { get; set; }

    public ThemeViewModel()
    {

    }
}
