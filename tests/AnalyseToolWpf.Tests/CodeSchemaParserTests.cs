/*
 * Covers CodeSchemaParser.Parse, which tries the enabled schemas in list order against a scanned
 * code and returns the first value extracted. It also covers the editor view model, whose test
 * command runs the schema being edited. The cases fix how ReturnGroup picks a group by number or
 * by name, which failures move on to the next schema and which end the search, and the error texts
 * for a missing code or missing schemas.
 */
using AnalyseToolWpf.Pages.SettingsPage;
using AnalyseToolWpf.Pages.SettingsPage.PopUp;
using AnalyseToolWpf.Services;
using Xunit;

namespace AnalyseToolWpf.Tests;

public class CodeSchemaParserTests
{
    /// <summary>
    /// The label holds a unit id after S: and a material after P:.
    /// </summary>
    private const string Label = "S:SN0002;P:M-100200";

    /// <summary>
    /// Without extra arguments, a schema is enabled, case-sensitive and has no ReturnGroup.
    /// </summary>
    private static CodeSchema Schema(string name, string pattern, string group = null, bool enabled = true, bool ignoreCase = false)
        => new() { Name = name, Pattern = pattern, ReturnGroup = group, IsEnabled = enabled, IgnoreCase = ignoreCase };

    [Fact]
    public void EditorTestFieldParsesTheSchemaBeingEdited()
    {
        var item = new CodeSchemaItemViewModel { Name = "Label", Pattern = @"S:(SN\d+);" };
        var editor = new CodeSchemaEditorViewModel(item, _ => { });

        // The command parameter is the code to parse, and Result names the schema that produced
        // the value.
        editor.TestCommand.Execute(Label);

        Assert.True(editor.Result.Success);
        Assert.Equal("SN0002", editor.Result.ExtractedValue);
        Assert.Equal("Label", editor.Result.SchemaName);
    }

    [Fact]
    public void ReturnGroupTakesANumberOrANameAndAMissingGroupFallsThrough()
    {
        // ReturnGroup "2" selects the second capture group.
        Assert.Equal("M-100200", CodeSchemaParser.Parse(Label, [Schema("number", @"S:(\w+);P:([\w-]+)", "2")]).ExtractedValue);
        Assert.Equal("SN0002", CodeSchemaParser.Parse(Label, [Schema("name", @"S:(?<unit>\w+);", "unit")]).ExtractedValue);

        // A group number out of range, an unknown group name and a pattern without a group (and no
        // ReturnGroup) give nothing, so the next schema is tried.
        var result = CodeSchemaParser.Parse(Label, [Schema("far", @"S:(\w+);", "5"), Schema("unknown", @"S:(\w+);", "unit"),
            Schema("no group", @"S:\w+;"), Schema("part", @"P:([\w-]+)")]);
        // Only the last schema yields a value, so each of the first three failed quietly and let
        // the search continue.
        Assert.Equal(("part", "M-100200"), (result.SchemaName, result.ExtractedValue));
    }

    [Fact]
    public void EnabledSchemasAreTriedInTheGivenOrder()
    {
        // The disabled schema is skipped, and the case-sensitive one misses the lower-case text.
        // The ignore-case one then matches before the catch-all "later" is reached.
        var lower = "s:sn0002;";
        var result = CodeSchemaParser.Parse(lower, [Schema("off", @"s:(\w+);", enabled: false), Schema("case", @"S:(SN\d+);"),
            Schema("ignore case", @"S:(SN\d+);", ignoreCase: true), Schema("later", @"(\w+);")]);
        Assert.Equal(("ignore case", "sn0002"), (result.SchemaName, result.ExtractedValue));

        // Priority plays no part: the first schema in the list wins.
        var first = new CodeSchema { Name = "first", Pattern = @"S:(\w+);", IsEnabled = true, Priority = 9 };
        var second = new CodeSchema { Name = "second", Pattern = @"P:([\w-]+)", IsEnabled = true, Priority = 1 };
        // The first schema has the higher Priority number yet still wins, because list order alone
        // decides.
        Assert.Equal("first", CodeSchemaParser.Parse(Label, [first, second]).SchemaName);
    }

    [Fact]
    public void NoMatchBadSchemaAndMissingInputFail()
    {
        // A pattern that does not match and a blank pattern both end in the general failure text.
        var none = CodeSchemaParser.Parse(Label, [Schema("other", @"X:(\w+)"), Schema("blank", " ")]);
        Assert.False(none.Success);
        Assert.Equal("Hiányos vagy nem megfelelő séma", none.ErrorMessage);

        // A bad pattern ends the search, even though a later schema would match.
        var bad = CodeSchemaParser.Parse(Label, [Schema("broken", @"S:(\w+"), Schema("good", @"S:(\w+);")]);
        Assert.False(bad.Success);
        Assert.Equal("broken", bad.SchemaName);
        // Parse stops at the invalid regex and reports that schema's name, so the valid schema
        // after it is never tried.
        Assert.StartsWith("Hibás regex a(z) 'broken' sémában", bad.ErrorMessage);
        Assert.Null(bad.ExtractedValue);

        // A blank code and a null schema list each have their own error text.
        Assert.Equal("Kód nincs megadva", CodeSchemaParser.Parse("  ", [Schema("good", @"S:(\w+);")]).ErrorMessage);
        Assert.Equal("Séma nincs megadva", CodeSchemaParser.Parse(Label, null).ErrorMessage);
    }
}
