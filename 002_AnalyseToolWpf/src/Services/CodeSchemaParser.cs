/*
 * Extracts a value from an input code by trying regex schemas one after another. Each enabled
 * schema that has a pattern is compiled and matched, and the first one whose chosen group gives a
 * non-empty value wins. ReturnGroup picks the group, either as a number or as a group name, and
 * group 1 is used when it is blank. A malformed pattern stops the search and returns a failure
 * that names that schema. If no schema yields a value, a generic failure is returned.
 * IsPatternValid runs the same compile check on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using AnalyseToolWpf.Services;

namespace AnalyseToolWpf.Services;

/// <summary>
/// One extraction rule. Pattern is matched against the input, and ReturnGroup selects which capture
/// is returned. Only schemas with IsEnabled set are tried.
/// </summary>
public class CodeSchema
{
    public int Priority { get; set; }
    public string? Name { get; set; }
    public string? Pattern { get; set; }
    public string? ReturnGroup { get; set; }
    public bool IsEnabled { get; set; }
    public bool IgnoreCase { get; set; }
}

public static class CodeSchemaParser
{
    public static CodeSchemaParseResult Parse(
        string? input,
        IEnumerable<CodeSchema>? schemas)
    {
        if (string.IsNullOrWhiteSpace(input))
            return new CodeSchemaParseResult
            {
                Success = false,
                ErrorMessage = "Kód nincs megadva"
            };

        if (schemas == null)
            return new CodeSchemaParseResult
            {
                Success = false,
                ErrorMessage = "Séma nincs megadva"
            };

        // Null entries and disabled schemas are skipped. The rest are tried in the order the
        // sequence yields them, and Priority is not read here.
        foreach (var schema in schemas.Where(x => x != null && x.IsEnabled))
        {
            if (string.IsNullOrWhiteSpace(schema.Pattern))
                continue;

            try
            {
                // CultureInvariant makes IgnoreCase matching independent of the current culture.
                var options = RegexOptions.CultureInvariant;

                if (schema.IgnoreCase)
                    options |= RegexOptions.IgnoreCase;

                var regex = new Regex(schema.Pattern, options);
                var match = regex.Match(input);

                if (!match.Success)
                    continue;

                string? resultValue = null;

                if (!string.IsNullOrWhiteSpace(schema.ReturnGroup))
                {
                    // először próbáljuk número alapján
                    if (int.TryParse(schema.ReturnGroup, out int groupIndex))
                    {
                        // An index out of range gives no value instead of throwing. For example, a
                        // pattern with two capture groups has Groups.Count 3 (indexes 0 to 2), so
                        // ReturnGroup "3" is skipped.
                        if (groupIndex >= 0 && groupIndex < match.Groups.Count)
                        {
                            var group = match.Groups[groupIndex];
                            if (group.Success)
                                resultValue = group.Value;
                        }
                    }
                    else
                    {
                        // nevesített csoport
                        var group = match.Groups[schema.ReturnGroup];
                        if (group != null && group.Success)
                            resultValue = group.Value;
                    }
                }
                else
                {
                    // alapértelmezett: 1-es group
                    if (match.Groups.Count > 1)
                        resultValue = match.Groups[1].Value;
                }

                // An empty or missing capture counts as no match, so the next schema is tried. A
                // pattern without groups and with a blank ReturnGroup therefore never succeeds.
                if (!string.IsNullOrEmpty(resultValue))
                {
                    return new CodeSchemaParseResult
                    {
                        Success = true,
                        ExtractedValue = resultValue,
                        SchemaName = schema.Name
                    };
                }
            }
            catch (ArgumentException ex)
            {
                // The Regex constructor throws ArgumentException for a bad pattern. This ends the
                // whole parse instead of moving on to later schemas.
                return new CodeSchemaParseResult
                {
                    Success = false,
                    SchemaName = schema.Name,
                    ErrorMessage = $"Hibás regex a(z) '{schema.Name}' sémában: {ex.Message}"
                };
            }
        }

        return new CodeSchemaParseResult
        {
            Success = false,
            ErrorMessage = "Hiányos vagy nem megfelelő séma"
        };
    }

    /// <summary>
    /// Compiles the pattern without options only to see whether it parses. A null pattern throws
    /// ArgumentNullException, which is an ArgumentException, so it returns false with that message.
    /// </summary>
    public static bool IsPatternValid(string? pattern, out string? error)
    {
        try
        {
            var regex = new Regex(pattern);
            error = null;
            return true;
        }
        catch (ArgumentException ex)
        {
            error = ex.Message;
            return false;
        }
    }
}
