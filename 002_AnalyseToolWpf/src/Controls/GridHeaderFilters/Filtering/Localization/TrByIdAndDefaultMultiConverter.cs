using CodingSeb.Localization;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Localization;

using System;
using System.Windows;
using System.Windows.Data;

public sealed class TrByIdAndDefaultMultiConverter : IMultiValueConverter
{
    // values[0] = ID (nullable), values[1] = Default (string)
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        var id = values.Length > 0 ? values[0] as string : null;
        var def = values.Length > 1 ? values[1] as string : null;

        // Ha nincs / üres az ID: dobd vissza a Default-ot (vagy üres stringet)
        if (string.IsNullOrWhiteSpace(id))
            return def ?? string.Empty;

        // Itt garantált a CodingSeb Loc API
        return Loc.Tr(id, def, null);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        => throw new NotSupportedException();
}
