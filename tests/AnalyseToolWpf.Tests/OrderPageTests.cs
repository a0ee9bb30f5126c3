/*
 * Runs the order sub-page view models against the MES and ProductAnalyse databases. The Connected
 * fixture connects these once for the class. Each test applies header filters and sort through the
 * shared Apply helper. It hands GetCurrentFilters, GetCurrentOrder and the locator to Query's
 * paged methods. It then checks the counts and the rows wrapped in the page's row view models. The
 * expected jobs, units and quantities come from the data in those databases.
 */
using System.ComponentModel;
using AnalyseToolQueryExtension;
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Editors;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.RemoteAdapters;
using AnalyseToolWpf.Pages.OrderSearchPage.OrderInfoPageSubPages;
using Xunit;
using static AnalyseToolWpf.Tests.OrderFilterTests;

namespace AnalyseToolWpf.Tests;

/// <summary>
/// The order sub-pages' view models with the stand-in MES and ProductAnalyse databases
/// (stubs/databases/start.sh): what their filters, sort and locator fetch, and the rows they show.
/// The reloads themselves mark the menu item busy through the page registry, which needs WPF, so
/// the queries are run here with what the view models hand them.
/// </summary>
public class OrderPageTests : IClassFixture<OrderPageTests.Connected>
{
    public sealed class Connected : IAsyncLifetime
    {
        /// <summary>
        /// Connects all databases before the class's first test; DisposeAsync releases nothing.
        /// </summary>
        public Task InitializeAsync() => new QueryTerminal().ConnectAll();
        public Task DisposeAsync() => Task.CompletedTask;
    }

    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own Query.
    /// </summary>
    private readonly Query _query = new();

    [Fact]
    public async Task OrderListFetchesThroughItsHeaderFilters()
    {
        var list = new OrderListPageViewModel();
        // StartsWith without CaseSensitive, so "m-1002" matches product definitions beginning with
        // "M-1002".
        Apply<TextFilterEditor>(list.RowsFilterSet, "PRODUCT_DEFINITION", e => { e.Text = "m-1002"; e.MatchMode = TextMatchMode.StartsWith; });
        // the default order of the "Frissítve" column
        list.RowsFilterSet.ApplyDefaultSort("UPDATED", OrderType.Descending, "Updated");

        // Page size 1, so this call and the one with PageIndex 2 fetch the first and second row of
        // the same filtered, sorted result. count is the total of matching rows, not the page's.
        var (count, first) = await _query.GetOrderInfoPageAsync(list.RowsFilterSet.GetCurrentFilters(), new QueryPage { PageSize = 1 },
            list.RowsFilterSet.GetCurrentOrder(), (QueryLocator)list.SelectedLocator);
        var (_, second) = await _query.GetOrderInfoPageAsync(list.RowsFilterSet.GetCurrentFilters(), new QueryPage { PageIndex = 2, PageSize = 1 },
            list.RowsFilterSet.GetCurrentOrder(), (QueryLocator)list.SelectedLocator);

        Assert.Equal(2, count);
        var rows = first.Values.Concat(second.Values).Select(o => new OrderInfoViewModel(o)).ToList();
        // Sorted by UPDATED descending, J1002 comes before J1001.
        Assert.Equal(new[] { ("J1002", OrderInfoStatusType.Locked), ("J1001", OrderInfoStatusType.Started) }, rows.Select(r => (r.Order, r.StatusType)));
        Assert.Equal("60 / 100", rows[1].QtyMix);
    }

    [Fact]
    public void OrderRowWithoutReceivedOrRemovedCountsTheTotal()
    {
        var row = new OrderInfoViewModel(new OrderInfo { Job = "J1003", QtyTotal = 100, QtyStarted = 40, QtyLoss = 5 });

        // With no received or removed quantity, CurrentQty is QtyTotal, and Fpy works out to 95
        // from a total of 100 with a loss of 5.
        Assert.Equal((100, 95.0), (row.CurrentQty, row.Fpy));
    }

    [Fact]
    public async Task InventoryFetchesThroughItsHeaderFiltersAndSort()
    {
        var inventory = new OrderInventoryPageViewModel();
        // Two inventory units have a step starting with "3"; the first page of one row holds
        // SN0006 in the page's own OrderBy.
        Apply<TextFilterEditor>(inventory.RemoteGridFilterSet, "PROCESS_STEP_ID", e => { e.Text = "3"; e.MatchMode = TextMatchMode.StartsWith; });

        var (count, page) = await _query.GetOrderInventoryPageAsync("J1001", inventory.RemoteGridFilterSet.GetCurrentFilters(), new QueryPage { PageSize = 1 }, inventory.OrderBy);
        Assert.Equal(2, count);
        var unit = new OrderInventoryUnitViewModel(page.Values.Single());
        Assert.Equal(("SN0006", "30", "ASSY", true, UnitResult.Pass), (unit.UnitId, unit.StepNum, unit.Description, unit.IsActive, unit.Result));

        // PROCESS_STEP_ID is text in the inventory view
        inventory.RemoteGridFilterSet.ClearAllFilters(false);
        // ClearAllFilters(false) is followed by an ascending sort on the step column. A null page
        // then fetches every matching unit, here five.
        inventory.RemoteGridFilterSet.ApplyDefaultSort("PROCESS_STEP_ID", OrderType.Ascending, "StepNum");
        var (all, steps) = await _query.GetOrderInventoryPageAsync("J1001", inventory.RemoteGridFilterSet.GetCurrentFilters(), null,
            inventory.RemoteGridFilterSet.GetCurrentOrder());
        Assert.Equal(5, all);
        Assert.Equal(new[] { "30", "30", "40", "50", "60" }, steps.Values.Select(u => u.ProcessStepId));
    }

    [Fact]
    public async Task DetailsShowTheHeaderStationsAndBothIntegrationLists()
    {
        var details = new OrderDetailsPageViewModel();
        // InitData takes the order header and its operation flow; the third argument is left null
        // here.
        details.InitData(await _query.GetOrderInfo("J1001"), (await _query.GetOrderOperationFlow("J1001")).Values, null);

        Assert.Equal(("J1001", "4500001001", "M-100200", "2026.11.03 06:00:00", 7), (details.Model.Order, details.Model.OrderId, details.Model.Material, details.Model.TargetStart, details.Model.FailQty));
        // The stations follow the flow's step order, and the fifth, REP, is marked virtual.
        Assert.Equal(new[] { "SMT", "ICT", "ASSY", "EOL", "REP", "PACK" }, details.Model.Stations.Select(s => s.StepId));
        Assert.True(details.Model.Stations[4].IsVirtual);

        // Integration type 1 lists four materials. Type 0 gives a list whose third entry is step
        // 30, ASSY, with a quantity of 4.
        Assert.Equal(new[] { "M-300100", "M-400500", "M-400600", "M-400700" }, (await Integrations(details, 1)).Select(i => i.Material));
        var all = await Integrations(details, 0);
        Assert.Equal(("30", "ASSY", "4"), (all[2].StepId, all[2].Step, all[2].Qty));
    }

    /// <summary>
    /// Setting SelectedIntegrationType reloads Integrations and raises PropertyChanged when done.
    /// The handler is attached before the change so that event cannot be missed, and it is detached
    /// afterwards.
    /// </summary>
    private static async Task<List<OrderIntegrationViewModel>> Integrations(OrderDetailsPageViewModel details, int type)
    {
        var loaded = new TaskCompletionSource();
        PropertyChangedEventHandler handler = (_, e) => { if (e.PropertyName == nameof(details.Integrations)) loaded.TrySetResult(); };
        details.PropertyChanged += handler;
        details.SelectedIntegrationType = type;
        // WaitAsync throws a TimeoutException after ten seconds, failing the test instead of
        // hanging it.
        await loaded.Task.WaitAsync(TimeSpan.FromSeconds(10));
        details.PropertyChanged -= handler;
        return details.Integrations;
    }

    private async Task<(int count, string jobs)> Orders(RemoteGridFilterSet set, QueryLocator locator = QueryLocator.All)
    {
        // Fetches up to ten orders sorted by JOB and joins their jobs with spaces, so each
        // assertion checks the count and the rows together.
        var (count, page) = await _query.GetOrderInfoPageAsync(set.GetCurrentFilters(), new QueryPage { PageSize = 10 }, new QueryOrder { Column = "JOB" }, locator);
        return (count, string.Join(" ", page.Values.Select(o => o.Job)));
    }

    [Fact]
    public async Task FiltersCountWhatThePageHolds()
    {
        var set = new RemoteGridFilterSet();
        set.RegisterText("JOB", "JOB");
        set.RegisterDateTime("CREATED", "CREATED");
        set.RegisterText("PRODUCT_VERSION", "PRODUCT_VERSION");
        set.RegisterNumber("QTY_TOTAL", "QTY_TOTAL");

        // "_" and "%" are matched as themselves
        Apply<TextFilterEditor>(set, "JOB", e => { e.Text = "_"; e.MatchMode = TextMatchMode.Contains; });
        Assert.Equal((0, ""), await Orders(set));
        Apply<TextFilterEditor>(set, "JOB", e => { e.Text = "j10"; e.MatchMode = TextMatchMode.StartsWith; });
        Assert.Equal((2, "J1001 J1002"), await Orders(set));
        Apply<TextFilterEditor>(set, "JOB", e => e.CaseSensitive = true);
        // CaseSensitive on "j10" finds nothing.
        Assert.Equal((0, ""), await Orders(set));
        set.ClearAllFilters(false);

        Apply<NumberFilterEditor>(set, "QTY_TOTAL", e => { e.Value = 50; e.Mode = NumberMatchMode.GreaterOrEqual; });
        Assert.Equal((2, "J1001 J1002"), await Orders(set));
        Apply<NumberFilterEditor>(set, "QTY_TOTAL", e => { e.Value = 10; e.Mode = NumberMatchMode.StartsWith; });
        // StartsWith matches the digits of QTY_TOTAL as text, and only J1001's total starts with
        // 10.
        Assert.Equal((1, "J1001"), await Orders(set));
        set.ClearAllFilters(false);

        // A whole day, then a range, each before another filter: the group's parameters stay in place
        Apply<DateTimeFilterEditor>(set, "CREATED", e => e.FromDate = new DateTime(2026, 11, 15));
        Apply<TextFilterEditor>(set, "PRODUCT_VERSION", e => e.Text = "03");
        // The whole-day group comes before the version filter. The version term's parameter
        // follows the group's two, and only J1002 matches both.
        Assert.Equal((1, "J1002"), await Orders(set));
        // The reversed range is swapped. With the Online locator only J1001 passes both filters.
        Apply<DateTimeFilterEditor>(set, "CREATED", e => { e.UseRange = true; e.FromDate = new DateTime(2026, 11, 2); e.ToDate = new DateTime(2026, 7, 1); });
        Assert.Equal((1, "J1001"), await Orders(set, QueryLocator.Online));
        Apply<TextFilterEditor>(set, "PRODUCT_VERSION", e => e.MatchMode = TextMatchMode.NotEquals);
        // NotEquals on the version keeps the range, and across all orders only J0950 matches.
        Assert.Equal((1, "J0950"), await Orders(set));
    }
}
