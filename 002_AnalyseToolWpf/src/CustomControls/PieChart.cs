/*
 * Defines a Canvas subclass whose render and resize hooks are overridden with empty bodies. As a
 * result, the control draws nothing of its own and does no work when its size changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Media;
using System.Windows.Shapes;
using static System.Net.Mime.MediaTypeNames;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using Color = System.Windows.Media.Color;
using ContextMenu = System.Windows.Controls.ContextMenu;
using DataObject = System.Windows.DataObject;
using FontFamily = System.Windows.Media.FontFamily;
using FontStyles = System.Windows.FontStyles;
using FontWeights = System.Windows.FontWeights;
using Image = System.Windows.Controls.Image;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using ScrollViewer = System.Windows.Controls.ScrollViewer;
using TextBox = System.Windows.Controls.TextBox;

namespace AnalyseToolWpf.CustomControls
{
    public class PieChart : Canvas
    {

        /// <summary>
        /// No base call is made, so the Background brush that Panel normally paints in OnRender is
        /// not drawn.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
        }

        /// <summary>
        /// Without the base call, FrameworkElement does not raise SizeChanged for this control.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
        }
    }
}
