// Stand-in for MaterialDesignThemes.Wpf: Card, PopupBox and the HintAssist attached property.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace MaterialDesignThemes.Wpf
{
    /// <summary>A plain content panel.</summary>
    public class Card : ContentControl
    {
    }

    public enum PopupBoxPlacementMode
    {
        BottomAndAlignLeftEdges,
    }

    /// <summary>
    /// A toggle button that opens its content in a popup below it; IsPopupOpen follows the popup.
    /// </summary>
    public class PopupBox : ContentControl
    {
        public static readonly DependencyProperty IsPopupOpenProperty = DependencyProperty.Register(
            nameof(IsPopupOpen), typeof(bool), typeof(PopupBox),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty StaysOpenProperty = DependencyProperty.Register(
            nameof(StaysOpen), typeof(bool), typeof(PopupBox), new PropertyMetadata(false));

        /// <summary>
        /// This stub stores PlacementMode but never reads it, so the popup always opens below the
        /// toggle. Material Design in XAML's placement enum also has many more members than this
        /// one.
        /// </summary>
        public static readonly DependencyProperty PlacementModeProperty = DependencyProperty.Register(
            nameof(PlacementMode), typeof(PopupBoxPlacementMode), typeof(PopupBox),
            new PropertyMetadata(PopupBoxPlacementMode.BottomAndAlignLeftEdges));

        static PopupBox()
        {
            var root = new FrameworkElementFactory(typeof(Grid));
            var toggle = new FrameworkElementFactory(typeof(ToggleButton), "PART_Toggle");
            toggle.SetValue(ContentControl.ContentProperty, "\u22EE");
            toggle.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(IsPopupOpen)) { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay });
            var popup = new FrameworkElementFactory(typeof(Popup));
            popup.SetValue(Popup.PlacementProperty, System.Windows.Controls.Primitives.PlacementMode.Bottom);
            popup.SetBinding(Popup.IsOpenProperty, new Binding(nameof(IsPopupOpen)) { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay });
            popup.SetBinding(Popup.StaysOpenProperty, new Binding(nameof(StaysOpen)) { RelativeSource = RelativeSource.TemplatedParent });
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, SystemColors.WindowBrush);
            border.SetValue(Border.BorderBrushProperty, SystemColors.ActiveBorderBrush);
            border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            border.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            popup.AppendChild(border);
            root.AppendChild(toggle);
            root.AppendChild(popup);
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PopupBox), new FrameworkPropertyMetadata(typeof(PopupBox)));
            TemplateProperty.OverrideMetadata(typeof(PopupBox), new FrameworkPropertyMetadata(new ControlTemplate(typeof(PopupBox)) { VisualTree = root }));
        }

        public bool IsPopupOpen
        {
            get => (bool)GetValue(IsPopupOpenProperty);
            set => SetValue(IsPopupOpenProperty, value);
        }

        public bool StaysOpen
        {
            get => (bool)GetValue(StaysOpenProperty);
            set => SetValue(StaysOpenProperty, value);
        }

        public PopupBoxPlacementMode PlacementMode
        {
            get => (PopupBoxPlacementMode)GetValue(PlacementModeProperty);
            set => SetValue(PlacementModeProperty, value);
        }
    }

    /// <summary>The hint text of an input control.</summary>
    public static class HintAssist
    {
        /// <summary>
        /// This stub only stores the hint and no template shows it, whereas Material Design in
        /// XAML's input styles display it as a floating hint.
        /// </summary>
        public static readonly DependencyProperty HintProperty = DependencyProperty.RegisterAttached(
            "Hint", typeof(object), typeof(HintAssist), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static void SetHint(DependencyObject element, object value) => element.SetValue(HintProperty, value);
        public static object GetHint(DependencyObject element) => element.GetValue(HintProperty);
    }
}
