/*
 * Collects export columns through chained Set calls, each pairing a header with a selector that
 * reads one value from an item; For never reads its items argument and only lets the compiler
 * infer T.
 */
using System;
using System.Collections.Generic;

namespace AnalyseToolWpf.PopUps;

public static class ColumnOptions
{
    public static ColumnOptions<T> For<T>(IEnumerable<T> items) => new();
}

public sealed class ColumnOptions<T>
{
    private readonly List<Column<T>> _columns = [];
    public IReadOnlyList<Column<T>> Columns => _columns;
    public ColumnOptions<T> Set(string header, Func<T, object?> selector, Func<object?, string>? formatter = null)
    {
        _columns.Add(new Column<T>(header, selector, formatter));
        return this;
    }
    
    public ColumnOptions<T> Set(string header, Func<T, string> selector)
    {
        // Wraps the string selector as an object selector, with no formatter.
        _columns.Add(new Column<T>(header, x => selector(x), null));
        return this;
    }
}
