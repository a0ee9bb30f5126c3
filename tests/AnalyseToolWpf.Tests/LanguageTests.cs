/*
 * Checks that every shipped language package has the same keys as the Hungarian one, then switches
 * languages and reads translations with Loc.Tr. Init must run first. Each Tr call reads the
 * language chosen by the last Apply that succeeded.
 */
using AnalyseToolWpf.Languages;
using CodingSeb.Localization;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AnalyseToolWpf.Tests;

public class LanguageTests
{
    private static void Apply(string languageId)
    {
        // After switching, Apply refreshes the registered grids, which needs WPF.
        try { LangService.Apply(languageId); } catch (FileNotFoundException) { }
    }

    /// <summary>
    /// Lists every leaf value's JSON path in sorted order, so two packages compare equal when they
    /// hold the same keys, whatever their key order or translated text.
    /// </summary>
    private static IEnumerable<string> Keys(string json) =>
        JObject.Parse(json).Descendants().OfType<JValue>().Select(v => v.Path).OrderBy(p => p);

    [Fact]
    public void ShippedLanguagesLoadAndTranslateWithFallback()
    {
        LangService.Init();
        Assert.Equal(new[] { "de-DE@default", "en-US@default", "hu-HU@default", "hu-HU@old" }, LangService.Packages.Keys.OrderBy(k => k));
        var hungarian = Keys(LangService.Packages["hu-HU@default"].RawAppJson).ToList();
        Assert.NotEmpty(hungarian);
        foreach (var package in LangService.Packages.Values)
            Assert.Equal(hungarian, Keys(package.RawAppJson));

        Apply("en-US@default");
        Assert.Equal("en-US@default", LangService.CurrentLanguageId);
        // The second argument is returned when the key is missing, as the NoSuchPage lookup shows.
        Assert.Equal("List search", Loc.Tr("Pages.ListSearch.PageTitle", "Lista keresés"));
        Assert.Equal("fallback", Loc.Tr("Pages.NoSuchPage.PageTitle", "fallback"));

        // An unknown language id leaves the current language unchanged.
        Apply("xx-XX@none");
        Assert.Equal("en-US@default", LangService.CurrentLanguageId);

        Apply("de-DE@default");
        Assert.Equal("Listensuche", Loc.Tr("Pages.ListSearch.PageTitle"));
        // The languageId argument reads from one language without switching to it.
        Assert.Equal("List search", Loc.Tr("Pages.ListSearch.PageTitle", languageId: "en-US@default"));
    }
}
