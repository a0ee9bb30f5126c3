/*
 * Checks the conversions that need no database: unit quantities or result text to UnitResult, text
 * to BuildType and OrderStepFlowType, and a QueryOrder to its ORDER BY term.
 */
using AnalyseToolQueryExtension.Objects;
using Xunit;

namespace AnalyseToolQueryExtension.Tests;

public class ConvertersTests
{
    [Theory]
    [InlineData(3, 1, 5, 0, UnitResult.CheckIn)] // check-in wins over everything
    [InlineData(0, 2, 5, 0, UnitResult.Fail)]    // a fail wins over a yield
    [InlineData(0, 0, 5, 1, UnitResult.Pass)]
    [InlineData(0, 0, 0, 1, UnitResult.Scrap)]
    [InlineData(0, 0, 0, 0, UnitResult.None)]
    public void UnitResultFollowsTheFirstNonZeroQuantity(int checkIn, int fail, int yield, int loss, UnitResult expected)
    {
        // The same four quantities go through the Result property and, as text, through
        // ResArrayToUnitState, so both must keep one precedence: check-in, then fail, then yield,
        // then loss. For example, (0, 2, 5, 0) gives Fail because fail is tested before yield.
        var unit = new OrderInventoryUnit { QtyCheckIn = checkIn, QtyFail = fail, QtyYield = yield, QtyLoss = loss };

        Assert.Equal(expected, unit.Result);
        Assert.Equal(expected, Converters.ResArrayToUnitState(checkIn.ToString(), fail.ToString(), yield.ToString(), loss.ToString()));
    }

    [Fact]
    public void MissingQuantitiesCountAsZeroButNullTextCountsAsSet()
    {
        Assert.Equal(UnitResult.Pass, new OrderInventoryUnit { QtyYield = 1 }.Result);
        // The two paths differ on missing values. An unset property counts as zero, but a null
        // check-in string is taken as set, so the result is CheckIn even though every other
        // quantity is "0".
        Assert.Equal(UnitResult.CheckIn, Converters.ResArrayToUnitState(null, "0", "0", "0"));
    }

    [Theory]
    [InlineData("pass", UnitResult.Pass)]
    [InlineData("F", UnitResult.Fail)]
    [InlineData("s", UnitResult.Scrap)]
    [InlineData("CHACKIN", UnitResult.CheckIn)]
    [InlineData("unknown", UnitResult.None)]
    public void TextResultsAreReadWhateverTheirCase(string text, UnitResult expected)
    {
        Assert.Equal(expected, Converters.StringToUnitResult(text));
        // Only recognised, multi-letter inputs are round-tripped, so UnitStateToString must give
        // text that StringToUnitResult reads back as the same value.
        if (expected != UnitResult.None && text.Length > 1)
            Assert.Equal(expected, Converters.StringToUnitResult(Converters.UnitStateToString(expected)));
    }

    [Theory]
    [InlineData("part", BuildType.Part)]
    [InlineData("SEMI", BuildType.Semi)]
    [InlineData("", BuildType.None)]
    public void BuildTypes(string text, BuildType expected) => Assert.Equal(expected, Converters.StringToBuildType(text));

    [Theory]
    [InlineData("yield", OrderStepFlowType.Yield)]
    [InlineData("FAIL", OrderStepFlowType.Fail)]
    [InlineData("YieldAndFail", OrderStepFlowType.YieldAndFail)]
    [InlineData("REWORK", OrderStepFlowType.None)]
    public void FlowTypes(string text, OrderStepFlowType expected) => Assert.Equal(expected, Converters.StringToFlowType(text));

    [Fact]
    public void QueryOrderGivesTheOrderByTerm()
    {
        Assert.Equal("UPDATED DESC", new QueryOrder { Column = "UPDATED", OrderType = QueryOrderType.Desc }.ToString());
        // With no OrderType given the term ends in ASC.
        Assert.Equal("JOB ASC", new QueryOrder { Column = "JOB" }.ToString());
    }
}
