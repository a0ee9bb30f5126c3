/*
 * Tests how the remote grid filters become SQL. Each QueryFilter's GetWhere gives a clause and a
 * numbered bind parameter. RemoteGridFilterSet holds the registered header filters and the current
 * sort, and runs the queries. Where always starts numbering at 3, so a single clause names ":p3".
 * A group takes a start number and reports the next free one. Apply is shared with the page tests.
 */
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Editors;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.RemoteAdapters;
using Xunit;

namespace AnalyseToolWpf.Tests;

/// <summary>
/// What the order pages' remote grid filters turn into: the WHERE terms with their parameters and
/// the ORDER BY of the paged queries.
/// </summary>
public class OrderFilterTests
{
    private static (string clause, object value) Where(QueryFilter filter)
    {
        // A filter that adds no term returns a null clause and a null parameter, and the test
        // reads both as nulls.
        var (clause, parameter) = filter.GetWhere(3);
        return (clause, parameter?.Value);
    }

    /// <summary>Types into a header filter's editor and applies it, as the header's Apply button does.</summary>
    internal static void Apply<TEditor>(RemoteGridFilterSet set, string key, Action<TEditor> edit)
    {
        // The cast must match the editor type the key was registered with, or it throws.
        Assert.True(set.TryGetFilter(key, out var filter));
        edit((TEditor)filter.Editor);
        filter.Apply();
    }

    [Fact]
    public void TextMatchModesEscapeTheLikePattern()
    {
        QueryFilter Text(TextMatchMode mode, string text, bool caseSensitive = false)
            => new OracleTextMatchQueryFilter { Column = "JOB", MatchMode = mode, SrcText = text, CaseSensitive = caseSensitive };

        // Without CaseSensitive both sides are wrapped in UPPER and the text is bound unchanged;
        // with it the column is compared directly.
        Assert.Equal(("UPPER(JOB) = UPPER(:p3)", "j1001"), Where(Text(TextMatchMode.Equals, "j1001")));
        Assert.Equal(("JOB <> :p3", "J1001"), Where(Text(TextMatchMode.NotEquals, "J1001", true)));
        // Backslash, "%" and "_" are escaped with a backslash, declared by ESCAPE, before the
        // wildcards are added: "50%_a\b" becomes "%50\%\_a\\b%".
        Assert.Equal(("UPPER(JOB) LIKE UPPER(:p3) ESCAPE '\\'", "%50\\%\\_a\\\\b%"), Where(Text(TextMatchMode.Contains, "50%_a\\b")));
        Assert.Equal(("JOB LIKE :p3 ESCAPE '\\'", "J1\\_%"), Where(Text(TextMatchMode.StartsWith, "J1_", true)));
        Assert.Equal(("UPPER(JOB) LIKE UPPER(:p3) ESCAPE '\\'", "%01"), Where(Text(TextMatchMode.EndsWith, "01")));
        // Whitespace-only text adds no term.
        Assert.Equal((null, null), Where(Text(TextMatchMode.Contains, "  ")));
    }

    [Fact]
    public void NumberModesCompareTheValueOrMatchItsText()
    {
        QueryFilter Number(NumberMatchMode mode, int? value, string text = "")
            => new OracleNumberQueryFilter { Column = "QTY_TOTAL", Mode = mode, NumberValue = value, TextValue = text };

        // Comparison modes bind NumberValue; a null value adds no term even if TextValue is set.
        Assert.Equal(("QTY_TOTAL = :p3", 50), Where(Number(NumberMatchMode.Equals, 50)));
        Assert.Equal(("QTY_TOTAL <> :p3", 50), Where(Number(NumberMatchMode.NotEquals, 50)));
        Assert.Equal(("QTY_TOTAL >= :p3", 20), Where(Number(NumberMatchMode.GreaterOrEqual, 20)));
        Assert.Equal(("QTY_TOTAL < :p3", 20), Where(Number(NumberMatchMode.Less, 20)));
        Assert.Equal((null, null), Where(Number(NumberMatchMode.Greater, null, "20")));
        // Text modes match TO_CHAR of the column against the trimmed and escaped TextValue, so "
        // 1_0 " becomes "%1\_0%". NumberValue is ignored, and blank text adds no term.
        Assert.Equal(("TO_CHAR(QTY_TOTAL) LIKE :p3 ESCAPE '\\'", "%1\\_0%"), Where(Number(NumberMatchMode.Contains, 10, " 1_0 ")));
        Assert.Equal(("TO_CHAR(QTY_TOTAL) LIKE :p3 ESCAPE '\\'", "10%"), Where(Number(NumberMatchMode.StartsWith, 10, "10")));
        Assert.Equal(("TO_CHAR(QTY_TOTAL) LIKE :p3 ESCAPE '\\'", "%10"), Where(Number(NumberMatchMode.EndsWith, 10, "10")));
        Assert.Equal((null, null), Where(Number(NumberMatchMode.Contains, 10, " ")));
    }

    [Fact]
    public void DateModesGiveOneBoundEachOrAWholeDay()
    {
        var day = new DateTime(2026, 11, 15);
        QueryFilter Date(DateTimeFilterMode mode, DateTime? from, DateTime? to)
            => new OracleDateTimeQueryFilter { Column = "CREATED", Mode = mode, From = from, To = to };

        // Exact binds From alone and ignores To; a Range with one bound gives a single >= or <=
        // term.
        Assert.Equal(("CREATED = :p3", (object)day), Where(Date(DateTimeFilterMode.Exact, day, day.AddDays(1))));
        Assert.Equal(("CREATED >= :p3", (object)day), Where(Date(DateTimeFilterMode.Range, day, null)));
        Assert.Equal(("CREATED <= :p3", (object)day), Where(Date(DateTimeFilterMode.Range, null, day)));
        // A range with equal bounds adds no term, and so does Exact without From.
        Assert.Equal((null, null), Where(Date(DateTimeFilterMode.Range, day, day)));
        Assert.Equal((null, null), Where(Date(DateTimeFilterMode.Exact, null, day)));

        // Through the header editor: a date with no time is the whole day, reversed bounds swap,
        // a time makes an exact match
        var set = new RemoteGridFilterSet();
        set.RegisterDateTime("CREATED", "CREATED");
        Apply<DateTimeFilterEditor>(set, "CREATED", e => e.FromDate = day);
        var wholeDay = Assert.IsType<QueryFilterGroup>(set.GetCurrentFilters().Single());
        // A date with no time gives a QueryFilterGroup of two terms. It runs from midnight to the
        // day's last tick, uses :p1 and :p2, and reports 3 as the next number.
        var (clause, parameters) = wholeDay.GetWhere(1, out int next);
        Assert.Equal(("(CREATED >= :p1 AND CREATED <= :p2)", 3), (clause, next));
        Assert.Equal(new object[] { day, day.AddDays(1).AddTicks(-1) }, parameters.Select(p => p.Value));

        Apply<DateTimeFilterEditor>(set, "CREATED", e => { e.UseRange = true; e.FromDate = day; e.ToDate = day.AddDays(-2); });
        (_, parameters) = ((QueryFilterGroup)set.GetCurrentFilters().Single()).GetWhere(1, out _);
        // The reversed bounds are swapped, and the date-only upper bound again reaches the last
        // tick of its day.
        Assert.Equal(new object[] { day.AddDays(-2), day.AddDays(1).AddTicks(-1) }, parameters.Select(p => p.Value));

        // With UseRange off, a time on the kept FromDate gives one exact term at that moment.
        Apply<DateTimeFilterEditor>(set, "CREATED", e => { e.UseRange = false; e.FromTime = day.AddHours(8); });
        Assert.Equal(("CREATED = :p3", (object)day.AddHours(8)), Where(set.GetCurrentFilters().Single()));

        // Clearing FromDate deactivates the filter, so no filters are returned.
        Apply<DateTimeFilterEditor>(set, "CREATED", e => e.FromDate = null);
        Assert.Empty(set.GetCurrentFilters());
    }

    [Fact]
    public void FilterSetSortsByTheRegisteredColumnAndBatchesQueries()
    {
        var set = new RemoteGridFilterSet();
        // A text column sorts by its own column unless alsoSortable is false, and dbSortColumn
        // sorts by another column. RegisterSort adds a sort but no filter.
        set.RegisterText("Order", "JOB");
        set.RegisterText("Step", "PROCESS_STEP", dbSortColumn: "PROCESS_STEP_ID");
        set.RegisterText("Comment", "USER_COMMENT", alsoSortable: false);
        set.RegisterSort("Updated", "UPDATED");
        var queries = new List<(int filters, string order)>();
        // Each run records the filter count and the ORDER BY text, or null when there is no order.
        set.ExecuteQueryAsync = (filters, order) => { queries.Add((filters.Count, order?.ToString())); return Task.CompletedTask; };

        // Keys match without case, and each SetSort runs a query at once.
        set.SetSort("order", OrderType.Ascending, "Order");
        set.SetSort("STEP", OrderType.Descending, "Description");
        Assert.Equal(new[] { (0, "JOB ASC"), (0, "PROCESS_STEP_ID DESC") }, queries);
        // Sorting by the unsortable Comment column runs with no order, and OrderType.None clears
        // the sort again.
        set.SetSort("Comment", OrderType.Ascending, "Comment");
        set.SetSort("Updated", OrderType.Descending, null);
        set.SetSort("Updated", OrderType.None, null);
        Assert.Equal(new[] { (string)null, "UPDATED DESC", null }, queries.Skip(2).Select(q => q.order));
        Assert.False(set.TryGetFilter("Updated", out _));

        // A default sort is only taken on; the next query carries it
        queries.Clear();
        set.ApplyDefaultSort("Order", OrderType.Descending, "Order");
        Assert.Empty(queries);
        // While SuspendQueries is held, Apply and Refresh run nothing. Disposing it runs one query
        // carrying both filters and the default sort.
        using (set.SuspendQueries())
        {
            Apply<TextFilterEditor>(set, "Order", e => e.Text = "J1");
            set.Refresh();
            Apply<TextFilterEditor>(set, "Comment", e => e.Text = "lot");
            set.Refresh();
        }
        Assert.Equal(new[] { (2, "JOB DESC") }, queries);
        Assert.True(set.AnyActiveFilters);

        // Clearing all filters runs one more query that keeps the sort, after which the clear
        // command cannot execute.
        set.ClearAllFilters();
        Assert.Equal((0, "JOB DESC"), queries.Last());
        Assert.False(set.ClearAllCommand.CanExecute(null));
    }
}
