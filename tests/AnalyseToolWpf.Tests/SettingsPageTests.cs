/*
 * Each test creates its own settings file in a fresh folder through the static Settings. It writes
 * values the way the settings page would, then reloads the same file to check they were kept. One
 * test turns a code schema view model into a CodeSchema, stores the list and rebuilds a view model
 * from what comes back. The other sets theme and language through SettingsNode objects while
 * watching Settings.Changed and the node's PropertyChanged.
 */
using AnalyseToolWpf.Languages;
using AnalyseToolWpf.Pages.SettingsPage;
using AnalyseToolWpf.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AnalyseToolWpf.Tests;

/// <summary>
/// What the settings page keeps: the code schemas as its view model writes and reads them, the
/// theme and the language through the setting bindings of its combo boxes.
/// </summary>
public class SettingsPageTests
{
    /// <summary>
    /// Returns the new file's path after loading it, with the factory giving the Application keys
    /// the page binds to as the starting data.
    /// </summary>
    private static string NewFile()
    {
        // The Guid in "N" form (32 hex digits) names a folder per call, so no test reads a file
        // another test wrote.
        var file = Path.Combine(DebugConsole.ConfigHome, "SettingsPage-" + Guid.NewGuid().ToString("N"), "Settings.json");
        Settings.Initialize(file, 1, () => new JObject
        {
            ["Application"] = new JObject { ["Theme"] = "Light", ["Language"] = "hu-HU@default", ["CodeShemaCollection"] = new JArray() }
        });
        return file;
    }

    [Fact]
    public void CodeSchemasAreKeptInTheSettingsFile()
    {
        var file = NewFile();
        var item = new CodeSchemaItemViewModel
        {
            Name = "Label", Pattern = @"S:(?<unit>\w+);", ReturnGroup = "unit", IgnoreCase = true, IsActive = false, Priority = 3
        };
        Settings.SetPath("Application.CodeShemaCollection", new List<CodeSchema> { item.ToCodeSchema() });

        // Loads the same file again without a factory, so what follows comes from what SetPath
        // saved.
        Settings.Initialize(file, 1);
        // Reads the list back the way the page's view model does and expects exactly one item;
        // Single throws if the list is empty or holds more.
        var kept = Settings.Get["Application"]?["CodeShemaCollection"]?.ToObject<List<CodeSchema>>()?
            .Select(x => new CodeSchemaItemViewModel(x)).Single();

        // Compares all six fields at once as tuples, so a lost or altered field fails with both
        // sides shown.
        Assert.Equal((item.Name, item.Pattern, item.ReturnGroup, item.IgnoreCase, item.IsActive, item.Priority),
            (kept.Name, kept.Pattern, kept.ReturnGroup, kept.IgnoreCase, kept.IsActive, kept.Priority));
    }

    [Fact]
    public void ThemeAndLanguageAreKeptThroughTheirSettingBindings()
    {
        var file = NewFile();
        LangService.Init();
        // The id the language combo box would store; the Changed assertion below expects it to
        // equal the package key "en-US@default".
        var english = LangService.Packages["en-US@default"].Meta.LanguageId;
        var changes = new List<string>();
        EventHandler<SettingsChangedEventArgs> changed = (_, e) => changes.Add(e.Path + "=" + e.NewValue);
        var theme = new SettingsNode("Application.Theme");
        var themeRefreshed = 0;
        // Counts only notifications for Value, so the check below catches the node raising it
        // twice or not at all.
        theme.PropertyChanged += (_, e) => themeRefreshed += e.PropertyName == nameof(SettingsNode.Value) ? 1 : 0;

        Settings.Changed += changed;
        try
        {
            theme.Value = "Dark";
            new SettingsNode("Application.Language").Value = english;
        }
        finally
        {
            Settings.Changed -= changed;
        }

        // The changes the app applies (ThemeManager, LangService), and the theme's own combo box
        // is told once.
        Assert.Equal(new[] { "Application.Theme=Dark", "Application.Language=en-US@default" }, changes);
        Assert.Equal(1, themeRefreshed);

        Settings.Initialize(file, 1);
        // A fresh node after the reload shows what the file holds, not the earlier node's state;
        // Value is cast to JToken before being read as a string.
        Assert.Equal("Dark", (string)(JToken)new SettingsNode("Application.Theme").Value);
        Assert.Equal(english, (string)(JToken)new SettingsNode("Application.Language").Value);
    }
}
