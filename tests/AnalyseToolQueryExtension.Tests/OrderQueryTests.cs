/*
 * Runs the order queries of Query against the databases that the StandIn collection fixture
 * connects once. It checks paging, sorting, filters, locators, the order header with its lock, the
 * operation flow, integrations, the order log and the settings-based inventory query. Paged calls
 * return a total count together with a page, and other calls return a wrapper whose Values holds
 * the rows. Every expected value depends on the rows loaded into those databases.
 */
using AnalyseToolQueryExtension.Objects;
using Xunit;

namespace AnalyseToolQueryExtension.Tests;

[Collection(StandIn.Collection)]
public class OrderQueryTests
{
    /// <summary>
    /// A new Query is made for each test, but the database clients it uses are static and already
    /// connected by the fixture.
    /// </summary>
    private readonly Query _query = new();

    [Fact]
    public async Task OrderListFiltersSortsAndPages()
    {
        // This asks for page 1 of size 2, newest update first. The count of 3 covers every
        // matching order, not just the page.
        var (count, page) = await _query.GetOrderInfoPageAsync(null, new QueryPage { PageIndex = 1, PageSize = 2 },
            new QueryOrder { Column = "UPDATED", OrderType = QueryOrderType.Desc });

        Assert.Equal(3, count);
        Assert.Equal(new[] { "J1002", "J1001" }, page.Values.Select(o => o.Job));
        var (_, second) = await _query.GetOrderInfoPageAsync(null, new QueryPage { PageIndex = 2, PageSize = 2 },
            new QueryOrder { Column = "UPDATED", OrderType = QueryOrderType.Desc });
        // The single row on page 2 is a history order, so with no locator, online and history
        // orders are paged together.
        Assert.Equal(("J0950", true), (second.Values.Single().Job, second.Values.Single().IsHistory));

        var first = page.Values[1];
        Assert.Equal(("4500001001", "M-100200", "FERT", 45, false), (first.OrderNumber, first.Material, first.MaterialType, first.QtyYieldTotal, first.IsHistory));

        // Filters become the WHERE, the locator the base query; a group of filters takes
        // consecutive parameters
        var filters = new QueryFilter[]
        {
            new StandIn.Equal("PRODUCT_DEFINITION", "M-100200"),
            new QueryFilterGroup { UseOr = true, SeparatedWhere = true, Filters = [new StandIn.Equal("JOB", "J1001"), new StandIn.Equal("ORDER_NUMBER", "4500001002")] },
            new StandIn.Equal("JOB_TYPE", null),
        };
        var (filtered, rows) = await _query.GetOrderInfoPageAsync(filters, null, new QueryOrder { Column = "JOB" });
        // The PRODUCT_DEFINITION filter and the OR group of JOB and ORDER_NUMBER leave two orders.
        // The JOB_TYPE filter has a null value, gets no clause and so removes nothing.
        Assert.Equal(2, filtered);
        Assert.Equal(new[] { "J1001", "J1002" }, rows.Values.Select(o => o.Job));
        // The Online locator keeps the two current orders, and History keeps the one older order.
        Assert.Equal(2, (await _query.GetOrderInfoPageAsync(locator: QueryLocator.Online)).count);
        Assert.Equal("J0950", (await _query.GetOrderInfoPageAsync(locator: QueryLocator.History)).res.Values.Single().Job);
    }

    [Fact]
    public async Task OrderInventoryPages()
    {
        var order = new QueryOrder { Column = "UNIT_ID_IN" };
        // Sorted by unit id, page 2 of size 2 holds the third and fourth of the job's five units.
        var (count, page) = await _query.GetOrderInventoryPageAsync("J1001", null, new QueryPage { PageIndex = 2, PageSize = 2 }, order);

        Assert.Equal(5, count);
        Assert.Equal(new[] { "SN0003", "SN0005" }, page.Values.Select(u => u.UnitId));
        // Result is derived from the unit's quantities, which here give Scrap.
        Assert.Equal((UnitResult.Scrap, "REP"), (page.Values[0].Result, page.Values[0].ProcessStep));

        // The filter narrows the job's units further, so only the one checked-in unit is counted.
        var (checkedIn, rows) = await _query.GetOrderInventoryPageAsync("J1001", [new StandIn.Equal("QTY_CHECKIN", "1")], null, order);
        Assert.Equal(1, checkedIn);
        Assert.Equal("SN0005", rows.Values.Single().UnitId);

        var locked = (await _query.GetOrderInventoryPageAsync("J1002")).res.Values.Single();
        Assert.Equal(("L0004", "kovacs.a"), (locked.LockInfo.Id, locked.LockInfo.Operator));
    }

    [Fact]
    public async Task OrderHeaderWithItsLock()
    {
        // The header brings its lock along with it.
        var order = await _query.GetOrderInfo("J1002");

        Assert.Equal(("4500001002", "M-100200", "ECU", "LOT-48", 50), (order.OrderNumber, order.Material, order.MaterialGroup, order.UserStringId, order.QtyTotal));
        Assert.True(order.PPlanComplete);
        Assert.Equal(("L9002", "Material shortage"), (order.LockInfo.Id, order.LockInfo.Comment));
        Assert.NotNull((await _query.GetOrderInfo("J0950")).Terminated);
        // An unknown job returns an empty header whose Job is an empty string, not null.
        Assert.Equal("", (await _query.GetOrderInfo("NO-ORDER")).Job);
        Assert.Equal("M-100300", (await _query.GetOrderMaterial("J0950")).Value);
    }

    [Fact]
    public async Task OperationFlowHangsEachEdgeOnItsStep()
    {
        // Steps come in step-index order, each with its outgoing edges in Flow.
        var steps = (await _query.GetOrderOperationFlow("J1001")).Values;

        Assert.Equal(new int?[] { 10, 20, 30, 40, 50, 60 }, steps.Select(s => s.StepIndex));
        var test = steps[3];
        Assert.Equal(("EOL", "End of line test", 1, 60), (test.StepId, test.StepName, test.QtyLoss, test.QtyStartTotal));
        // Edges are sorted before the comparison because their order in Flow is not fixed.
        // ToString gives the source index, the flow type, the target index and the virtual flag.
        Assert.Equal(new[] { "40 >[Yield]> 60 | Virtual:False", "40 >[Fail]> 50 | Virtual:False" }.OrderBy(x => x), test.Flow.Select(f => f.ToString()).OrderBy(x => x));
        Assert.True(steps[4].IsOptionalStep);
        // When both outcomes lead to the same step, Flow holds one YieldAndFail edge.
        Assert.Equal(OrderStepFlowType.YieldAndFail, steps[4].Flow.Single().FlowType);
        // The last step has no outgoing edges.
        Assert.Empty(steps[5].Flow);
    }

    [Fact]
    public async Task IntegrationsBomAndLog()
    {
        // All integrations of the order, ordered by material.
        var all = (await _query.GetOrderAllIntegrations("J1001")).Values;
        Assert.Equal(new[] { "M-300100", "M-400500", "M-400600" }, all.Select(i => i.Material));
        Assert.Equal(("ASSY", "30", 4d, "Housing screw M3"), (all[2].ProcessStep, all[2].ProcessStepId, all[2].Qty, all[2].MaterialName));

        // Narrowing to step ASSY with id 30 keeps all three, while SMT 10 has none.
        var step = (await _query.GetOrderStepIntegrations("J1001", "ASSY", "30")).Values;
        Assert.Equal(3, step.Count);
        Assert.Empty((await _query.GetOrderStepIntegrations("J1001", "SMT", "10")).Values);

        // The BOM is looked up by material and lists a fourth part, on PACK, that the order's
        // integrations do not include.
        var bom = (await _query.GetOrderBomIntegrations("M-100200")).Values;
        Assert.Equal(new[] { "M-300100", "M-400500", "M-400600", "M-400700" }, bom.Select(b => b.Material));
        Assert.Equal(("PACK", 1d), (bom[3].ProcessStep, bom[3].Qty));

        // Log transactions come back in the order they happened.
        Assert.Equal(new[] { "CREATE", "RELEASE", "START" }, (await _query.GetOrderLog("J1001")).Values.Select(l => l.Transaction));
    }

    [Fact]
    public async Task OrderInventoryWithSettingsCountsEveryMatchingUnit()
    {
        // The settings carry paging, the sort and a raw WHERE fragment that starts with AND.
        var settings = new QuerySettings
        {
            Page = 1, ResultCount = 2, OrderBy = "UNIT_ID_IN DESC",
            CustomWhere = " AND ( QTY_CHECKIN > 0 OR QTY_YIELD > 0 OR QTY_LOSS > 0 OR QTY_FAIL > 0 ) "
        };
        var inventory = await _query.GetOrderInventory("J1001", settings);

        // InitialCount counts every unit that passes CustomWhere (5), while Values holds only the
        // 2 units of page 1.
        Assert.Equal(5, inventory.InitialCount);
        Assert.Equal(new[] { "SN0006", "SN0005" }, inventory.Values.Select(u => u.UnitId));

        // Without settings, every unit is returned and InitialCount equals the number of rows.
        var all = await _query.GetOrderInventory("J1001");
        Assert.Equal(5, all.Values.Count);
        Assert.Equal(5, all.InitialCount);
        // The value is passed with its own quotes, as SQL literal text.
        Assert.Equal(1, await _query.GetResultCount("WIP.V_WIP_SUBSET_JOIN", "JOB", "'J1002'"));
    }
}
