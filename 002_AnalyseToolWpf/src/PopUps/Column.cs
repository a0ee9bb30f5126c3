/*
 * Describes one table column over items of type T. It pairs a header with a selector that pulls a
 * value from an item and a formatter that turns that value into text. When no formatter is given,
 * a built-in formatter using the invariant culture is used.
 */
using System;

using System.Windows.Controls;

namespace AnalyseToolWpf.PopUps;

public sealed class Column<T>
{
    private readonly Func<T, object?> _selector;
    private readonly Func<object?, string>? _formatter;

    public string Header { get; }

    public Column(string header, Func<T, object?> selector, Func<object?, string>? formatter)
    {
        Header = header ?? throw new ArgumentNullException(nameof(header));
        _selector = selector ?? throw new ArgumentNullException(nameof(selector));
        // Because a null formatter is replaced here, _formatter is never null after construction,
        // which is why GetString can use the null-forgiving operator.
        _formatter = formatter ?? DefaultFormatter;
    }

    public string GetString(T item) => _formatter!(_selector(item));

    private static string DefaultFormatter(object? value)
    {
        // DateTime and DateTimeOffset also implement IFormattable, so their arms must come before
        // the IFormattable arm to get the fixed pattern, e.g. "2024-01-05 14:03:09" rather than
        // culture default text.
        return value switch
        {
            null                       => string.Empty,
            DateTime dt                => dt.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
            DateTimeOffset dto         => dto.ToString("yyyy-MM-dd HH:mm:ss zzz", System.Globalization.CultureInfo.InvariantCulture),
            bool b                     => b ? "True" : "False",
            IFormattable fmt           => fmt.ToString(null, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty,
              _                            => value.ToString() ?? string.Empty
        };
    }
}
