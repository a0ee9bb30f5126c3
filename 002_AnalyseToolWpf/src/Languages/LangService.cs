/*
 * Keeps an in-memory table of language packages, each holding metadata plus raw localization JSON,
 * and switches the app's language from it. Init registers the JSON loader once and adds the
 * built-in packages from embedded resources. TryAddKpLang can add a package read from a zip
 * archive. Apply feeds the chosen package's JSON to the CodingSeb localization loader under
 * synthetic file names, sets it as the current language, and refreshes registered grids. Init must
 * run before Apply can find the built-in ids.
 */
using CodingSeb.Localization;
using CodingSeb.Localization.Loaders;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Behaviors;

namespace AnalyseToolWpf.Languages
{
    /// <summary>
    /// Descriptive data for one language package. Built-in packages fill it in code; zip packages
    /// read it from meta.json with default JsonSerializer options, which match property names
    /// case-sensitively.
    /// </summary>
    public sealed class LangMeta
    {
        public string LanguageId { get; set; }
        public string Iso { get; set; }
        public string CountryId { get; set; }
        public string DisplayName { get; set; }
        public string TranslationVersion { get; set; }
        public string Author { get; set; }
        public string Reviewer { get; set; }
        public int? Progress { get; set; }
        public string UpdatedUtc { get; set; }
        public string AppMin { get; set; }
        public string AppMax { get; set; }
        public string AppTarget { get; set; }
    }

    /// <summary>
    /// Defaults keep the package usable when nothing else is set: empty metadata, an empty JSON
    /// object and no plugin texts.
    /// </summary>
    public sealed class LangPackage
    {
        public LangMeta Meta { get; set; } = new LangMeta();
        public string RawAppJson { get; set; } = "{}";
        public Dictionary<string, string> RawPluginJsons { get; set; } = new();
    }

    public static class LangService
    {
        /// <summary>
        /// Keyed by LanguageId; a later load with the same id replaces the earlier package.
        /// </summary>
        public static readonly Dictionary<string, LangPackage> Packages = new();
        /// <summary>
        /// Only changes through Apply; until then it reports the Hungarian default id even if
        /// nothing has been applied.
        /// </summary>
        public static string CurrentLanguageId { get; private set; } = "hu-HU@default";

        private static bool _loaderPrepared;

        public static void Init()
        {
            // Init can be called more than once; the flag keeps a second JsonFileLoader from being
            // added to the loader list.
            if (!_loaderPrepared)
            {
                LocalizationLoader.Instance.FileLanguageLoaders.Add(new JsonFileLoader());
                _loaderPrepared = true;
            }

            // beépített nyelvek
            LoadEmbedded("Languages.app.hu-HU@default.loc.json", new LangMeta
            {
                LanguageId = "hu-HU@default",
                Iso = "hu-HU",
                DisplayName = "Magyar",
                TranslationVersion = "built-in",
                CountryId = "HU"
            });

            LoadEmbedded("Languages.app.hu-HU@old.loc.json", new LangMeta
            {
                LanguageId = "hu-HU@old",
                Iso = "hu-HU",
                DisplayName = "Magyar (Angolos)",
                TranslationVersion = "built-in",
                CountryId = "HU"
            });

            LoadEmbedded("Languages.app.en-US@default.loc.json", new LangMeta
            {
                LanguageId = "en-US@default",
                Iso = "en-US",
                DisplayName = "English",
                TranslationVersion = "built-in",
                CountryId = "US"
            });

            LoadEmbedded("Languages.app.de-DE@default.loc.json", new LangMeta
            {
                LanguageId = "de-DE@default",
                Iso = "de-DE",
                DisplayName = "Deutsch",
                TranslationVersion = "built-in",
                CountryId = "DE"
            });
        }


        private static void LoadEmbedded(string resourcePath, LangMeta meta)
        {
            var asm = Assembly.GetExecutingAssembly();
            // The manifest resource name is the executing assembly's name, a dot, then the
            // relative path given by the caller.
            var resName = asm.GetName().Name + "." + resourcePath;
            using var s = asm.GetManifestResourceStream(resName);
            // A missing resource leaves Packages without that id, and Apply later returns without
            // doing anything.
            if (s == null) return;               // nincs ilyen beágyazva
            using var sr = new StreamReader(s);

            Packages[meta.LanguageId] = new LangPackage
            {
                Meta = meta,
                RawAppJson = sr.ReadToEnd()
            };
        }

        private static void TryAddKpLang(string filePath)
        {
            try
            {
                using var fs = File.OpenRead(filePath);
                using var zip = new ZipArchive(fs, ZipArchiveMode.Read);

                var metaEntry = zip.GetEntry("meta.json")
                                ?? throw new InvalidDataException("meta.json hiányzik");
                LangMeta meta;
                using (var ms = metaEntry.Open())
                    meta = JsonSerializer.Deserialize<LangMeta>(ms) ?? new LangMeta();

                var appEntry = zip.GetEntry("app.loc.json")
                             ?? throw new InvalidDataException("app.loc.json hiányzik");
                string appJson;
                using (var ms = appEntry.Open())
                using (var sr = new StreamReader(ms))
                    appJson = sr.ReadToEnd();

                var pkg = new LangPackage
                {
                    Meta = meta,
                    RawAppJson = appJson
                };

                // pluginok másolása (nálam jsonba, raw)
                foreach (var e in zip.Entries.Where(e => e.FullName.StartsWith("plugins/") && e.FullName.EndsWith(".loc.json")))
                {
                    // Only the last extension is removed, so "plugins/Foo.loc.json" gives the key
                    // "Foo.loc". Entries with the same file name in different subfolders overwrite
                    // each other.
                    var key = Path.GetFileNameWithoutExtension(e.Name);
                    using var ms = e.Open();
                    using var sr = new StreamReader(ms);
                    pkg.RawPluginJsons[key] = sr.ReadToEnd();
                }

                Packages[meta.LanguageId] = pkg;

            }
            catch (Exception ex)
            {
                Debug.WriteLine("Lang load error " + filePath + ": " + ex.Message);
            }
        }

        public static void Apply(string languageId)
        {
            // An unknown id changes nothing, including the current language.
            if (!Packages.TryGetValue(languageId, out var lp)) return;

            // The names passed below are built to carry the language id, which this decoding mode
            // takes from the file name.
            var loader = new JsonFileLoader
            {
                LangIdDecoding = JsonFileLoaderLangIdDecoding.InFileNameBeforeExtension
            };

            // app.*
            loader.LoadFromString(lp.RawAppJson,
                                  LocalizationLoader.Instance,
                                  "app." + lp.Meta.LanguageId + ".loc.json");

            // pluginok
            foreach (var kv in lp.RawPluginJsons)
                loader.LoadFromString(kv.Value,
                                      LocalizationLoader.Instance,
                                      "plugin." + kv.Key + "." + lp.Meta.LanguageId + ".loc.json");

            // Translations are loaded before the language is switched, so the new texts are
            // present when the current language changes.
            Loc.Instance.CurrentLanguage = languageId;
            CurrentLanguageId = languageId;
            GridFiltering.RefreshAllRegisteredGrids();
        }
    }
}
