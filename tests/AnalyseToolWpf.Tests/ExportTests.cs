/*
 * Tests the export popup view model on generated test-step rows. Export builds the rows and four
 * column bindings. Each test then sets SelectedFormat and reads Export or PreviewText. The
 * assertions pin down the CSV, Markdown, JSON and XML text, the header names and the ten-row
 * preview. They also check the Excel table's shape. The last two tests check the text-cleaning
 * helper and the property-path reader on their own.
 */
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Pages.UnitSearchPage.PopUp;
using AnalyseToolWpf.PopUps;
using AnalyseToolWpf.Services;
using Xunit;

namespace AnalyseToolWpf.Tests;

/// <summary>The export popup's formats, on rows like the EVA run popup's test steps.</summary>
public class ExportTests
{
    private static readonly string NL = Environment.NewLine;

    /// <summary>
    /// Row i gets the id "T" plus i padded to three digits and the value i / 2 as a float, so row 1
    /// is "T001" with 0.5 and row 2 is "T002" with 1. Only row 1 has a description; its underscore
    /// and asterisks feed the Markdown escaping check.
    /// </summary>
    private static DataGridExportPopUpViewModel Export(int rowCount)
    {
        var rows = Enumerable.Range(1, rowCount).Select(i => new EvaTestInfoViewModel(new EvaTestRunInfo
        {
            Id = $"T{i:000}", Sequence = i.ToString(), Description = i == 1 ? "supply_current *max*" : "", Value = i / 2f,
        })).ToList();

        var model = new DataGridExportPopUpViewModel { SplitChar = ";" };
        // The third column has an empty header. The exports show it as an empty cell in CSV and
        // Markdown, as COL_2 in XML and as "Column" in the Excel table.
        model.GenerateData(rows, ColumnOptions.For(rows)
            .Set("#", x => x.TestCount)
            .Set("Test step", x => x.TestId)
            .Set("", x => x.Description)
            .Set("Value", x => x.TestInfo.Value));
        return model;
    }

    [Fact]
    public void TextFormats()
    {
        var model = Export(2);

        model.SelectedFormat = "CSV";
        // With ColumnNameChecked off there is no header line, and row 2's empty description leaves
        // two separators side by side.
        Assert.Equal($"1;T001;supply_current *max*;0.5{NL}2;T002;;1{NL}", model.Export().Text);
        model.ColumnNameChecked = true;
        model.SelectedFormat = "CSV";
        // Header names come out with spaces turned into underscores, and the "#" column is named
        // "Sorrend".
        Assert.StartsWith($"Sorrend;Test_step;;Value{NL}1;", model.Export().Text);

        model.SelectedFormat = "Markdown";
        // Backslashes escape underscores and asterisks in headers and cells alike, and the
        // separator row has one "--" per column.
        Assert.Equal($"|Sorrend|Test\\_step||Value|{NL}|--|--|--|--|{NL}|1|T001|supply\\_current \\*max\\*|0.5|{NL}|2|T002||1|{NL}",
            model.Export().Text);

        model.SelectedFormat = "JSON";
        Assert.Contains("\"Test_step\": \"T001\"", model.Export().Text);

        model.SelectedFormat = "XML";
        var xml = model.Export().Text;
        Assert.Contains("<Sorrend>2</Sorrend>", xml);
        // The empty description is written as the text NULL, under the tag named by the column's
        // zero-based position.
        Assert.Contains("<COL_2>NULL</COL_2>", xml);
    }

    [Fact]
    public void CsvBeforeAnyDataGivesAnEmptyPreview()
    {
        var model = new DataGridExportPopUpViewModel { SelectedFormat = "CSV" };
        Assert.Equal("", model.PreviewText);
    }

    [Fact]
    public void PreviewShowsTenRowsAndTheExportAll()
    {
        var model = Export(12);

        model.SelectedFormat = "CSV";
        // The preview stops at ten lines while Export returns all twelve rows; no header line is
        // counted because the option is off on a fresh model.
        Assert.Equal(10, model.PreviewText.Split(NL, StringSplitOptions.RemoveEmptyEntries).Length);
        Assert.Equal(12, model.Export().Text.Split(NL, StringSplitOptions.RemoveEmptyEntries).Length);

        model.SelectedFormat = "Excel";
        Assert.Equal(10, model.GridView.Count);
        var table = model.Export().Table;
        Assert.Equal(12, table.Rows.Count);
        Assert.Equal(new[] { "Sorrend", "Test_step", "Column", "Value" }, table.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
        // Building the full Excel table leaves the ten-row GridView preview as it was.
        Assert.Equal(10, model.GridView.Count);
    }

    [Fact]
    public void CleanTextTrimsLinesAndEnds()
    {
        // Clean trims each line, drops blank lines at both ends, keeps an inner blank line and
        // rejoins with Environment.NewLine; null gives the empty string.
        Assert.Equal($"first{NL}{NL}second", CleanText.Clean(" \r\n\nfirst  \r\n\t\nsecond\t\r\n  \n"));
        Assert.Equal("", CleanText.Clean(null));
        // Given separators, the text is split on them and empty pieces are dropped; with an empty
        // separator array the text comes back untouched, spaces included.
        Assert.Equal($"a{NL}b", "|a  |b||".Clean(new[] { "|" }));
        Assert.Equal(" a ", " a ".Clean(Array.Empty<string>()));
    }

    [Fact]
    public void PropertyPathReaderFollowsThePath()
    {
        var row = new EvaTestInfoViewModel(new EvaTestRunInfo { Id = "T010", Attribute = null });

        // A null on the way, such as the null Attribute, or an unknown property name yields null
        // instead of an exception; "." returns the object itself, and a null object gives null.
        Assert.Equal("T010", PropertyPathReader.GetValue(row, "TestInfo.Id"));
        Assert.Null(PropertyPathReader.GetValue(row, "TestInfo.Attribute.Length"));
        Assert.Null(PropertyPathReader.GetValue(row, "TestInfo.NoSuch"));
        Assert.Same(row, PropertyPathReader.GetValue(row, "."));
        Assert.Null(PropertyPathReader.GetValue(null, "TestId"));
    }
}
