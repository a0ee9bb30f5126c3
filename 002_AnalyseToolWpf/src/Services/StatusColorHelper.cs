/*
 * Supplies shared status brushes, each with alpha 200 of 255, and turns a brush back into its
 * Color.
 */
using System.Windows.Media;

namespace AnalyseToolWpf.Services
{
    public static class StatusColorHelper
    {
        public static Color BrushToColor(Brush brush)
        {
            // A non-solid brush makes the cast throw, and a null brush yields the default all-zero
            // Color.
            return ((SolidColorBrush)brush)?.Color ?? default;
        }
        public static Color ToColor(this Brush brush)
        {
            return ((SolidColorBrush)brush)?.Color ?? default;
        }

        /// <summary>
        /// Each field is one shared instance, so changing its Color changes it everywhere it is
        /// used.
        /// </summary>
        public static readonly Brush RedStatus = new SolidColorBrush(Color.FromArgb(200, 255, 0, 0));
        public static readonly Brush GreenStatus = new SolidColorBrush(Color.FromArgb(200, 0, 238, 000));
        public static readonly Brush BlueStatus = new SolidColorBrush(Color.FromArgb(200, 0, 191, 255));
        public static readonly Brush YellowStatus = new SolidColorBrush(Color.FromArgb(200, 192, 255, 62));
        public static readonly Brush OrangeStatus = new SolidColorBrush(Color.FromArgb(200, 255, 120, 000));
        public static readonly Brush RedOrangeStatus = new SolidColorBrush(Color.FromArgb(200, 255, 165, 000));

    }
}
