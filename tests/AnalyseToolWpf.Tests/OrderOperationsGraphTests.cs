using AnalyseToolWpf.DataObjects;
using MaterialDesignThemes.Wpf;
using Xunit;

namespace AnalyseToolWpf.Tests;

/// <summary>
/// The operations graph's vertices: what touches no WPF type. Its edges carry WPF brushes and its
/// layout is WPF, so they are not built here.
/// </summary>
public class OrderOperationsGraphTests
{
    [Fact]
    public void StepIconFollowsTheFirstMatchingKeyword()
    {
        PackIconKind Icon(string stepName) => new DataVertex(stepName).AutoLineIcon();

        Assert.Equal(PackIconKind.Tools, Icon("Analysis Assembly"));
        Assert.Equal(PackIconKind.DatabaseArrowUp, Icon("MES Press"));
        Assert.Equal(PackIconKind.StickerText, Icon("Label laser"));
        Assert.Equal(PackIconKind.PackageVariant, Icon("Packing"));
        Assert.Equal(PackIconKind.Chip, Icon("ict flash"));
        Assert.Equal(PackIconKind.RobotIndustrial, Icon("SMT line"));
    }
}
