/*
 * Checks GetUnitInfo and the other unit, test-run, carrier, analysis and lock lookups of Query
 * against the databases connected by the StandIn fixture. The full unit record joins WIP and
 * history rows, material and description from WIP, MAMA and ProductAnalyse, locks, built-in parts,
 * test runs, carriers and analyses. One test inserts its own unit through Npgsql and deletes it in
 * a finally block, so later tests see the loaded data unchanged.
 */
using AnalyseToolQueryExtension.Objects;
using Npgsql;
using Xunit;

namespace AnalyseToolQueryExtension.Tests;

[Collection(StandIn.Collection)]
public class UnitQueryTests
{
    /// <summary>
    /// A new Query is made for each test, and it relies on the static clients that the fixture
    /// connected.
    /// </summary>
    private readonly Query _query = new();

    [Fact]
    public async Task PassedUnitGathersEveryPart()
    {
        var unit = await _query.GetUnitInfo("SN0001");

        // BeforeUnitId and AfterUnitId link the unit to the ids it was built from and became.
        Assert.Equal(("PCB0001", "SN0001R"), (unit.BeforeUnitId, unit.AfterUnitId));
        Assert.Equal(2, unit.WipInfo.Count);
        // ActualWipInfo is the current record with IsHistory false. WipInfo also holds the history
        // record, second in the list.
        Assert.Equal((UnitResult.Pass, "PACK", "Packing", "PACK-01", false), (unit.ActualWipInfo.Result, unit.ActualWipInfo.Station, unit.ActualWipInfo.StationDescription, unit.ActualWipInfo.Equipment, unit.ActualWipInfo.IsHistory));
        Assert.True(unit.WipInfo[1].IsHistory);
        // In WIP and in MAMA: both materials and descriptions (PA name first, MES name as fallback)
        Assert.Equal(UnitLocation.Wip, unit.Location);
        // With the unit in both WIP and MAMA, Material and Description join the two sources, each
        // tagged with its source and separated by " | ".
        Assert.Equal("(WIP) M-100200 | (MAMA) M-100200", unit.Material);
        Assert.Equal("(WIP) ECU-200 vezérlőegység | (MAMA) ECU-200 vezérlőegység", unit.Description);
        Assert.Equal("J1001", unit.Order);
        // The MAMA lock is the unit's lock
        Assert.Equal(("L0200", "MAMA", "szabo.c"), (unit.LockInfoShort.Id, unit.LockInfoShort.StepId, unit.LockInfoShort.Operator));
        Assert.False(unit.OrderIsLocked);
        Assert.False(unit.OrderIsTerminated);

        // Built-in parts start with the board that BeforeUnitId names.
        Assert.Equal(new[] { "PCB0001", "DSP0001", "DSP0002" }, unit.BuildInfos.Select(b => b.UnitId));
        Assert.Equal((BuildType.Semi, "PCB-31 main board"), (unit.BuildInfos[0].Type, unit.BuildInfos[0].Description));
        // A removed part stays in the list, with Removed set.
        Assert.NotNull(unit.BuildInfos[1].Removed);

        Assert.Equal(new[] { "EOL-01", "ICT-01" }, unit.EvaInfo.Select(e => e.RunKey));
        Assert.All(unit.EvaInfo, e => Assert.Equal(UnitResult.Pass, e.Result));
        // A passed run has no FailRuns list at all; it is null, not empty.
        Assert.All(unit.EvaInfo, e => Assert.Null(e.FailRuns));

        Assert.Equal(("TRAY-01", "1", false), (unit.CarrierUnitInfo.CarrierId, unit.CarrierUnitInfo.Position, unit.CarrierUnitInfo.IsDeleted));
        // The units now and once on its carrier: SN0006 has been taken off.
        Assert.Equal(new[] { ("SN0001", false), ("SN0005", false), ("SN0006", true) },
            unit.CurrentCarrierUnitInfos.Select(c => (c.UnitId, c.IsDeleted)));
        // A unit with no analysis gets an empty list, not null.
        Assert.Empty(unit.ProductAnalyzeInfo);
    }

    [Fact]
    public async Task UnitInWipAndMamaNamesEachPartByItsOwnMaterial()
    {
        // A unit of J0950 (M-100300, which has no ProductAnalyse name) whose MAMA record has M-100200
        await Mes("INSERT INTO wip.unit (UNIT_ID, UNIT_ID_TYPE, JOB, SUBSET_ID, PROCESS_STEP_ID, QTY_CHECKIN, QTY_FAIL, QTY_YIELD, QTY_LOSS, CREATED, UPDATED, IN_HISTORY) " +
                  "VALUES ('SN0099', 'SERIAL_NUMBER', 'J0950', 'S1', 20, 0, 0, 1, 0, '2026-07-10 08:00:00', '2026-07-10 09:00:00', 'N');" +
                  "INSERT INTO mama.unit VALUES ('SN0099', 'SERIAL_NUMBER', 'M-100200', NULL, '2026-07-10 09:00:00')");
        // The inserted unit belongs to J0950, whose material has no ProductAnalyse name, while its
        // MAMA row names a different material. So each half of the joined text must come from its
        // own material, and the MES name is used where PA has none.
        try
        {
            var unit = await _query.GetUnitInfo("SN0099");

            Assert.Equal("(WIP) M-100300 | (MAMA) M-100200", unit.Material);
            Assert.Equal("(WIP) SM-3 sensor module | (MAMA) ECU-200 vezérlőegység", unit.Description);
        }
        finally
        {
            // The cleanup runs even when an assertion fails, so other tests never see the added
            // unit.
            await Mes("DELETE FROM wip.unit WHERE UNIT_ID = 'SN0099'; DELETE FROM mama.unit WHERE UNIT_ID = 'SN0099'");
        }
    }

    /// <summary>
    /// Runs a batch of statements on the MES database, opening a connection that is disposed when
    /// the call returns.
    /// </summary>
    private static async Task Mes(string sql)
    {
        await using var connection = new NpgsqlConnection(Environment.GetEnvironmentVariable("ANALYSETOOL_MES_PG"));
        await connection.OpenAsync();
        // The insert and delete batches each hold two statements separated by semicolons, which
        // Npgsql runs as one command.
        await new NpgsqlCommand(sql, connection).ExecuteNonQueryAsync();
    }

    [Fact]
    public async Task FailedUnitCarriesItsFailedStepsAndAnalyses()
    {
        var unit = await _query.GetUnitInfo("SN0002");

        Assert.Equal((UnitResult.Fail, "EOL"), (unit.ActualWipInfo.Result, unit.ActualWipInfo.Station));
        // Without the " | " join, the description is a bare name with no source tag.
        Assert.Equal("ECU-200 vezérlőegység", unit.Description);
        Assert.Null(unit.BeforeUnitId);
        var run = Assert.Single(unit.EvaInfo);
        Assert.Equal(UnitResult.Fail, run.Result);
        // FailRuns holds only the run's failed test steps, by id.
        Assert.Equal(new[] { "T010", "T030" }, run.FailRuns.Select(f => f.Id));
        // Measured value, lower limit and upper limit come back as floats.
        Assert.Equal((0.623f, 0.3f, 0.5f), (run.FailRuns[0].Value, run.FailRuns[0].MinValue, run.FailRuns[0].MaxValue));

        Assert.Equal(2, unit.ProductAnalyzeInfo.Count);
        Assert.Equal(("Tóth Dániel", "Analízis", "Vissza a gyártásba"), (unit.ProductAnalyzeInfo[0].RecordUser, unit.ProductAnalyzeInfo[0].RecordStatus, unit.ProductAnalyzeInfo[0].AnalyzeStatus));
        Assert.Equal(new DateTime(2026, 11, 20, 9, 30, 0), unit.ProductAnalyzeInfo[0].AnalyzeDate);
        // A record not yet analysed has a null AnalyzeDate.
        Assert.Null(unit.ProductAnalyzeInfo[1].AnalyzeDate);
        // Without a carrier, CarrierUnitInfo is an empty record rather than null, and the unit
        // list is empty.
        Assert.Equal("", unit.CarrierUnitInfo.CarrierId);
        Assert.Empty(unit.CurrentCarrierUnitInfos);
    }

    [Fact]
    public async Task ScrappedUnitShowsItsLastRealRecordWithTheScrapAsLatestStatus()
    {
        var unit = await _query.GetUnitInfo("SN0003");

        // The scrap record at REP is not taken as ActualWipInfo. The last real record, a history
        // fail at EOL, is taken instead, and the scrap is kept as LatestStatus.
        Assert.Equal((UnitResult.Fail, "EOL", true), (unit.ActualWipInfo.Result, unit.ActualWipInfo.Station, unit.ActualWipInfo.IsHistory));
        Assert.Equal((UnitResult.Scrap, "REP"), (unit.ActualWipInfo.LatestStatus.Result, unit.ActualWipInfo.LatestStatus.Station));
        // Because that record is in history, the location is WipHistory.
        Assert.Equal(UnitLocation.WipHistory, unit.Location);
        Assert.Equal(new[] { "T030" }, unit.EvaInfo.Single().FailRuns.Select(f => f.Id));
    }

    [Fact]
    public async Task LockedUnitInALockedOrder()
    {
        var unit = await _query.GetUnitInfo("SN0004");

        // CheckIn comes from the unit's check-in quantity taking precedence.
        Assert.Equal(UnitResult.CheckIn, unit.ActualWipInfo.Result);
        Assert.Equal(("L0004", "ICT", "Hold for quality check"), (unit.LockInfoShort.Id, unit.LockInfoShort.StepId, unit.LockInfoShort.Comment));
        // OrderIsLocked reflects a lock on the unit's order, separate from the unit's own lock.
        Assert.True(unit.OrderIsLocked);
    }

    [Fact]
    public async Task UnknownUnitIsAnEmptyResultAndABlankIdIsNone()
    {
        var unit = await _query.GetUnitInfo("NO-SUCH-UNIT");

        // An unknown id still returns an object, with empty lists, a null ActualWipInfo and
        // location None.
        Assert.Empty(unit.WipInfo);
        Assert.Null(unit.ActualWipInfo);
        Assert.Equal(UnitLocation.None, unit.Location);
        Assert.Empty(unit.EvaInfo);
        Assert.Empty(unit.BuildInfos);
        // A blank id returns null instead of an empty object.
        Assert.Null(await _query.GetUnitInfo(""));
    }

    [Fact]
    public async Task EvaRunDetailsAndItsTestPlan()
    {
        // The three run lookups take the unit, the run key and the run number as text.
        var steps = await _query.GetEvaTestRunInfo("SN0002", "EOL-01", "2");
        var text = await _query.GetEvaGlobalTextInfo("SN0002", "EOL-01", "2");
        var infos = await _query.GetEvaTestInfoText("SN0002", "EOL-01", "2");

        Assert.Equal(new[] { "T010", "T020", "T030" }, steps.Values.Select(s => s.Id));
        // A boolean step has NaN as its numeric Value.
        Assert.True(float.IsNaN(steps.Values[1].Value.Value));
        Assert.Equal((UnitResult.Pass, "BOOLEAN"), (steps.Values[1].Result, steps.Values[1].ValueType));
        Assert.Equal("Supply current out of limit", text.Value);
        Assert.Equal(new[] { "Current above the upper limit", "Backlight dim" }, infos.Values.Select(i => i.TextInfo));

        var header = await _query.GetTestPlanHeader("EOL-01", "2");
        var parameters = await _query.GetTestPlanParameters("EOL-01", "2");
        var planSteps = await _query.GetTestPlanTestSteps("EOL-01", "2");
        var attributes = await _query.GetTestPlanAttributes("EOL-01", "2");

        Assert.Equal(("TP-EOL-ECU200", "5", "EOL"), (header.Name, header.Version, header.Group));
        Assert.Equal(new[] { "1", "2", "3" }, parameters.Values.Select(p => p.Nr));
        Assert.Equal(("Supply voltage", "12.0"), (parameters.Values[0].Parameter, parameters.Values[0].Value));
        Assert.Equal((250f, 400f), (planSteps.Values[2].MinValue, planSteps.Values[2].MaxValue));
        // A missing limit comes back as NaN, not null.
        Assert.True(float.IsNaN(planSteps.Values[1].MinValue));
        Assert.Equal(("HW", "FX-EOL-200"), (attributes.Values[0].GroupName, attributes.Values[0].Result));

        // A run whose plan is not in the MES: an empty header, no rows
        Assert.Equal("", (await _query.GetTestPlanHeader("ICT-01", "1")).Version);
        // The history lookup returns only runs kept in history for the unit.
        Assert.Equal(new[] { "ICT-01" }, (await _query.GetEvaInfoHistory("SN0001")).Values.Select(e => e.RunKey));
    }

    [Fact]
    public async Task CarriersOfAUnitAndTheUnitsOfACarrier()
    {
        // The unit's carriers come in order, with the deleted one last.
        var carriers = await _query.GetCarriersInfo("SN0001");

        Assert.Equal(new[] { "TRAY-01", "BOX-07" }, carriers.Values.Select(c => c.CarrierId));
        var tray = carriers.Values[0];
        // The tray reports its capacity, how many units it holds now, whether any were taken off,
        // and its use count.
        Assert.Equal((10, 2, true, 58), (tray.MaxCapacity, tray.ActualCapacity, tray.HasDeleted, tray.UseCount));
        Assert.NotNull(carriers.Values[1].Deleted);

        // The lookup goes from a carrier id and its type to the units on it, deleted ones
        // included.
        var units = await _query.GetCarrierSubUnitsInfo("TRAY-01", "TRAY");
        Assert.Equal(new[] { "SN0001", "SN0005", "SN0006" }, units.Values.Select(u => u.UnitId));
        Assert.Equal(new[] { false, false, true }, units.Values.Select(u => u.IsDeleted));

        // A carrier sits on a carrier too
        Assert.Equal("PAL-01", (await _query.GetCarrierSubUnitInfo("TRAY-01")).CarrierId);
    }

    [Fact]
    public async Task ProductAnalysisFullRecordsInTheShortListsOrder()
    {
        var all = await _query.GetProductAnalyseAllInfo("SN0002");
        var shortList = await _query.GetProductAnalyseInfo("SN0002");

        // The full records come back in the same order as the short list, which the fault texts
        // show side by side.
        Assert.Equal(shortList.Values.Select(s => s.RecordFault), all.Values.Select(a => a.DetectedFault));
        var first = all.Values[0];
        Assert.Equal((47, "M-100200", "4500001001", "4"), (first.Week, first.Material, first.Order, first.CarrierPosition));
        Assert.Equal(("Solder bridge", "Szabó Csilla"), (first.CauserFault, first.UserFullName2));
        // A unit with no analysis returns an empty list.
        Assert.Empty((await _query.GetProductAnalyseAllInfo("SN0001")).Values);
    }

    [Fact]
    public async Task WipLockRecord()
    {
        var lockInfo = await _query.GetWipLockInfo("L0100");

        Assert.Equal(("J1001", "SN0002", "szabo.c", "Retest done"), (lockInfo.Order, lockInfo.LockFrom, lockInfo.UnlockOperator, lockInfo.UnlockComment));
        // A lock that was lifted keeps its unlock data and has LockDeleted set.
        Assert.NotNull(lockInfo.LockDeleted);
    }
}
