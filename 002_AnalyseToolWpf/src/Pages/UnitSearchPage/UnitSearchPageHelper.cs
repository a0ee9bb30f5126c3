/*
 * Static entry points for the unit search page: navigation by its registered name, navigation
 * followed by running the page's search command, and search begin and end events raised with a
 * null sender.
 */
using System;
using AnalyseToolWpf.Services;
using AnalyseToolWpf.ViewModels;

namespace AnalyseToolWpf.Pages.UnitSearchPage;

public static class UnitSearchPageHelper
{
    public static void GoToPage(object args = null)
        => PagesHost.GoToPage(null, "UnitSearch", args);

    public static void GoToPageAndSearch(string text)
    {
        GoToPage(null);
        var pageData = PagesHost.GetPage("UnitSearch");
        // Returns silently, and no search runs, when the page content or its DataContext is not
        // the expected type.
        if (pageData.PageContent is not UnitSearchPage unitSearchPage) return;
        if (unitSearchPage.DataContext is not UnitSearchPageViewModel pageViewModel) return;
        pageViewModel.SearchCommand.Execute(text);
    }

    #region Events

    internal static void OnSearchBegin(string text) => SearchBegin?.Invoke(null, text);
    public static event EventHandler<string> SearchBegin;

    internal static void OnSearchEnd(UnitInfoViewModel unitInfo) => SearchEnd?.Invoke(null, unitInfo);
    public static event EventHandler<UnitInfoViewModel> SearchEnd;

    #endregion
}
