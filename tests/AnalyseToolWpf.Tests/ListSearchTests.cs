using AnalyseToolWpf.Pages.ListSearchPage;
using Xunit;

namespace AnalyseToolWpf.Tests;

public class ListSearchTests
{
    [Fact]
    public void PastedListGivesTheIdsToSearchInOrder()
    {
        // Windows line ends, blank and space-only lines, padding and a repeated id, as pasted.
        var ids = ListSearchPageViewModel.ParseUnitIds("SN0001\r\n\r\n  SN0002 \n \t\nSN0001\nSN0004");

        // Blank lines are dropped (the line numbers beside the list skip them too); a repeated id
        // stays and is searched again.
        Assert.Equal(new[] { "SN0001", "SN0002", "SN0001", "SN0004" }, ids);
        Assert.Empty(ListSearchPageViewModel.ParseUnitIds(null));
    }
}
