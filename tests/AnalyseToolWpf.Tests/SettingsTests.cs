/*
 * These tests exercise the static Settings store against a file in a fresh folder. They cover
 * creating the file from a default factory, writing dotted paths with array indexes, reading,
 * removing and replaying them, and upgrading an older file through a migration delegate. Handlers
 * are removed in finally because Settings.Changed and Settings.Loaded are static and outlive the
 * test.
 */
using AnalyseToolWpf.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AnalyseToolWpf.Tests;

public class SettingsTests
{
    private static string NewFile() => Path.Combine(DebugConsole.ConfigHome, "Settings-" + Guid.NewGuid().ToString("N"), "Settings.json");

    [Fact]
    public void InitialiseSetAndReload()
    {
        var file = NewFile();
        bool? created = null;
        // WasCreated is true when the file was made from the factory (here, since it does not
        // exist yet) and false once it is read from disk after the reload.
        EventHandler<Settings.SettingsLoadedEventArgs> loaded = (_, e) => created = e.WasCreated;
        Settings.Loaded += loaded;
        Settings.Initialize(file, 1, () => new JObject { ["Application"] = new JObject { ["Language"] = "hu-HU@default" } });
        Assert.True(created);

        var changes = new List<string>();
        EventHandler<SettingsChangedEventArgs> changed = (_, e) => changes.Add(e.Path + "=" + e.NewValue);
        Settings.Changed += changed;
        try
        {
            Settings.SetPath("Application.Language", "en-US@default");
            // Grid and Widths do not exist yet; the write creates them, and index 2 pads slots 0
            // and 1 with JSON nulls, while a path missing entirely gives a C# null.
            Settings.SetPath("Application.Grid.Widths[2]", 40);
            Assert.Equal(new[] { "Application.Language=en-US@default", "Application.Grid.Widths[2]=40" }, changes);
            Assert.Equal(JTokenType.Null, Settings.GetToken("Application.Grid.Widths[0]").Type);
            Assert.Null(Settings.GetToken("Application.Missing.Key"));

            // The file now exists, so the values come from disk rather than from this empty
            // factory.
            Settings.Initialize(file, 1, () => new JObject());
            Assert.False(created);
            Assert.Equal("en-US@default", (string)Settings.Get["Application"]["Language"]);
            Assert.Equal(40, (int)Settings.GetToken("Application.Grid.Widths[2]"));

            changes.Clear();
            Settings.RemovePath("Application.Grid.Widths[2]");
            // Removing index 2 reports it with an empty value. The replay then raises Changed for
            // every value under Application in file order, Language first. It still lists three
            // Widths slots, so the removed element is left as a null instead of shrinking the
            // array.
            Settings.ReplayAllChanged("Application");
            Assert.Equal(new[] { "Application.Grid.Widths[2]=", "Application.Language=en-US@default",
                "Application.Grid.Widths[0]=", "Application.Grid.Widths[1]=", "Application.Grid.Widths[2]=" }, changes);
        }
        finally
        {
            Settings.Changed -= changed;
            Settings.Loaded -= loaded;
        }
    }

    [Fact]
    public void ReadingOrRemovingAMissingPathLeavesTheDataAsItWas()
    {
        var file = NewFile();
        // new JArray(10) holds the single item 10, so index 3 is past its end.
        Settings.Initialize(file, 1, () => new JObject { ["Grid"] = new JObject { ["Widths"] = new JArray(10) } });
        var before = Settings.Get.ToString();

        Assert.Null(Settings.GetToken("Grid.Missing.Key"));
        Assert.Null(Settings.GetToken("Grid.Widths[3].Width"));
        Settings.RemovePath("Other.Missing.Key");
        Settings.ReplayAllChanged("Grid.Widths[5].Width");

        Assert.Equal(before, Settings.Get.ToString());
        // The saved file wraps the data under a "data" key, and that part must match the data in
        // memory.
        Assert.Equal(before, JObject.Parse(File.ReadAllText(file))["data"].ToString());
    }

    [Fact]
    public void OlderFileIsMigratedForward()
    {
        var file = NewFile();
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        // The file has no header; the migrate callback below receives version 1 for it.
        File.WriteAllText(file, "{ \"data\": { \"Theme\": \"Dark\" } }");

        int? from = null;
        // The callback edits data in place, and the test expects that edit and version 3 to be
        // written back to the file.
        Settings.Initialize(file, 3, migrateJson: (version, data) => { from = version; data["Migrated"] = true; return null; });

        Assert.Equal(1, from);
        var saved = JObject.Parse(File.ReadAllText(file));
        Assert.Equal(3, (int)saved["header"]["version"]);
        Assert.True((bool)saved["data"]["Migrated"]);
        Assert.Equal("Dark", (string)saved["data"]["Theme"]);
    }
}
