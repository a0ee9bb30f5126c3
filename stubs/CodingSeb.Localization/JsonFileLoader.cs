// Stand-in for CodingSeb.Localization.Loaders.JsonFileLoader: reads one language's texts from
// nested JSON; the nested names joined with dots give the text id, and the language comes from the
// file name.
using System;
using System.IO;
using System.Text.Json;

namespace CodingSeb.Localization.Loaders
{
    public enum JsonFileLoaderLangIdDecoding
    {
        /// <summary>"name.{language}.loc.json": the language stands right before the extension.</summary>
        InFileNameBeforeExtension,
    }

    public class JsonFileLoader
    {
        public JsonFileLoaderLangIdDecoding LangIdDecoding { get; set; } = JsonFileLoaderLangIdDecoding.InFileNameBeforeExtension;

        public void LoadFromString(string fileContent, LocalizationLoader loader, string fileName)
        {
            var name = Path.GetFileName(fileName);
            foreach (var extension in new[] { ".json", ".loc" })
                if (name.EndsWith(extension, StringComparison.OrdinalIgnoreCase)) name = name[..^extension.Length];
            var languageId = name[(name.LastIndexOf('.') + 1)..];

            using var document = JsonDocument.Parse(fileContent);
            Load(document.RootElement, null, languageId, loader);
        }

        private static void Load(JsonElement element, string path, string languageId, LocalizationLoader loader)
        {
            if (element.ValueKind == JsonValueKind.Object)
            {
                foreach (var property in element.EnumerateObject())
                    Load(property.Value, path == null ? property.Name : path + "." + property.Name, languageId, loader);
            }
            else if (path != null && element.ValueKind != JsonValueKind.Null)
            {
                loader.AddTranslation(path, languageId, element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText());
            }
        }
    }
}
