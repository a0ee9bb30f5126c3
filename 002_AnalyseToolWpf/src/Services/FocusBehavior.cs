/*
 * Attached IsFocused property that gives keyboard focus to a Control when the value becomes true.
 * This lets a binding request focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace AnalyseToolWpf.Services;

public static class FocusBehavior
{
    public static readonly DependencyProperty IsFocusedProperty =
        DependencyProperty.RegisterAttached(
            "IsFocused", typeof(bool),
            typeof(FocusBehavior),
            new PropertyMetadata(default(bool), OnIsFocusedChanged));

    public static void SetIsFocused(DependencyObject element, bool value) => element.SetValue(IsFocusedProperty, value);
    public static bool GetIsFocused(DependencyObject element) => (bool)element.GetValue(IsFocusedProperty);

    private static void OnIsFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not Control control) return;

        // Only a change to true acts, and false does nothing. Because the callback fires only on a
        // change, focusing again requires the value to go to false and back to true.
        if ((bool)e.NewValue)
        {
            // Queued at Input priority, so focus is set after the current dispatcher work instead
            // of inside the property change.
            control.Dispatcher.InvokeAsync(() =>
            {
                control.Focus();
                Keyboard.Focus(control);
            }, DispatcherPriority.Input);
        }
    }
}
