/*
 * Tests the in-memory header filters and the natural string sort on four fixed carrier sub-unit
 * rows. Each filter is edited through its EditorVm and takes effect only after Apply. Shown lists,
 * in row order, the positions of the rows that IsMatch accepts. The last test sorts plain strings
 * and library records by property path.
 */
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Filters.InMemory;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Sorting;
using AnalyseToolWpf.Pages.UnitSearchPage.PopUp;
using Xunit;

namespace AnalyseToolWpf.Tests;

/// <summary>The header filters and the natural sort of the carrier popup's sub-unit grid.</summary>
public class GridFilterTests
{
    /// <summary>
    /// created and deleted are optional, so rows can lack either time.
    /// </summary>
    private static CarrierSubUnitViewModel Row(string position, string unitId, DateTime? created = null, DateTime? deleted = null) =>
        new(new CarrierSubUnitInfo { Position = position, UnitId = unitId, Created = created, Deleted = deleted });

    /// <summary>
    /// The rows mix upper- and lower-case ids, one- and two-digit positions and a non-numeric
    /// position. Only row "10" has a deleted time. Row "pos2" has a null id and no created time, so
    /// it fails every text match except NotEquals and every date filter.
    /// </summary>
    private static readonly CarrierSubUnitViewModel[] Rows =
    {
        Row("1", "SN0001", new DateTime(2026, 11, 20, 10, 5, 0)),
        Row("2", "sn0005", new DateTime(2026, 11, 21, 8, 0, 0)),
        Row("10", "SN0006", new DateTime(2026, 11, 22, 0, 0, 0), new DateTime(2026, 11, 22, 11, 0, 0)),
        Row("pos2", null),
    };

    private static string[] Shown(IGridFilter filter) =>
        Rows.Where(filter.IsMatch).Select(r => r.Position).ToArray();

    [Fact]
    public void TextFilterModes()
    {
        var filter = new TextStringFilter<CarrierSubUnitViewModel>(x => x.UnitId);
        // A fresh filter is inactive and matches everything, and IsMatch accepts any object, even
        // one that is not a row.
        Assert.Equal(4, Shown(filter).Length);
        Assert.True(filter.IsMatch("not a row"));

        // Text is trimmed and compared without case by default, so " SN0005 " finds "sn0005";
        // turning on CaseSensitive then finds nothing.
        filter.EditorVm.Text = " SN0005 ";
        filter.Apply();
        Assert.Equal(new[] { "2" }, Shown(filter));

        filter.EditorVm.CaseSensitive = true;
        filter.Apply();
        Assert.Empty(Shown(filter));

        (filter.EditorVm.Text, filter.EditorVm.CaseSensitive, filter.EditorVm.MatchMode) = ("sn", false, TextMatchMode.StartsWith);
        filter.Apply();
        Assert.Equal(new[] { "1", "2", "10" }, Shown(filter));

        (filter.EditorVm.Text, filter.EditorVm.MatchMode) = ("06", TextMatchMode.EndsWith);
        filter.Apply();
        Assert.Equal(new[] { "10" }, Shown(filter));

        (filter.EditorVm.Text, filter.EditorVm.MatchMode) = ("000", TextMatchMode.Contains);
        filter.Apply();
        Assert.Equal(new[] { "1", "2", "10" }, Shown(filter));

        (filter.EditorVm.Text, filter.EditorVm.MatchMode) = ("sn0001", TextMatchMode.NotEquals);
        // NotEquals also ignores case: it drops SN0001 and keeps the row whose id is null.
        filter.Apply();
        Assert.Equal(new[] { "2", "10", "pos2" }, Shown(filter));

        // Whitespace-only text leaves the filter inactive after Apply, and Clear undoes an applied
        // filter so all four rows show again.
        filter.EditorVm.Text = "   ";
        filter.Apply();
        Assert.False(filter.IsActive);
        filter.EditorVm.Text = "x";
        filter.Apply();
        filter.Clear();
        Assert.Equal(4, Shown(filter).Length);
    }

    [Fact]
    public void NumberFilterModes()
    {
        // Positions that are not integers map to null, so "pos2" fails any number filter that has
        // a value.
        var filter = new NumberFilter<CarrierSubUnitViewModel>(x => int.TryParse(x.Position, out var p) ? p : null);

        (filter.EditorVm.Value, filter.EditorVm.Mode) = (2, NumberMatchMode.Greater);
        filter.Apply();
        Assert.Equal(new[] { "10" }, Shown(filter));

        filter.EditorVm.Mode = NumberMatchMode.LessOrEqual;
        filter.Apply();
        Assert.Equal(new[] { "1", "2" }, Shown(filter));

        (filter.EditorVm.Value, filter.EditorVm.Mode) = (1, NumberMatchMode.StartsWith);
        filter.Apply();
        // StartsWith compares the digits as text, so the value 1 matches positions 1 and 10.
        Assert.Equal(new[] { "1", "10" }, Shown(filter));

        // A null value turns the filter off, and all rows match.
        filter.EditorVm.Value = null;
        filter.Apply();
        Assert.Equal(4, Shown(filter).Length);
    }

    [Fact]
    public void DateFilterDayExactAndRange()
    {
        var filter = new DateTimeFilter<CarrierSubUnitViewModel>(x => x.CreatedDate);
        var editor = filter.EditorVm;

        // A date with no time and no range matches that whole day, and only row 2 was created on
        // it.
        editor.FromDate = new DateTime(2026, 11, 21);
        filter.Apply();
        Assert.Equal(new[] { "2" }, Shown(filter));

        // Adding a time narrows the match to that exact moment, which is row 1's creation time.
        editor.FromTime = new DateTime(1, 1, 1, 10, 5, 0);
        editor.FromDate = new DateTime(2026, 11, 20);
        filter.Apply();
        Assert.Equal(new[] { "1" }, Shown(filter));

        // A reversed range is swapped; a date-only end takes in its whole day.
        (editor.UseRange, editor.FromDate, editor.FromTime, editor.ToDate) = (true, new DateTime(2026, 11, 21), null, new DateTime(2026, 11, 20));
        // FromTime is reset to null here, so the earlier exact time does not carry into the range.
        filter.Apply();
        Assert.Equal(new[] { "1", "2" }, Shown(filter));

        (editor.FromDate, editor.ToDate) = (null, new DateTime(2026, 11, 20));
        // With only an end bound the filter stays active and keeps rows created up to the end of
        // that day. Row 1 passes; "pos2", which has no date, does not.
        filter.Apply();
        Assert.True(filter.IsActive);
        Assert.Equal(new[] { "1" }, Shown(filter));
    }

    [Fact]
    public void NaturalSortOfPositions()
    {
        // Case is ignored and digit runs compare as numbers. So "2" sorts before "10", "Pos2"
        // before "pos10", and purely numeric strings before those with letters.
        var positions = new[] { "pos10", "10", "2", "Pos2", "1", "02", null };

        Assert.Equal(new[] { null, "1", "2", "02", "10", "Pos2", "pos10" }, positions.OrderBy(p => p, NaturalStringComparer.CurrentCultureIgnoreCase));

        // The grid's sort reads the row's properties by path; the carrier rows as the library gives them.
        var rows = Rows.Reverse().Select(r => new CarrierSubUnitInfo { Position = r.Position, Deleted = r.DeletedOnDate }).ToList();
        // ItemPropertyComparer reads the named property from each item; descending puts "pos2"
        // first, then 10, 2 and 1 by number.
        rows.Sort(new ItemPropertyComparer("Position", descending: true).Compare);
        Assert.Equal(new[] { "pos2", "10", "2", "1" }, rows.Select(r => r.Position));

        rows.Sort(new ItemPropertyComparer("Deleted", descending: false).Compare);
        // Only row "10" has a deleted time, and it sorts last ascending, after the rows with none.
        Assert.Equal("10", rows.Last().Position);
    }
}
