/*
 * Wraps any binding, single or multi, so that its current result can be read from code. Assigning
 * BindingBase attaches that binding to Value, and Value then follows the binding's result. Setting
 * BindingBase to null removes the binding and sets Value to null.
 */
using System.Windows;
using System.Windows.Data;

namespace AnalyseToolWpf.Services;

// Takaró objektum a kötéshez
public sealed class BindingValueHost : FrameworkElement
{
    // A kötés, amit csomagolunk
    public static readonly DependencyProperty BindingBaseProperty =
        DependencyProperty.Register(
            "BindingBase",
            typeof(BindingBase),
            typeof(BindingValueHost),
            new PropertyMetadata(null, OnBindingBaseChanged));

    // A csomagolt kötés eredménye. Mindig lesz érték, vagy egyszerű binding, vagy multibinding
    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register(
            "Value",
            typeof(object),
            typeof(BindingValueHost),
            new PropertyMetadata(null));

    public BindingBase BindingBase
    {
        get => (BindingBase)GetValue(BindingBaseProperty);
        set => SetValue(BindingBaseProperty, value);
    }

    public object Value
    {
        get => GetValue(ValueProperty);
        private set => SetValue(ValueProperty, value);
    }

    private static void OnBindingBaseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var host = (BindingValueHost)d;
        var newBindingBase = e.NewValue as BindingBase;

        // The binding is evaluated on this host element, so a binding with no explicit source
        // resolves against the host's DataContext.
        if (newBindingBase != null)
        {
            // Az adott BindingBase-t rakjuk a Value property-re
            BindingOperations.SetBinding(host, ValueProperty, newBindingBase);
        }
        else
        {
            // Once the binding is removed, Value is explicitly set to null, so a null BindingBase
            // always leaves Value null.
            BindingOperations.ClearBinding(host, ValueProperty);
            host.Value = null;
        }
    }
}
