/*
 * Computes, from an ordered total and a delivered amount, how much is left, the delivered share in
 * whole percent and the pixel width of the remaining part of a bar. Each property setter stores
 * its value and raises PropertyChanged, so bound views refresh. The derived values are
 * recalculated only when LineWidth is set: its setter calls OnSizeChanged, which calls
 * CalculateSize, which writes Remaining, Percent and RemainingWidth. To get current derived
 * values, set BaseValue and Value first and then LineWidth.
 */
using System.Windows.Media;

namespace AnalyseToolWpf.ViewModels;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

/// <summary>
/// Backs a bar comparing an ordered quantity (BaseValue) with the delivered quantity (Value).
/// Remaining, Percent and RemainingWidth are derived values and have no public setter.
/// </summary>
public class OrderQtyLineViewModel : INotifyPropertyChanged
{
    private int _baseValue = 0;
    /// <summary>
    /// Ordered total and divisor of both ratios in CalculateSize. Zero takes the early-return path
    /// there.
    /// </summary>
    public int BaseValue
    {
        get => _baseValue;
        set
        {
            _baseValue = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BaseValue)));
        }
    }

    private int _value = 0;
    /// <summary>
    /// Delivered amount. A value above BaseValue makes Remaining negative and Percent exceed 100,
    /// because nothing clamps it.
    /// </summary>
    public int Value
    {
        get => _value;
        set
        {
            _value = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
        }
    }

    private int _remaining = 0;
    public int Remaining
    {
        get => _remaining;
        private set
        {
            _remaining = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Remaining)));
        }
    }

    private int _percent = 0;
    public int Percent
    {
        get => _percent;
        private set
        {
            _percent = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Percent)));
        }
    }

    /// <summary>
    /// This property and the brush, line size and opacity properties below only store a value and
    /// notify. None of them takes part in the calculation.
    /// </summary>
    private double _borderRadius = 10;
    public double BorderRadius
    {
        get => _borderRadius;
        set
        {
            _borderRadius = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BorderRadius)));
        }
    }
    
    private double _borderThickness = 1;
    public double BorderThickness
    {
        get => _borderThickness;
        set
        {
            _borderThickness = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BorderThickness)));
        }
    }
    
    private Brush _borderBrush = Brushes.Transparent;
    public Brush BorderBrush
    {
        get => _borderBrush;
        set
        {
            _borderBrush = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BorderBrush)));
        }
    }
    
    private Brush _secondaryBackgroundBrush = Brushes.Transparent;
    public Brush SecondaryBackgroundBrush
    {
        get => _secondaryBackgroundBrush;
        set
        {
            _secondaryBackgroundBrush = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SecondaryBackgroundBrush)));
        }
    }
    
    private double _linesSize = 15;
    public double LinesSize
    {
        get => _linesSize;
        set
        {
            _linesSize = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LinesSize)));
        }
    }
    
    private double _linesOpacity = 0.6;
    public double LinesOpacity
    {
        get => _linesOpacity;
        set
        {
            _linesOpacity = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LinesOpacity)));
        }
    }
    
    private double _lineWidth = 0;
    /// <summary>
    /// Full width of the bar, split evenly over BaseValue units by CalculateSize.
    /// </summary>
    public double LineWidth
    {
        get => _lineWidth;
        set
        {
            _lineWidth = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LineWidth)));
            // Only this setter triggers a recalculation. Setting BaseValue or Value alone leaves
            // Remaining, Percent and RemainingWidth unchanged until LineWidth is set again.
            OnSizeChanged();
        }
    }
    
    private double _remainingWidth = 0;
    /// <summary>
    /// Although it has a public setter, CalculateSize overwrites this value each time LineWidth is
    /// set.
    /// </summary>
    public double RemainingWidth
    {
        get => _remainingWidth;
        set
        {
            _remainingWidth = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RemainingWidth)));
        }
    }

    private void CalculateSize()
    {
        // A zero base would divide by zero below. The whole bar counts as remaining, and Remaining
        // and Percent keep their previous values.
        if (BaseValue == 0)
        {
            RemainingWidth = LineWidth;
            return;
        }

        // Pixels per ordered unit. For example, LineWidth 300 and BaseValue 200 give 1.5. Because
        // LineWidth is a double, the division is not truncated.
        double widthPerUnit = LineWidth / BaseValue;

        Remaining = BaseValue - Value;
        // The cast makes the division fractional. Value 50 of 200 gives 25. Math.Round rounds
        // halves to even, so Value 1 of 8 gives 12.5, which becomes 12.
        Percent = (int)Math.Round((double)(100 * Value) / BaseValue);
        
        // Continuing the example, Remaining 150 times 1.5 gives a remaining width of 225.
        RemainingWidth = Remaining * widthPerUnit;
    }

    /// <summary>
    /// Its only caller is the LineWidth setter.
    /// </summary>
    private void OnSizeChanged()
    {
        CalculateSize();
    }
    
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// When no name is passed, CallerMemberName fills in the calling member's name.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    /// <summary>
    /// If the new value equals the stored one under the default comparer, it returns false and
    /// raises nothing. Otherwise it stores the value, notifies under the caller's property name and
    /// returns true.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
