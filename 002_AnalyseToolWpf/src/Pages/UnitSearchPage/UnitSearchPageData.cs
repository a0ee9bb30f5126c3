/*
 * Registers the unit search page under the name UnitSearch, which the helper's navigation uses. It
 * sets a fallback title, a localization path, an icon and one page instance, and selecting the
 * page hides a visible chip.
 */
using System.Windows;
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Pages.UnitSearchPage.PopUp;
using MaterialDesignThemes.Wpf;

namespace AnalyseToolWpf.Pages.UnitSearchPage;

public class UnitSearchPageData : PageData
{
    public UnitSearchPageData()
    {
        Name = "UnitSearch";
        DisplayName = "Egység keresés";
        DisplayNameLocalizedPath = "Pages.UnitSearch.PageTitle";
        MenuItemIcon = PackIconKind.DataMatrix;
        PageContent = new UnitSearchPage();
        SelectedEvent += (_, _) =>
        {
            if (ChipVisibility == Visibility.Visible)
            {
                ChipVisibility = Visibility.Collapsed;
            }
        };
    }
}
