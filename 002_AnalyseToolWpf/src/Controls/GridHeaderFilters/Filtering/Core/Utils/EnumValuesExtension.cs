/*
 * Markup extension that returns all values of the given enum type as an array for use in XAML. A
 * nullable enum such as OrderType? is unwrapped to OrderType, and a missing or non-enum type
 * throws when the value is provided.
 */
using System;
using System.Windows.Markup;
using System.Xaml;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Utils;

[MarkupExtensionReturnType(typeof(Array))]
public sealed class EnumValuesExtension : MarkupExtension {
    public Type EnumType { get; set; } = null;

    public override object ProvideValue(IServiceProvider serviceProvider) {
        if (EnumType == null) throw new InvalidOperationException("EnumType is required.");

        Type type = Nullable.GetUnderlyingType(EnumType) ?? EnumType;
        if (!type.IsEnum) throw new InvalidOperationException("EnumType must be an enum.");

        return Enum.GetValues(type);
    }
}
