/*
 * Collects the folder and file names the application uses for settings, plugins and updates in one
 * static place.
 */
using System;
using System.IO;
using System.Reflection;

namespace AnalyseToolWpf.Workers
{
    public static class DirectoryInfo
    {
        /// <summary>
        /// Only AppDataFolder and CurrentAppPath are full paths; the other entries are relative
        /// names that callers must combine with a base directory.
        /// </summary>
        public static readonly string AppDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AnalyseTool");
        public static readonly string SettingsFile = "Settings.xml";
        public static readonly string PluginsFile = "PluginConfig.xml";
        public static readonly string PluginsDirectory = "Plugins";
        public static readonly string PluginsUpdateDirectory = Path.Combine("Plugins", "Update");
        public static readonly string AppUpdateDirectory = "UpdateTemp";
        public static readonly string CurrentAppPath = Assembly.GetExecutingAssembly().Location;
    }
}
