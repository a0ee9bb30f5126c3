/*
 * Keeps AppSettings in one XML file and reads it back. The constructor needs an existing
 * directory; it either creates the file and writes the defaults, or loads the file, and if that
 * file has no settings or another version it overwrites it with the defaults and loads again.
 * Assigning AppSettings rewrites the file at once and, after construction, raises
 * SettingsChangedEvent. Element names in GenerateSettings and LoadSettings must stay in step, and
 * plugin settings are mapped recursively between XML elements and PluginSettingsDescendant trees.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MaterialDesignThemes.Wpf;

namespace AnalyseToolWpf.Workers
{
    public class SettingsManager {
        private readonly string _path;
        /// <summary>
        /// Written as the Version attribute of the root; LoadSettings returns null for any other
        /// value, so a file from another version is replaced by defaults.
        /// </summary>
        private readonly string _settingsVersion = "2.0";

        /* SettingsChanged port*/
        public event EventHandler? SettingsChangedEvent;

        /* Gets or sets the appsettings*/
        private AppSettings _appSettings = new AppSettings();

        /*
         * Set AppSetting trigger settings changed event if not already inicialised
         */
        public AppSettings AppSettings {
            get => _appSettings;
            // Changing properties of the returned object does not pass through this setter, so
            // such edits reach the file only through SaveSettings or another assignment.
            set {
                _appSettings = value;

                try {
                 
                    // The file is written first; if that throws, no event is raised and the error
                    // is rethrown as "Settings error" with the original as inner exception.
                    GenerateSettings();
                    if(_loaded) SettingsChangedEvent?.Invoke(this, null);
                } catch (Exception e) {
                    throw new Exception("Settings error", e);
                }
            }
        }

        /* Loaded port for settings loaded port*/
        public event EventHandler? SettingsLoadedEvent;
        /// <summary>
        /// False until the constructor finishes, so only assignments made afterwards raise
        /// SettingsChangedEvent.
        /// </summary>
        private bool _loaded = false;

        /* 
         * Create or load settings path,
         * inicialize AppSettings. 
         */
        public SettingsManager(string directory, string file) {
            // The directory is not created here; a missing one stops construction.
            if (string.IsNullOrEmpty(file) || string.IsNullOrEmpty(directory)) throw new Exception("Directory or file path is null or empty");
            if (!Directory.Exists(directory)) throw new Exception("Directory not found");
 
            _path = Path.Combine(directory, file);

            /* If settings file not exist create and genarate base configurations */
            if (!File.Exists(Path.Combine(directory, file))) {
                // File.Create returns an open stream that locks the file, so it is closed before
                // GenerateSettings saves to the same path.
                try {
                    using FileStream fs = File.Create(Path.Combine(directory, file));
                    fs.Close();
                }
                catch (Exception e) {
                    throw new Exception("File error", e);
                }

                // Writes the defaults from the fresh _appSettings, which remain the in-memory
                // values.
                GenerateSettings();
            }
            else /* If settings file exist load and set app setting */
            {
                _loaded = false;

                // A null result means a root without child elements or a version other than
                // _settingsVersion; the file is then truncated and rewritten with the defaults.
                var appSettings = LoadSettings();
                if (appSettings == null) {
                    try {
                        using FileStream fs = File.Create(Path.Combine(directory, file));
                        fs.Close();
                    }
                    catch (Exception e) {
                        throw new Exception("File error", e);
                    }

                    GenerateSettings();
                }

                // Loaded again in this branch, so _appSettings holds what the file now contains,
                // whether it was read as is or just regenerated.
                appSettings = LoadSettings();

                _appSettings = appSettings ?? throw new Exception("Settings file not found or invalid");
            }

            /* Invoking SettingsLoadedEvent on inicialization */
           SettingsLoadedEvent?.Invoke(this, null);
            _loaded = true;
        }

        /// <summary>
        /// Reads every value from a fixed path under Settings; element names follow
        /// GenerateSettings, e.g. OverlayMenu is stored as Overlay and DebugInfo as Debug_Info with
        /// a Layer attribute. With a matching version, a missing or malformed boolean or number
        /// makes bool.Parse or int.Parse throw, and that exception leaves the constructor.
        /// </summary>
        private AppSettings? LoadSettings()
        {
            XDocument xmlFile = XDocument.Load(_path);
            if (xmlFile == null) throw new Exception("Settings file not found or invalid");

            // E.g. a Settings root that carries a Version attribute but no child elements counts
            // as empty and returns null.
            if (xmlFile.Root is { HasElements: false }) return null;
            if (xmlFile.Element("Settings")?.Attribute("Version")?.Value != _settingsVersion) return null;

            AppSettings pSettings = new AppSettings();
            // The theme is stored as "Source:Name"; "Application:Dark" splits into Source
            // "Application" and ThemeName "Dark".
            pSettings.Theme = new AppThemeSettings
            {
                /* Theme read in parts */
                Source = xmlFile.Element("Settings")?.Element("Application")?.Element("Theme")?.Value.Split(':')[0],
                ThemeName = xmlFile.Element("Settings")?.Element("Application")?.Element("Theme")?.Value.Split(':')[1]
            };

            /* Read Application settigns */
            pSettings.Language = xmlFile.Element("Settings")?.Element("Application")?.Element("Language")?.Value;
            // GenerateSettings writes booleans as "true" or "false", which bool.Parse accepts
            // regardless of case.
            pSettings.ExtendWindow = bool.Parse(xmlFile.Element("Settings")?.Element("Application")?.Element("ExtendWindow")?.Value);
            pSettings.HardwareOnly = bool.Parse(xmlFile.Element("Settings")?.Element("Application")?.Element("HardwareOnly")?.Value);
            pSettings.Effects = bool.Parse(xmlFile.Element("Settings")?.Element("Application")?.Element("Effects")?.Value);
            pSettings.OverlayMenu = bool.Parse(xmlFile.Element("Settings")?.Element("Application")?.Element("Overlay")?.Value);
            pSettings.AutoUpdate = bool.Parse(xmlFile.Element("Settings")?.Element("Application")?.Element("AutoUpdate")?.Value);

            /* Read Input settings */
            pSettings.ComPort = xmlFile.Element("Settings")?.Element("Input")?.Element("Reader")?.Attribute("Port")?.Value;
            // Port and baud are attributes of Reader; if either is absent the property becomes
            // null, and GenerateSettings writes it back as an empty string.
            pSettings.PortBaud = xmlFile.Element("Settings")?.Element("Input")?.Element("Reader")?.Attribute("Baud")?.Value;

            pSettings.CodeShema = bool.Parse(xmlFile.Element("Settings")?.Element("Input")?.Element("CodeShema")?.Attribute("Active")?.Value);

            // Each Shema child becomes one CodeShema; if the CodeShema element is absent the whole
            // collection is null rather than empty.
            pSettings.CodeShemaCollection = xmlFile.Element("Settings")?.Element("Input")?.Element("CodeShema")?.Elements("Shema").Select(shema => new CodeShema()
            {
                Name = shema.Attribute("Name")?.Value,
                Shema = shema.Attribute("Shema")?.Value,
                IsActive = bool.Parse(shema.Attribute("IsActive")?.Value)
            }).ToList();

            /* Read Developer settings */
            pSettings.PluginManager = int.Parse(xmlFile.Element("Settings")?.Element("Developer")?.Element("PluginManager")?.Value);
            pSettings.LockScreenBlock = bool.Parse(xmlFile.Element("Settings")?.Element("Developer")?.Element("LockScreenBlock")?.Value);
            pSettings.DeveloperOptions = bool.Parse(xmlFile.Element("Settings")?.Element("Developer")?.Element("DeveloperOptions")?.Value);
            pSettings.Console = bool.Parse(xmlFile.Element("Settings")?.Element("Developer")?.Element("Console")?.Value);
            pSettings.DebugInfo = bool.Parse(xmlFile.Element("Settings")?.Element("Developer")?.Element("Debug_Info")?.Value);
            pSettings.DebugInfoLayer = int.Parse(xmlFile.Element("Settings")?.Element("Developer")?.Element("Debug_Info")?.Attribute("Layer")?.Value);
            pSettings.DebugMode = bool.Parse(xmlFile.Element("Settings")?.Element("Developer")?.Element("DebugMode")?.Value);

            // Each direct child of PluginSettings is one plugin: its element name becomes the
            // plugin name and its children are mapped recursively into descendants.
            pSettings.PluginSettings = xmlFile.Element("Settings")?.Element("PluginSettings")?.Elements().Select(ps =>
            {
                string? name = ps.Name.LocalName;
                return new PluginSettings(
                    name: name,
                    properties: ps.Elements()?.Select(descendant => MapToPluginSettingsProperty(descendant)).ToList()
                );
            }).ToList();

            return pSettings;
        }

        /// <summary>
        /// Applies the stored theme to the running application through PaletteHelper before
        /// signalling that settings are loaded.
        /// </summary>
        public void LoadBaseSettings()
        {
            var paletteHelper = new PaletteHelper();
            paletteHelper.SetTheme(AppSettings.Theme.GetTheme());
            // Raised here too: the one in the constructor fires before anyone can subscribe.
            SettingsLoadedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Writes the current in-memory settings to the file without raising SettingsChangedEvent.
        /// </summary>
        public void SaveSettings()
        {
            GenerateSettings();
        }

        /* Generate Settings xml file with app settings values.  */
        private void GenerateSettings()
        {
            // Rebuilds the whole document from the in-memory settings on each call instead of
            // patching the file; every name here must match what LoadSettings reads.
            XElement appSettings = new XElement(
                "Application",
                    new XElement("Theme", AppSettings.Theme.Source + ":" + AppSettings.Theme.ThemeName),
                    new XElement("Language", AppSettings.Language),
                    new XElement("ExtendWindow", AppSettings.ExtendWindow),
                    new XElement("HardwareOnly", AppSettings.HardwareOnly),
                    new XElement("Effects", AppSettings.Effects),
                    new XElement("Overlay", AppSettings.OverlayMenu),
                    new XElement("AutoUpdate", AppSettings.AutoUpdate)
            );

            /* Verion 1.1 codeReader settings */
            XElement input = new XElement(
                "Input",
                    new XElement("Reader", 
                        new XAttribute("Port", AppSettings.ComPort ?? ""), 
                        new XAttribute("Baud", AppSettings.PortBaud ?? "")),
                    new XElement("CodeShema", 
                        new XAttribute("Active", AppSettings.CodeShema), 
                        AppSettings.CodeShemaCollection.Select(shema => new XElement("Shema",
                            new XAttribute("Name", shema.Name),
                            new XAttribute("Shema", shema.Shema),
                            new XAttribute("IsActive", shema.IsActive)
                            )
                        )
                    )
            );

            /* Version 1.0 guest settings, and programer option element values */
            XElement developer = new XElement(
                "Developer",
                    new XElement("LockScreenBlock", AppSettings.LockScreenBlock),
                    new XElement("DeveloperOptions", AppSettings.DeveloperOptions),
                    new XElement("PluginManager", AppSettings.PluginManager),
                    new XElement("Console", AppSettings.Console),
                    new XElement("Debug_Info", new XAttribute("Layer", AppSettings.DebugInfoLayer), AppSettings.DebugInfo),
                    new XElement("DebugMode", AppSettings.DebugMode)
            );

            // Each plugin's Name becomes an element name and its Descendants are enumerated
            // directly, so Name must be a valid XML name and Descendants a non-null list.
            XElement pluginSettings = new XElement("PluginSettings", AppSettings.PluginSettings.Select(ps => new XElement(ps.Name, ps.Descendants.Select(descendant => MapPluginSettingsProperty(descendant)))));

            /* Create and save settings*/
            var settings = new XDocument(
                new XElement("Settings", new XAttribute("Version", _settingsVersion), appSettings, input, developer, pluginSettings)
            );
            // Save replaces the file's previous content entirely.
            settings.Save(_path);
        }

        /// <summary>
        /// An element A with attribute k=1, own text t and one child B with text u gives Name A,
        /// Value "t", one attribute k=1 and one descendant B whose Value is "u".
        /// </summary>
        private static PluginSettingsDescendant MapToPluginSettingsProperty(XElement descendant)
        {
            var name = descendant.Name.LocalName;
            var value = string.Concat(descendant.Nodes().OfType<XText>().Select(text => text.Value));
            var props = descendant.Attributes()?.Select(attr => new PluginSettingsAttribute(attr.Name.LocalName, attr.Value)).ToList();
            var desc = descendant.Elements()?.Select(element => MapToPluginSettingsProperty(element)).ToList();
            // Value is the element's own text only; the children's text stays with the children,
            // so a save writes each text once.
            return new(name, value, props, desc);
        }

        /// <summary>
        /// Inverse of MapToPluginSettingsProperty: attributes first, then child elements, then the
        /// text, so text is written after the children; reloading still collects it as the
        /// element's own text.
        /// </summary>
        private static XElement MapPluginSettingsProperty(PluginSettingsDescendant descendant)
        {
            return new XElement(descendant.Name, descendant.Attributes.Select(attr => new XAttribute(attr.Name, attr.Value)), descendant.Descendants.Select(x => MapPluginSettingsProperty(x)), descendant.Value);
        }
    }
}
