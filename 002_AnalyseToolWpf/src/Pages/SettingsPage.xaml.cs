/*
 * Code-behind for a settings user control that fills diagnostic panels and binds stored
 * preferences to its controls. The constructor starts InitVoid, which on the UI dispatcher fills
 * the build version, a list of loaded assemblies, connection details for two databases and the
 * session, and the serial port and baud rate lists, and then calls SettingsLoader. SettingsLoader
 * first selects each control's stored value and only then attaches the handlers that write changes
 * to StaticSettings.SettingsManager.AppSettings and call SaveSettings, so loading the page does
 * not save anything. Code schema entries are kept both in the ObservableCollection behind
 * CodeShemaListBox and in AppSettings.CodeShemaCollection, and the two are matched by Name. Other
 * handlers check connections, open the serial port, look up updates and launch the update window
 * with the id kept in _lastUpdateId.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AnalyseToolWpf.PopUps;
using AnalyseToolWpf.Services;
using AnalyseToolWpf.Workers;
using MaterialDesignThemes.Wpf;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using SessionManager;
using AnalyseToolQueryExtension;
using AnalyseToolWpf.Properties;

namespace AnalyseToolWpf.Pages
{
	/// <summary>
	/// SettingsPage.xaml 的交互逻辑
	/// </summary>
	public partial class SettingsPage : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// Id of the newest version found by GetVersionInfo when it is newer than
		/// StaticSettings.FileVersion. 0 means no newer version was found, and DownloadUpdate then
		/// returns without doing anything.
		/// </summary>
		private int _lastUpdateId = 0;
		public SettingsPage()
		{
			InitializeComponent();
			// InitVoid is async void and is not awaited, so the constructor returns at InitVoid's
			// first pending await. Exceptions thrown after that point cannot reach the
			// constructor.
			InitVoid();
		}

        public async void InitVoid()
        {
            // An async lambda passed to Dispatcher.Invoke becomes a Func<Task>, so Invoke returns
            // that lambda's Task. Awaiting it makes SettingsLoader wait until the database lookups
            // inside the lambda are done, not just until the first await.
            await Dispatcher.Invoke(async () =>
            {

                // Shows the build configuration text from the assembly attribute, or an empty
                // string when the attribute is missing.
                VersionTextBlock.Text =
                    Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyConfigurationAttribute>()?.Configuration ??
                    "";
                var ver = Assembly.GetExecutingAssembly().GetName().Version;
                MajorVerText.Text = $"{ver?.Major}.{ver?.Minor}";
                BuildVerText.Text = $"{ver?.Build}.{ver?.Revision}";

                // 获取所有已加载的程序集
                List<AssemblyInfoViewModelItem> assemblyInfoList = [];
                // Takes a snapshot of the assemblies loaded at this moment. Assemblies loaded
                // later do not appear in the list.
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    // The try is inside the loop, so an assembly whose attributes or name cannot
                    // be read is skipped with a console message and the loop goes on.
                    try
                    {
                        var company = assembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company ?? "N/A";
                        var name = assembly.GetName().Name;
                        var version = assembly.GetName().Version;
                        // Assemblies created in memory have an empty Location, so they get a label
                        // instead of a path.
                        var location = string.IsNullOrEmpty(assembly.Location) ? "Dynamic Assembly" : assembly.Location;

                        AssemblyInfoViewModelItem assemblyInfo = new()
                        {
                            Name = name, Company = company, Version = version?.ToString()
                        };

                        // ToolTip 文本
                        var toolTipString =
                            $"Assembly: {name}\nCompany: {company}\nVersion: {version}\nLocation: {location}";
                        // 获取引用的程序集
                        var references = assembly.GetReferencedAssemblies();
                        if (references.Length != 0)
                        {
                            toolTipString += "\nReferenced assemblies:";
                            // Adds each reference as its own line after the header. With two
                            // references the tooltip ends "Referenced assemblies:\n - A\n - B".
                            toolTipString = references.Aggregate(toolTipString,
                                (current, reference) => current + ("\n - " + reference.FullName));
                        }

                        assemblyInfo.ToolTipText = toolTipString;
                        assemblyInfoList.Add(assemblyInfo);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Hiba az assembly információk olvasásakor: " + ex.Message);
                    }
                }

                // A plain List without change notification is enough here, because the list is
                // built once and assigned once.
                AssembliesListBox.ItemsSource =
                    assemblyInfoList;

                // Fills the database details at load without changing the state icons. Those
                // change only on a manual check. A null connection (database unreachable) leaves
                // the details empty, as the check buttons do.
                var mesConnection = await MesDataBaseClient.GetConnection();
                if (mesConnection != null)
                {
                    // A null database name is shown as "N/A". The manual check further down
                    // assigns the name without this fallback.
                    MesDbName.Text = mesConnection.DatabaseName??"N/A";
                    MesConnectionId.Text = "ID : "+mesConnection.ConnectionId;
                    MesServerVersion.Text = mesConnection.ServerVersion;
                    MesDataSource.Text = $"[{mesConnection.HostName}] {mesConnection.DataSource}";
                }

                var paConnection = await ProductAnalyseDataBaseClient.GetConnection();
                
                if (paConnection != null)
                {
                    PaDbName.Text = paConnection.Database;
                    PaConnectionId.Text = "ID : " + paConnection.ClientConnectionId;
                    PaServerVersion.Text = paConnection.ServerVersion;
                    PaDataSource.Text =  paConnection.DataSource;
                    PaWorkStation.Text = paConnection.WorkstationId;
                }

                // These values come from StaticSettings.CurrentSession as they are stored and are
                // not checked here. AppCheckButton_OnClick is the handler that tests the token.
                AppDbName.Text = "ALLETO-NET";
                AppTokenId.Text = "ID : " + StaticSettings.CurrentSession.Token;
                AppDataSource.Text = $"[alleto.net]Session{StaticSettings.CurrentSession.SessionId}//{StaticSettings.CurrentSession.AppId}";

                List<string> ports = SerialPort.GetPortNames().ToList();
                // "N/A" is always at index 0, so SelectedIndex 0 means "no port". The
                // PortsComboBox handler, PortOpenButton_OnClick and the Disposed handler all
                // depend on this.
                ports.Insert(0, "N/A");
                PortsComboBox.ItemsSource = ports;

                List<int> baudRates = new()
                {
                    300, 600, 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200, 230400, 460800, 921600
                };

                BaudRateComboBox.ItemsSource = baudRates;
                // A boxed 9600 matches the list item by value. SettingsLoader later replaces this
                // selection with the stored PortBaud.
                BaudRateComboBox.SelectedItem = 9600;

            });
            // Runs only after the awaited dispatcher task has finished, so the port and baud lists
            // are already filled when stored values are selected and the port may be reopened.
            SettingsLoader();
        }

        /// <summary>
        /// Every call adds another set of handlers to the same controls, so repeated calls stack
        /// them and each change would then be saved more than once.
        /// </summary>
        public void SettingsLoader()
        {
            Dispatcher.Invoke(() =>
            {
                 List<AppThemeSettings> themes = StaticSettings.ResourceManager.AppThemes();
                 
                 
                 ThemeListBox.ItemsSource = themes.Select(th => new ThemeViewModelItem(th)).ToList();
                // A theme matches only when both its source and its name equal the stored values.
                // If nothing matches, Find returns null and no theme is selected.
                ThemeListBox.SelectedItem =
                    (ThemeListBox.ItemsSource as List<ThemeViewModelItem>)?.Find(th =>
                        th.ThemeSource == StaticSettings.SettingsManager.AppSettings.Theme.Source &&
                        th.Name == StaticSettings.SettingsManager.AppSettings.Theme.ThemeName);
                ThemeListBox.SelectionChanged += (o, args) =>
                {
                    if (ThemeListBox.SelectedItem is ThemeViewModelItem viewModelItem)
                    {
                        // SetTheme applies the palette right away. The stored theme is then
                        // replaced with a new object that holds only Source and ThemeName, and
                        // saved.
                        PaletteHelper paletteHelper = new PaletteHelper();
                        MaterialDesignThemes.Wpf.Theme theme = viewModelItem.BaseThemeSettings.GetTheme();

                        paletteHelper.SetTheme(theme);
                        StaticSettings.SettingsManager.AppSettings.Theme = new AppThemeSettings
                            { Source = viewModelItem.ThemeSource, ThemeName = viewModelItem.Name };
                        StaticSettings.SettingsManager.SaveSettings();
                    }
                };


                List<string> languages = StaticSettings.ResourceManager.GetLanguages();
                LanguageComboBox.ItemsSource = languages.Select(lg => new LanguageViewModelItem
                    { CountryId = lg }
                ).ToList();
                LanguageComboBox.SelectedItem =
                    (LanguageComboBox.ItemsSource as List<LanguageViewModelItem>)?.Find(lg =>
                        lg.CountryId == StaticSettings.SettingsManager.AppSettings.Language);
                LanguageComboBox.SelectionChanged += (sender, args) =>
                {
                    if (LanguageComboBox.SelectedItem is LanguageViewModelItem viewModelItem)
                    {
                        // The CultureInfo constructor throws CultureNotFoundException for an
                        // unknown name. Only the culture of the thread running this handler is
                        // changed.
                        System.Globalization.CultureInfo culture = new(viewModelItem.CountryId);
                        System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                        System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
                        StaticSettings.SettingsManager.AppSettings.Language = viewModelItem.CountryId;
                        StaticSettings.SettingsManager.SaveSettings();
                    }
                };

                // --- Toggle Buttons ---

                ExternalPopUpOnlyToggleButton.IsChecked = StaticSettings.SettingsManager.AppSettings.ExtendWindow;
                ExternalPopUpOnlyToggleButton.Checked += (o, args) =>
                {
                    StaticSettings.SettingsManager.AppSettings.ExtendWindow = true;
                    StaticSettings.SettingsManager.SaveSettings();
                };
                ExternalPopUpOnlyToggleButton.Unchecked += (o, args) =>
                {
                    StaticSettings.SettingsManager.AppSettings.ExtendWindow = false;
                    StaticSettings.SettingsManager.SaveSettings();
                };

                HardwareOnlyToggleButton.IsChecked = StaticSettings.SettingsManager.AppSettings.HardwareOnly;
                // Applies the stored mode for the whole process when the page loads. Default
                // allows hardware rendering, and SoftwareOnly forces software rendering.
                RenderOptions.ProcessRenderMode = StaticSettings.SettingsManager.AppSettings.HardwareOnly
                    ? RenderMode.Default
                    : RenderMode.SoftwareOnly;
                HardwareOnlyToggleButton.Checked += (o, args) =>
                {
                    StaticSettings.SettingsManager.AppSettings.HardwareOnly = true;
                    RenderOptions.ProcessRenderMode = RenderMode.Default;
                    StaticSettings.SettingsManager.SaveSettings();
                };
                HardwareOnlyToggleButton.Unchecked += (o, args) =>
                {
                    StaticSettings.SettingsManager.AppSettings.HardwareOnly = false;
                    RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
                    StaticSettings.SettingsManager.SaveSettings();
                };

                EnabledEffectsToggleButton.IsChecked = StaticSettings.SettingsManager.AppSettings.Effects;
                EnabledEffectsToggleButton.Checked += (o, args) =>
                {
                    StaticSettings.SettingsManager.AppSettings.Effects = true;
                    StaticSettings.SettingsManager.SaveSettings();
                };
                EnabledEffectsToggleButton.Unchecked += (o, args) =>
                {
                    StaticSettings.SettingsManager.AppSettings.Effects = false;
                    StaticSettings.SettingsManager.SaveSettings();
                };

                AutoUpdateToggleButton.IsChecked = StaticSettings.SettingsManager.AppSettings.AutoUpdate;
                AutoUpdateToggleButton.Checked += (sender, args) =>
                {
                    StaticSettings.SettingsManager.AppSettings.AutoUpdate = true;
                    StaticSettings.SettingsManager.SaveSettings();
                };
                AutoUpdateToggleButton.Unchecked += (sender, args) =>
                {
                    StaticSettings.SettingsManager.AppSettings.AutoUpdate = false;
                    StaticSettings.SettingsManager.SaveSettings();
                };

                // A null stored port selects the "N/A" entry at index 0. The handler is attached
                // after this line, so this selection does not close any port.
                PortsComboBox.SelectedItem = StaticSettings.SettingsManager.AppSettings.ComPort ?? "N/A";
                PortsComboBox.SelectionChanged += (o, args) =>
                {
                    // Choosing "N/A" closes and disposes the current port. Dispose fires the
                    // Disposed handler set in PortOpenButton_OnClick, which sees index 0 and
                    // clears the stored port and baud.
                    if (PortsComboBox.SelectedIndex == 0)
                    {
                        StaticSettings.SerialPort?.Close();
                        StaticSettings.SerialPort?.Dispose();
                    }
                };
                // PortBaud is stored as a string. A null or non-numeric value fails TryParse and
                // falls back to 9600, so "115200" selects 115200 and null selects 9600.
                BaudRateComboBox.SelectedItem = int.TryParse(StaticSettings.SettingsManager.AppSettings.PortBaud, out var baud) ? baud : 9600;
                if (!string.IsNullOrEmpty(StaticSettings.SettingsManager.AppSettings.ComPort))
                {
                    // Reopens the stored port at load. The null event args are not read by
                    // PortOpenButton_OnClick, which works only from the current combo box
                    // selections.
                    PortOpenButton_OnClick(PortOpenButton, null);
                }

                // --- CodeShema
                CodeShemaToggleButton.IsChecked = StaticSettings.SettingsManager.AppSettings.CodeShema;
                CodeShemaToggleButton.Checked += (sender, args) =>
                {
                    StaticSettings.SettingsManager.AppSettings.CodeShema = true;
                    StaticSettings.SettingsManager.SaveSettings();
                };
                CodeShemaToggleButton.Unchecked += (sender, args) =>
                {
                    StaticSettings.SettingsManager.AppSettings.CodeShema = false;
                    StaticSettings.SettingsManager.SaveSettings();
                };
                // Rebuilds the list entries from the stored schemas, keeping their active flags. A
                // null collection skips this step, and no entries are added.
                StaticSettings.SettingsManager.AppSettings.CodeShemaCollection?.ForEach(cs =>
                    AddShemaItem(cs.Name, cs.Shema, cs.IsActive));

                ScreenLockToggleButton.IsChecked = StaticSettings.SettingsManager.AppSettings.LockScreenBlock;
                // Applies the stored lock state at load. The handlers below apply and save later
                // changes.
                StaticSettings.SetScreenLock(StaticSettings.SettingsManager.AppSettings.LockScreenBlock);
                ScreenLockToggleButton.Checked += (sender, args) =>
                {
                    StaticSettings.SettingsManager.AppSettings.LockScreenBlock = true;
                    StaticSettings.SetScreenLock(true);
                    StaticSettings.SettingsManager.SaveSettings();
                };
                ScreenLockToggleButton.Unchecked += (sender, args) =>
                {
                    StaticSettings.SettingsManager.AppSettings.LockScreenBlock = false;
                    StaticSettings.SetScreenLock(false);
                    StaticSettings.SettingsManager.SaveSettings();
                };

                // The developer options stay disabled unless DevelopmentSettings.DevModeEnabled is
                // true.
                DevOptions.IsEnabled = DevelopmentSettings.DevModeEnabled;
            });
        }


        /// <summary>
        /// Wraps one schema in a view item, wires its toggle, delete and edit commands, and appends
        /// it to the list box. Each command finds the stored entry by Name, so an entry's name
        /// works as its key in AppSettings.CodeShemaCollection.
        /// </summary>
        public void AddShemaItem(string name, string shema, bool isActive=true)
        {
            CodeShemaViewModelItem sh = new()
            {
                Name = name, Shema = shema, IsActive = isActive
            }; 
                sh.ToggleCommand += (o, args) =>
                {
                    // FindIndex returns an int?, which is null only when the stored collection is
                    // null.
                    var index = StaticSettings.SettingsManager.AppSettings.CodeShemaCollection?.FindIndex(cs =>
                        cs.Name == sh.Name);
                    if (index != null)
                    {
                        // The stored flag is set to the opposite of the view item's current value
                        // before the item itself flips below, so both end up the same. If
                        // sh.IsActive is true, the stored entry and then the item both become
                        // false.
                        StaticSettings.SettingsManager.AppSettings.CodeShemaCollection[(int)index].IsActive = !sh.IsActive;
                        StaticSettings.SettingsManager.SaveSettings();
                    }

                    sh.IsActive = !sh.IsActive;
                };  
                
                sh.DeleteCommand += (o, args) =>
                {
                    Dispatcher.Invoke(() =>
                    {
                        // The entry is removed from the displayed collection first and then from
                        // the stored collection found by name.
                        var value = CodeShemaListBox.ItemsSource as ObservableCollection<CodeShemaViewModelItem>;
                        value?.Remove(sh);
                        var index = StaticSettings.SettingsManager.AppSettings.CodeShemaCollection?.FindIndex(cs =>
                            cs.Name == sh.Name);
                        if (index != null)
                        {
                            StaticSettings.SettingsManager.AppSettings.CodeShemaCollection.RemoveAt((int)index);
                            StaticSettings.SettingsManager.SaveSettings();
                        }

                        // After the reset, ItemsSource is set again unless the collection is now
                        // empty. An emptied list leaves ItemsSource null, so the next AddShemaItem
                        // starts a new collection.
                        CodeShemaListBox.ItemsSource = null;
                        if (value?.Count != 0)
                        {
                            CodeShemaListBox.ItemsSource = value;
                        }
                    });
                };

                sh.EditCommand += (o, args) =>
                {
                    // A new editor is made for each edit. On save, the stored entry is removed and
                    // the new value is inserted at the same index, so the order of entries is
                    // kept.
                    CodeShemaEditor cse = new CodeShemaEditor();
                    cse.SaveInvoke += (sender, eventArgs) =>
                    {
                        var newValue = cse.GetValue();

                        var index = StaticSettings.SettingsManager.AppSettings.CodeShemaCollection?.FindIndex(cs =>
                            cs.Name == sh.Name);
                        if (index != null)
                        {
                            StaticSettings.SettingsManager.AppSettings.CodeShemaCollection.RemoveAt((int)index);
                            StaticSettings.SettingsManager.AppSettings.CodeShemaCollection.Insert((int)index, newValue);
                            StaticSettings.SettingsManager.SaveSettings();
                        }

                        // Only the name and schema text are copied back to the view item. Its
                        // IsActive value is not changed here.
                        sh.Name = newValue.Name;
                        sh.Shema = newValue.Shema;

                        StaticSettings.ClosePopUp();

                        // Setting ItemsSource to null and back to the same collection makes the
                        // list box rebuild its items, so the edited text is shown.
                        Dispatcher.Invoke(() =>
                        {
                            var tr = CodeShemaListBox.ItemsSource as ObservableCollection<CodeShemaViewModelItem>;
                            CodeShemaListBox.ItemsSource = null;
                            CodeShemaListBox.ItemsSource = tr;
                        });
                    };

                    List<string> bln = new List<string>();
                    Dispatcher.Invoke(() =>
                    {
                        // Works on a copy so that removing the edited item does not touch the
                        // displayed list. The editor receives the names of all the other entries.
                        var value = new ObservableCollection<CodeShemaViewModelItem>(CodeShemaListBox.ItemsSource as ObservableCollection<CodeShemaViewModelItem>);
                        value?.Remove(sh);
                        bln = value != null ? value.Select(x => x.Name).ToList() : null;
                    });
                    // SetDefault fills the editor before it is shown as a popup.
                    cse.SetDefault(sh.Name, sh.Shema, bln);
                    StaticSettings.ShowPopUp(cse);
                    StaticSettings.PopUpBaseAlignment(HorizontalAlignment.Center);
                };

                Dispatcher.Invoke(() =>
                {
                    // When the list box has no collection yet, for example on the first item or
                    // after the last one was deleted, a new one is created.
                    var value =
                        CodeShemaListBox.ItemsSource as ObservableCollection<CodeShemaViewModelItem> ??
                        new ObservableCollection<CodeShemaViewModelItem>();
                    value.Add(sh);
                    CodeShemaListBox.ItemsSource = null;
                    CodeShemaListBox.ItemsSource = value;
                });
            
           
        }


        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            PagesHost.GoToPage(this);
        }

        /// <summary>
        /// Clears the old details and shows the progress bar, then waits at least 500 ms before the
        /// lookup. A null connection shows a red close icon, and any other result fills the details
        /// and shows a green check.
        /// </summary>
        private async void MesCheckButton_OnClick(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                MesDbName.Text = "";
                MesConnectionId.Text = "";
                MesServerVersion.Text = "";
                MesDataSource.Text = "";
                MesDbStateIcon.Visibility = Visibility.Collapsed;
                MesDbProgressBar.Visibility = Visibility.Visible;
            });
           
            await Task.Delay(500);
            var con = await MesDataBaseClient.GetConnection();
            
            if (con != null)
            {
                Dispatcher.Invoke(() =>
                {
                    MesDbName.Text = con.DatabaseName;
                    MesConnectionId.Text = "ID : " + con.ConnectionId;
                    MesServerVersion.Text = con.ServerVersion;
                    MesDataSource.Text = $"[{con.HostName}] {con.DataSource}";
                    MesDbStateIcon.Visibility = Visibility.Visible;
                    MesDbStateIcon.Kind = PackIconKind.CheckboxMarkedCircle;
                    MesDbStateIcon.Foreground = new SolidColorBrush(Colors.LimeGreen);
                    MesDbProgressBar.Visibility = Visibility.Collapsed;
                });
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    MesDbName.Text = "";
                    MesConnectionId.Text = "";
                    MesServerVersion.Text = "";
                    MesDataSource.Text = "";
                    MesDbStateIcon.Visibility = Visibility.Visible;
                    MesDbStateIcon.Kind = PackIconKind.CloseCircle;
                    MesDbStateIcon.Foreground = new SolidColorBrush(Colors.Red);
                    MesDbProgressBar.Visibility = Visibility.Collapsed;
                });
            }
        }

        /// <summary>
        /// Uses the same sequence as the MES check but for the ProductAnalyse connection, which
        /// also shows the workstation id.
        /// </summary>
        private async void PaCheckButton_OnClick(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                PaDbName.Text = "";
                PaConnectionId.Text = "";
                PaServerVersion.Text = "";
                PaDataSource.Text = "";
                PaWorkStation.Text = "";
                PaDbStateIcon.Visibility = Visibility.Collapsed;
                PaDbProgressBar.Visibility = Visibility.Visible;
            });
            
           
            await Task.Delay(500);
            var con = await ProductAnalyseDataBaseClient.GetConnection();
            if (con != null)
            {
                Dispatcher.Invoke(() =>
                {
                    PaDbName.Text = con.Database;
                    PaConnectionId.Text = "ID : " + con.ClientConnectionId;
                    PaServerVersion.Text = con.ServerVersion;
                    PaDataSource.Text = con.DataSource;
                    PaWorkStation.Text = con.WorkstationId;
                    PaDbStateIcon.Visibility = Visibility.Visible;
                    PaDbStateIcon.Kind = PackIconKind.CheckboxMarkedCircle;
                    PaDbStateIcon.Foreground = new SolidColorBrush(Colors.LimeGreen);
                    PaDbProgressBar.Visibility = Visibility.Collapsed;
                });
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    PaDbName.Text = "";
                    PaConnectionId.Text = "";
                    PaServerVersion.Text = "";
                    PaDataSource.Text = "";
                    PaWorkStation.Text = "";
                    PaDbStateIcon.Visibility = Visibility.Visible;
                    PaDbStateIcon.Kind = PackIconKind.CloseCircle;
                    PaDbStateIcon.Foreground = new SolidColorBrush(Colors.Red);
                    PaDbProgressBar.Visibility = Visibility.Collapsed;
                });
            }
        }

        private async void AppCheckButton_OnClick(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                AppDbName.Text = "";
                AppTokenId.Text = "";
                AppDataSource.Text = "";
                AppDbStateIcon.Visibility = Visibility.Collapsed;
                AppDbProgressBar.Visibility = Visibility.Visible;
            });
            await Task.Delay(500);
            // The session check replaces the static text set at load with the values returned by
            // TestTokenAsync.
            var session = await StaticSettings.CurrentSession.TestTokenAsync();
            // A local helper used by both outcomes. It always hides the progress bar and shows the
            // state icon.
            void UpdateAppStatus(string db, string id, string source, Visibility visibility, PackIconKind icon, Color color)
            {
                AppDbName.Text = db;
                AppTokenId.Text = id;
                AppDataSource.Text = source;
                AppDbStateIcon.Visibility = visibility;
                AppDbStateIcon.Kind = icon;
                AppDbStateIcon.Foreground = new SolidColorBrush(color);
                AppDbProgressBar.Visibility = Visibility.Collapsed;
            }

            // A null session and a session without a token both count as failure.
            if (session?.Token != null)
            {
                Dispatcher.Invoke(() => UpdateAppStatus("ALLETO-NET", "ID : " + session.Token,$"[alleto.net]Session{session.SessonId}//{session.ApplicationId}", Visibility.Visible,PackIconKind.CheckboxMarkedCircle, Colors.LimeGreen));
            }
            else
            {
                Dispatcher.Invoke(() => UpdateAppStatus("", "", "", Visibility.Visible, PackIconKind.CloseCircle, Colors.Red));
            }
        }


        /// <summary>
        /// Does nothing while "N/A" (index 0) is selected. The icon shows pending, then success, or
        /// failure if anything in the try throws.
        /// </summary>
        private void PortOpenButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (PortsComboBox.SelectedIndex != 0)
            {
                Dispatcher.Invoke(() =>
                {
                    PortStateIcon.Kind = PackIconKind.HelpCircle;
                    PortStateIcon.Foreground = new SolidColorBrush(Colors.MediumPurple);
                });
                try
                {
                    // The old port is closed before a new SerialPort is created, so the same port
                    // name can be opened again.
                    StaticSettings.SerialPort?.Close();
    
                    // The baud item is unboxed with a cast. If no baud is selected, the cast
                    // throws inside the try and the icon turns red.
                    StaticSettings.SerialPort = new SerialPort(PortsComboBox.SelectedItem as string, (int)BaudRateComboBox.SelectedItem);
                    // Open throws when the port does not exist or is in use. That exception is
                    // caught below, and the settings are then left unchanged.
                    StaticSettings.SerialPort.Open();
                    // SerialPort raises DataReceived on a secondary thread. The handler writes the
                    // event type to the console.
                    StaticSettings.SerialPort.DataReceived += (o, args) =>
                    {
                        Keyboard.IsKeyDown(Enum.TryParse(args.EventType.ToString(), out Key key) ? key : Key.None);

                        Console.WriteLine(args.EventType);
                    };
                    // Disposal when "N/A" is chosen clears the stored port and baud. This way the
                    // next start does not try to reopen it. Closing the port for a reopen keeps
                    // them.
                    StaticSettings.SerialPort.Disposed += (o, args) =>
                    {
                        // Disposed can be raised off the UI thread, so the combo box index is read
                        // through Dispatcher.Invoke.
                        StaticSettings.SerialPort = null;
                        if (Dispatcher.Invoke(() => PortsComboBox.SelectedIndex) == 0)
                        {
                            StaticSettings.SettingsManager.AppSettings.ComPort = null;
                            StaticSettings.SettingsManager.AppSettings.PortBaud = null;
                            StaticSettings.SettingsManager.SaveSettings();
                        }
                        Dispatcher.Invoke(() =>
                        {
                            PortStateIcon.Kind = PackIconKind.HelpCircle;
                            PortStateIcon.Foreground = new SolidColorBrush(Colors.MediumPurple);
                        });
                    };
                    Dispatcher.Invoke(() =>
                    {
                        PortStateIcon.Kind = PackIconKind.CheckCircle;
                        PortStateIcon.Foreground = new SolidColorBrush(Colors.LimeGreen);
                    });
                    // Stores the port name and baud rate of the port that was actually opened.
                    // SettingsLoader reads them back at the next start.
                    StaticSettings.SettingsManager.AppSettings.ComPort = StaticSettings.SerialPort.PortName;
                    StaticSettings.SettingsManager.AppSettings.PortBaud = StaticSettings.SerialPort.BaudRate.ToString();
                    StaticSettings.SettingsManager.SaveSettings();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    Dispatcher.Invoke(() =>
                    {
                        PortStateIcon.Kind = PackIconKind.CloseCircle;
                        PortStateIcon.Foreground = new SolidColorBrush(Colors.Red);
                    });
                }
            }
        }

        /// <summary>
        /// Opens an empty editor for a new schema. On save, the schema is added to the view as
        /// active, appended to the stored collection and saved, and the popup is closed.
        /// </summary>
        private void AddShemaButton_OnClick(object sender, RoutedEventArgs e)
        {
            CodeShemaEditor cse = new CodeShemaEditor();
                        cse.SaveInvoke += (o, args) =>
                        {
                            var sh = cse.GetValue();
                            // AddShemaItem defaults isActive to true, which matches the flag set
                            // on the stored copy just below.
                            AddShemaItem(sh.Name, sh.Shema);
            
                            sh.IsActive = true;
                            // If the stored collection is null, the entry appears in the list but
                            // is not saved.
                            StaticSettings.SettingsManager.AppSettings.CodeShemaCollection?.Add(sh);
                            StaticSettings.SettingsManager.SaveSettings();
                            StaticSettings.ClosePopUp();
                        };

                        Dispatcher.Invoke(() =>
                        {
                            var tr = CodeShemaListBox?.ItemsSource as ObservableCollection<CodeShemaViewModelItem>;
                            if (tr != null)
                            {
                                var bln = tr != null ? tr.Select(x => x.Name).ToList() : null;
                                // Existing names are passed only when the list already has a
                                // collection. With no entries, SetDefault is not called at all.
                                cse.SetDefault(null, null, bln);
                            }
                        });

                        StaticSettings.ShowPopUp(cse);
                        StaticSettings.PopUpBaseAlignment(HorizontalAlignment.Center);
        }

        private void DownloadVersionButton_OnClick(object sender, RoutedEventArgs e)
        {
            DownloadUpdate();
        }

        private void GetVersionsButton_OnClick(object sender, RoutedEventArgs e)
        {
            GetVersionInfo();
        }

        /// <summary>
        /// Disables both buttons, hides the version panel and runs the query on a pool thread, so
        /// all UI changes inside go through Dispatcher.Invoke. The early returns leave the panel
        /// hidden and the download button disabled.
        /// </summary>
        private async void GetVersionInfo()
        {
            Dispatcher.Invoke(() =>
            {
                ButtonProgressAssist.SetIsIndicatorVisible((Button)GetVersionsButton, true);
               
                GetVersionsButton.IsEnabled = false;
                DownloadVersionButton.IsEnabled = false;
                
            });
            Dispatcher.Invoke(() => { VersionInfoPanel.Visibility = Visibility.Collapsed; });
            try
            {
                await Task.Run(async() =>
                {
                    DebugTerminal.Send("Session", "Get Versions...");
                    var vers = await StaticSettings.CurrentSession.GetVersionsAsync();
                    
                    if (vers is null) return;
                    
                    DebugTerminal.Send("Session", $"Versions : {vers.Versions?.Count}");
                    
                    if (vers.Versions is not { Count: > 0 }) return; 
                    
                    // Picks the entry whose Id equals LatestId, not the first one in the list.
                    var vi = vers.Versions.FirstOrDefault(x => x.Id == vers.LatestId);
                    if (vi == null) return;

                    if (Version.Parse(vi.Version!) > Version.Parse(StaticSettings.FileVersion))
                    {
                        
                        DebugTerminal.Send("Session", $"New Version : {vi.Version}");
                         
                        // Keeps the id so that DownloadVersionButton can start this update.
                        _lastUpdateId = vi.Id;
                                Dispatcher.Invoke(() => 
                                { 
                                    VersionInfoPanel.Visibility = Visibility.Visible;
                                    DownloadVersionButton.IsEnabled = true;
                                });
                        
                                Dispatcher.Invoke(() => 
                                { 
                                    VersionNameTextBlock.Text = $"{vi.Version} | {vi.ReleasedDate}";
                                    
                                });
                        
                                StaticSettings.NewVersionInfo = vi;
                                DebugTerminal.Send("Session", $"Avalable version : {vi.Id} | {vi.Version} | {vi.ReleasedDate}");
                            // Release notes are fetched for LatestId. A null result skips the
                            // popup, but the panel and download button have already been shown.
                            var md = await StaticSettings.CurrentSession.GetVersionMarkdownAsync((int)vers.LatestId!);
                            if (md == null) return;

                            Dispatcher.Invoke(() =>
                            {
                                // Shows the new version and its notes in an internal popup through
                                // UpdateViewPage.
                                Services.InternalPopUpHelper.ShowPopUp(new AnalyseToolWpf.PopUps.InternalPopUpArgs()
                                {
                                    Title = "Frissítés",
                                    Content = new UpdateViewPage(vi, md),
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    HorizontalContentAlignment = HorizontalAlignment.Center
                                });
                            });
                    }
                    else
                    {
                                Dispatcher.Invoke(() => 
                                { 
                                    VersionInfoPanel.Visibility = Visibility.Visible;
                                });
                                Dispatcher.Invoke(() => 
                                { 
                                    VersionNameTextBlock.Text = "Nincs új verzió";
                                     });
                    }
                });
            }
            catch (Exception e)
            {
                // Any failure, including a parse error, is sent to the debug terminal and shows
                // the same panel text as the "no newer version" branch.
                DebugTerminal.Send("Session", e.Message);
                    Dispatcher.Invoke(() => 
                    { 
                        VersionInfoPanel.Visibility = Visibility.Visible;
                    });
                Dispatcher.Invoke(() => 
                { 
                    VersionNameTextBlock.Text = "Nincs új verzió";
                     });
            }
            finally
            {
                
            // Only the check button is turned back on here. The download button keeps whatever
            // state the try block left it in.
            Dispatcher.Invoke(() =>
            {
                ButtonProgressAssist.SetIsIndicatorVisible((Button)GetVersionsButton, false);
                GetVersionsButton.IsEnabled = true;
            });
            }
        }
        
        
        
        private async void DownloadUpdate()
        {
            // Nothing to download until GetVersionInfo has stored a newer version's id.
            if (_lastUpdateId==0)return;

            UpdateWindow udw = new UpdateWindow(_lastUpdateId);
            StaticSettings.InvokeHideMainWindow();
            // ShowDialog blocks until the update window closes, and the main window stays hidden
            // during that time.
            udw.ShowDialog();
            StaticSettings.InvokeShowMainWindow();
        }

        private void EmailBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // Opens the default mail client through the mailto scheme, which needs the shell
            // (UseShellExecute is false by default on .NET).
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo.FileName = "mailto:support@analysetool.example";
            process.StartInfo.UseShellExecute = true;
            process.Start();
        }
    }
}
