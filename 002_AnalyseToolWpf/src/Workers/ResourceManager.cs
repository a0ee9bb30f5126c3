/*
 * Builds the lists of selectable themes and languages: the built-in entries first, then whatever
 * the plugin manager reports.
 */
using MaterialDesignThemes.Wpf;
using System.Collections.Generic;
using System.Windows;
using AnalyseToolPluginContracts;

namespace AnalyseToolWpf.Workers
{
	/// <summary>
	/// ResourceManager provides the available themes and languages,
	/// including the ones supplied by plugins.
	/// </summary>
	public class ResourceManager
	{
        /// <summary>
        /// Each call builds a new list, so plugin themes are queried again every time; a null
        /// result from the plugin manager leaves just Light and Dark.
        /// </summary>
        public List<AppThemeSettings> AppThemes()
        {
            List<AppThemeSettings> themes = new List<AppThemeSettings>
            {
                new AppThemeSettings()
                {
                    Source = "Application",
                    ThemeName = "Light"
                },
                new AppThemeSettings()
                {
                    Source = "Application",
                    ThemeName = "Dark"
                }

            };

            var pluginThemes = StaticSettings.PluginManager.PluginThemes();
            if (pluginThemes != null) themes.AddRange(pluginThemes);

            return themes;
        }

        /// <summary>
        /// Likewise returns "HU" followed by any plugin languages, or only "HU" when the plugin
        /// manager returns null.
        /// </summary>
        public List<string> GetLanguages()
        {
            List<string> languages = new List<string>()
            {
                "HU"
            };

            var pluginLanguages = StaticSettings.PluginManager.PluginLanguages();
            if(pluginLanguages != null) languages.AddRange(pluginLanguages);

            return languages;
        }
	}
}
