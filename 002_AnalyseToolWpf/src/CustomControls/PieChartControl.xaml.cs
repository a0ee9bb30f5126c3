/*
 * Code-behind for a user control whose whole content comes from its XAML, loaded by
 * InitializeComponent.
 */
using LiveChartsCore.SkiaSharpView;
using System.Windows.Controls;

namespace AnalyseToolWpf.CustomControls
{
    public partial class PieChartControl : UserControl
    {
        public PieChartControl()
        {
            InitializeComponent();
        }
    }
}
