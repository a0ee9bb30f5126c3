/*
 * Holds the application's settings as plain properties with defaults, plus the theme choice and a
 * tree of plugin settings. SettingsManager writes these objects to an XML file and rebuilds them
 * from it, so each property here has a matching element or attribute there.
 * AppThemeSettings.GetTheme turns a source and name pair into a MaterialDesign theme. Plugin
 * settings nest like XML: a PluginSettings owns descendants, and each descendant owns attributes
 * and further descendants.
 */
using System.Collections.Generic;
using System.Windows.Media;
using AnalyseToolWpf.Pages;
using MaterialDesignThemes.Wpf;

namespace AnalyseToolWpf.Workers
{
    public class AppSettings
    {
        /// <summary>
        /// Defaults to the built-in Dark theme; GetTheme recognises the built-in themes only when
        /// Source is exactly "Application".
        /// </summary>
        public AppThemeSettings Theme { get; set; } = new AppThemeSettings()
        {
            Source = "Application",
            ThemeName = "Dark"
        };
        /// <summary>
        /// Matches the only language ResourceManager.GetLanguages offers before plugin languages
        /// are added.
        /// </summary>
        public string Language { get; set; } = "HU";
        public bool ExtendWindow { get; set; } = false;
        public bool HardwareOnly { get; set; } = true;
        public bool Effects { get; set; } = true;
        public bool OverlayMenu { get; set; } = true;

        public bool AutoUpdate { get; set; } = true;

        /* Version 1.1 Reader Options and codeShema settings - start */
        public string ComPort { get; set; } = string.Empty;
        public string PortBaud { get; set; } = string.Empty;
        public bool CodeShema { get; set; } = false;
        /// <summary>
        /// SettingsManager writes each entry's Name and Shema into XML attributes, which do not
        /// accept null values, so both should be set on any entry that will be saved.
        /// </summary>
        public List<CodeShema> CodeShemaCollection { get; set; } = new List<CodeShema>();
        /* Version 1.1 Reader Options and codeShema settings - end */


        /* Version 1.0 Theme and User option variable values */
        public int PluginManager { get; set; } = 0;

        public bool LockScreenBlock { get; set; } = false;

        public bool DeveloperOptions { get; set; } = false;

        public bool Console { get; set; } = false;

        public bool DebugInfo { get; set; } = false;

        public int DebugInfoLayer { get; set; } = 0;

        public bool DebugMode { get; set; } = false;

        /// <summary>
        /// Each entry is saved as a child element named after its Name, so names must be valid XML
        /// element names.
        /// </summary>
        public List<PluginSettings> PluginSettings { get; set; } = new ();
    }

    public class CodeShema {
        public string? Name { get; set; }

        public string? Shema { get; set; }

        public bool IsActive { get; set; }
    }

    public class AppThemeSettings
    {
        public string? ThemeName { get; set; }

        public string? Source { get; set; }

        public ThemeViewModelItem ThemeViewModelItem => new ThemeViewModelItem(this); 

        /// <summary>
        /// Starts from the palette helper's current theme and adjusts it only for the two built-in
        /// names, e.g. "Dark" sets the dark base and an opaque chip background of RGB 36,36,36; any
        /// other source or name returns the current theme unchanged.
        /// </summary>
        public Theme GetTheme()
        {
            var paletteHelper = new PaletteHelper();
            var theme = paletteHelper.GetTheme();

            if (Source == "Application") {
                switch(ThemeName) {
                    case "Light":
                        theme.SetBaseTheme(BaseTheme.Light);
                        theme.Chips.Background = new ColorReference(
                          ThemeColorReference.None,
                          Color.FromArgb(255, 250, 250, 250)
                        );
                        return theme;
                    case "Dark":
                        theme.SetBaseTheme(BaseTheme.Dark);
                        theme.Chips.Background = new ColorReference(
                          ThemeColorReference.None,
                          Color.FromArgb(255, 36, 36, 36)
                        );
                        return theme;
                }
            }
            return theme;
        }
    }

    public class PluginSettings
    {
        /// <summary>
        /// SettingsManager enumerates Descendants without a null check when saving, so pass a list,
        /// even an empty one, for settings that will be saved.
        /// </summary>
        public PluginSettings(string name, List<PluginSettingsDescendant>? properties = null)
        {
            Name = name;
            Descendants = properties;
        }

        public string? Name { get; set; }

        public List<PluginSettingsDescendant>? Descendants { get; set; }
    }

    public class PluginSettingsDescendant
    {
        /// <summary>
        /// Saving enumerates both Attributes and Descendants, so both need non-null lists; the
        /// mapping in LoadSettings always builds lists for them.
        /// </summary>
        public PluginSettingsDescendant(string name, string value, List<PluginSettingsAttribute>? attributes = null, List<PluginSettingsDescendant>? properties = null)
        {
            Name = name;
            Value = value;
            Attributes = attributes;
            Descendants = properties;
        }

        public string? Name { get; set; }
        public string? Value { get; set; }
        public List<PluginSettingsAttribute>? Attributes { get; set; }

        public List<PluginSettingsDescendant>? Descendants { get; set; }
    }

    public class PluginSettingsAttribute
    {
        public PluginSettingsAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string? Name { get; set; }
        public string? Value { get; set; }
    }
}
