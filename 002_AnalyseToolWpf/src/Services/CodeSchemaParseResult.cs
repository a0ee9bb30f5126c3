/*
 * Holds the outcome of CodeSchemaParser.Parse: either the extracted value and the name of the
 * matching schema, or an error message.
 */
namespace AnalyseToolWpf.Services;

public class CodeSchemaParseResult
{
    public bool Success { get; set; }
    public string? ExtractedValue { get; set; }
    public string? SchemaName { get; set; }
    public string? ErrorMessage { get; set; }
}
