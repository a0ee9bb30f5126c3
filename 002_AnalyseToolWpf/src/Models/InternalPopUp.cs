/*
 * Holds the settings for one in-window popup: its content, title and open state, its size wishes
 * and limits, and its alignment, margin and type values. Unless set otherwise, it sits top-left
 * with no upper size limit.
 */
using System.Windows;

namespace AnalyseToolWpf.Models {
    public class InternalPopUp {
        public DependencyObject Content { get; set; }
        public string Title { get; set; }

        public bool IsOpen { get; set; }

        public double? DesiredWidth { get; set; }

        public double? DesiredHeight { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Left;

        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Top;

        public double MinWidth { get; set; } = 0;

        public double MinHeight { get; set; } = 0;

        public double MaxWidth { get; set; } = double.PositiveInfinity;

        public double MaxHeight { get; set; } = double.PositiveInfinity;

        /// <summary>
        /// WPF reads a Thickness as left, top, right, bottom, so the default keeps 30 units at each
        /// side, 50 above and 40 below.
        /// </summary>
        public Thickness Margin { get; set; } = new Thickness(30, 50, 30, 40);

        public InternalPopUpType Type { get; set; } = InternalPopUpType.Both;

        public bool HideHeader { get; set; } = false;

        public InternalPopUpInitialType InitialType { get; set; } = InternalPopUpInitialType.Internal;
    }
}
