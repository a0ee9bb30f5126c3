/*
 * Lets a button marked with the CloseOnClick attached property close the PopupBox that owns its
 * enclosing TextFilterPopup. Setting the property to true subscribes a click handler, and that
 * handler walks up the visual tree from the button to find the popup.
 */
namespace AnalyseToolWpf.Services;

using AnalyseToolWpf.CustomControls;
using MaterialDesignThemes.Wpf;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

/// <summary>
/// Provides attached auto-close behavior for the popup
/// </summary>
public static class PopupBoxCloser
{
    public static readonly DependencyProperty CloseOnClickProperty =
        DependencyProperty.RegisterAttached(
            "CloseOnClick",
            typeof(bool),
            typeof(PopupBoxCloser),
            new PropertyMetadata(false, OnChanged));

    public static bool GetCloseOnClick(DependencyObject d) => (bool)d.GetValue(CloseOnClickProperty);
    public static void SetCloseOnClick(DependencyObject d, bool value) => d.SetValue(CloseOnClickProperty, value);

    /// <summary>
    /// Only ButtonBase targets are wired; on any other element the value is stored but has no
    /// effect. Setting the property to false removes the handler again.
    /// </summary>
    private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ButtonBase btn)
        {
            if ((bool)e.NewValue) btn.Click += Btn_Click;
            else btn.Click -= Btn_Click;
        }
    }

    private static void Btn_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not DependencyObject btn) return;
        var popup = FindAncestor<TextFilterPopup>(btn);
        // SetCurrentValue closes the popup without replacing any binding set on IsPopupOpen.
        // Nothing happens if no TextFilterPopup ancestor exists or it has no OwnerPopupBox.
        popup?.OwnerPopupBox?.SetCurrentValue(PopupBox.IsPopupOpenProperty, false);
    }

    /// <summary>
    /// Returns the nearest match, checking current itself first, or null once the visual tree root
    /// is passed without one.
    /// </summary>
    private static T FindAncestor<T>(DependencyObject? current) where T : DependencyObject
    {
        while (current != null)
        {
            if (current is T typed) return typed;
            current = System.Windows.Media.VisualTreeHelper.GetParent(current);
        }
        return null!;
    }
}
