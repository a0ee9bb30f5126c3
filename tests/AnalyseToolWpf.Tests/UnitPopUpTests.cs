using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Pages.UnitSearchPage.PopUp;
using Xunit;

namespace AnalyseToolWpf.Tests;

/// <summary>
/// The unit search's order popup: the percentages its order tab shows.
/// </summary>
public class UnitPopUpTests
{
    [Fact]
    public void PassPercentageIsTheShareOfTheTotalLeftAfterTheLoss()
    {
        var order = new OrderViewModel(new OrderInfo { QtyTotal = 60, QtyReceived = 0, QtyRemoved = 0, QtyStarted = 45, QtyLoss = 3 }, new List<OrderStep>());

        // (60 - 3) * 100 / 60 = 95
        Assert.Equal($"{95:F2}%", order.QtyPassPercentage);
        Assert.Equal("75%", order.OrderSizePercentage);
    }

    [Fact]
    public void MissingTotalGivesZeroPercentages()
    {
        // The constructor turns the missing total into 0, the adjusted total with it.
        var order = new OrderViewModel(new OrderInfo { QtyReceived = 0, QtyRemoved = 0, QtyStarted = 45, QtyLoss = 3 }, new List<OrderStep>());

        Assert.Equal($"{0:F2}%", order.QtyPassPercentage);
        Assert.Equal("0%", order.OrderSizePercentage);
    }
}
