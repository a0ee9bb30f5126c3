/*
 * Backs the settings page: it fills the language, baud rate and serial port choices, tests the
 * MES, PA and session connections, checks for newer application versions and manages the saved
 * code schemas. The constructor builds every command, immediately runs the three connection
 * checks, and then loads the schema list from the "Application" settings section. Each connection
 * result goes into its own DataBaseConnectionArgs object that the view binds to, and a shared
 * counter disables the check command while any check is running. The schema commands keep the
 * Schemas collection and the stored settings list in step, writing the whole list back after each
 * add, edit or remove.
 */
using AnalyseToolWpf.Controls;
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Languages;
using AnalyseToolWpf.Logging;
using AnalyseToolWpf.Pages.SettingsPage.PopUp;
using AnalyseToolWpf.PopUps;
using AnalyseToolWpf.Services;
using MaterialDesignThemes.Wpf;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json.Linq;
using Oracle.ManagedDataAccess.Client;
using SessionManager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Colors = System.Windows.Media.Colors;

namespace AnalyseToolWpf.Pages.SettingsPage;

public sealed class SettingsPageViewModel : DataObjects.ViewModelBase
{
    public SettingsPageViewModel()
    {
        
        // ToArray takes a snapshot, so packages added to LangService later are not shown until
        // Languages is reassigned.
        Languages = LangService.Packages.Values.ToArray();
        
        SearchUpdateLoading = false;
        HasNewVersion = false;
        NewVersion = new VersionInfo();
        
        // A fixed list offered for selection; nothing here checks which rates a given port
        // supports.
        BaudRates =
            [
                300,
                600,
                1200,
                2400,
                4800, 
                9600, 
                19200, 
                38400, 
                57600, 
                115200, 
                230400, 
                460800, 
                921600
            ];
        
        // Port names are read once at construction, so a device attached later is listed only
        // after PortNames is reassigned.
        PortNames = SerialPort.GetPortNames().ToList();
        
        MesDbArgs = new DataBaseConnectionArgs();
        PaDbArgs = new DataBaseConnectionArgs();
        AppDbArgs = new DataBaseConnectionArgs();
        
        // Runs the version lookup on a worker thread and sets HasNewVersion and NewVersion from
        // the result; SearchUpdateLoading brackets the whole run.
        SearchUpdates = new RelayCommand( async _ =>
        {
            SearchUpdateLoading = true;

            try
            {
                // Exceptions thrown inside Task.Run come back through this await, so the catch
                // below logs them and the finally still clears the loading flag.
                await Task.Run(async () =>
                {
                    LogManager.For("App").Info("Session", "Get Versions...");
                    
                    await Task.Delay(200);
                    var vers = await SessionHelper.GetSession.GetVersionsAsync();
                    
                    if (vers != null)
                    {
                        LogManager.For("App").Info("Session", $"Versions count : {vers.Versions?.Count}");
                        
                        if (vers.Versions is { Count: > 0 })
                        {
                            // Only the entry whose Id equals LatestId is compared; if no entry
                            // matches, HasNewVersion and NewVersion keep their previous values.
                            var vi =  vers.Versions.FirstOrDefault(x => x.Id ==  vers.LatestId);
                            if (vi != null)
                            {
                                await Task.Delay(500);
                                // Version compares the numeric components in order, so "1.10.0"
                                // counts as newer than "1.9.0" even though it sorts lower as text.
                                // A string that Version.Parse cannot read throws, and the catch
                                // below logs it.
                                if (Version.Parse(vi.Version) > Version.Parse(ApplicationHelper.Version))
                                {
                                    LogManager.For("App").Info("Session", $"New Version : {vi.Version}");
                                    HasNewVersion = true;
                                    NewVersion = vi;
                                    
                                    LogManager.
                                        For("App").Info("Session", $"Available version : {vi.Id} | {vi.Version} | {vi.ReleasedDate}");
                                }
                                else
                                    HasNewVersion = false;
                            }
                        }
                    }
                    
                });

            }
            catch (Exception e)
            {
                LogManager.For("App").Error("Session", e.Message);
            }
            finally
            {
                SearchUpdateLoading = false;
            }
            
        });
        
        // The second delegate always returns true, so the history pop-up can be opened at any
        // time.
        OpenUpdateHistory = new RelayCommand( _ =>
        {
            PopUpHelper.ShowPopUp(new InternalPopUpArgs()
            {
                CustomContent = new CommonPopUps.VersionMdViewPopUp.VersionsHistoryViewPopUp(),
                ExternalModeEnabled = false,
                BackDropEnabled = true,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Stretch
            });
        }, _ => true);
        
        UpdateApplication = new RelayCommand( (_) =>
        {
            // NewVersion starts as an empty VersionInfo rather than null, so this check passes
            // even before any search has run.
            if(NewVersion == null) return;
            
            var window = new UpdateWindow(NewVersion.Id);
            // ShowDialog blocks until the update window closes, so the main window stays hidden
            // for the whole update and reappears only afterwards.
            ApplicationHelper.HideMainWindow();
            window.ShowDialog();
            ApplicationHelper.ShowMainWindow();
        });
        
        CheckConnection = new RelayCommand(async arg =>
        {
            // A non-string argument returns before the counter is touched, so it leaves the
            // command's enabled state unchanged.
            if (arg is not string connectionName) return;

            // While a check runs, the CanExecute predicate reports false and the bound buttons
            // stay disabled.
            _dbArgsChecking++;
            ((RelayCommand)CheckConnection).RaiseCanExecuteChanged();

            // Only "MES", "PA" and "APP" are handled; any other string skips the switch, and the
            // counter is simply decremented again.
            switch (connectionName)
            {
                case "MES":
                    try
                    {
                        if (MesDbArgs == null) return;
                        
                        // Clear resets the card before the new attempt, and IsBusy stays true
                        // until a result or an error has been written.
                        MesDbArgs.Clear();
                        MesDbArgs.IsBusy = true;
                        
                        await Task.Delay(500);
                    
                        // Opens an Oracle connection through the shared MES client; its properties
                        // fill the card.
                        OracleConnection? con = await AnalyseToolQueryExtension.MesDataBaseClient.GetConnection();

                        // A null connection is shown as a failure with a red close icon, and so is a
                        // thrown exception, which is logged as well.
                        if (con != null)
                        {
                            MesDbArgs.DataBase = con.DatabaseName;
                            MesDbArgs.ConnectionId = $"ID : {con.ConnectionId}";
                            MesDbArgs.ServerVersion = con.ServerVersion;
                            // The host name and data source are combined, so host "db01" with data
                            // source "ORCL" is shown as "[db01] ORCL".
                            MesDbArgs.DataSource = $"[{con.HostName}] {con.DataSource}";
                            MesDbArgs.Foreground = new SolidColorBrush(Colors.LimeGreen);
                            MesDbArgs.Icon = PackIconKind.CheckboxMarkedCircle;
                        }
                        else
                        {
                            MesDbArgs.Foreground = new SolidColorBrush(Colors.Red);
                            MesDbArgs.Icon = PackIconKind.CloseCircle;
                        }
                        
                        MesDbArgs.IsBusy = false;
                    }
                    catch (Exception e)
                    {
                        // On an exception the card is marked as failed and IsBusy is cleared, so
                        // the busy indicator does not stay on.
                        LogManager.For("App").Error("Mes", e.Message, e);
                        MesDbArgs.Foreground = new SolidColorBrush(Colors.Red);
                        MesDbArgs.Icon = PackIconKind.CloseCircle;
                        MesDbArgs.IsBusy = false;
                    }
                    break;

                case "PA":
                    try
                    {
                        if (PaDbArgs == null) return;
                        
                        PaDbArgs.Clear();
                        PaDbArgs.IsBusy = true;
                        
                        await Task.Delay(500);

                        // Opens a SQL Server connection through the ProductAnalyse client. Unlike
                        // the MES case, it also records the workstation id and shows the data
                        // source without a host prefix.
                        SqlConnection? con = await AnalyseToolQueryExtension.ProductAnalyseDataBaseClient.GetConnection();

                        if (con != null)
                        {
                            PaDbArgs.DataBase = con.Database;
                            PaDbArgs.ConnectionId = $"ID : {con.ClientConnectionId}";
                            PaDbArgs.ServerVersion = con.ServerVersion;
                            PaDbArgs.DataSource = con.DataSource;
                            PaDbArgs.WorkStation = con.WorkstationId;
                            PaDbArgs.Foreground = new SolidColorBrush(Colors.LimeGreen);
                            PaDbArgs.Icon = PackIconKind.CheckboxMarkedCircle;
                        }
                        else
                        {
                            PaDbArgs.Foreground = new SolidColorBrush(Colors.Red);
                            PaDbArgs.Icon = PackIconKind.CloseCircle;
                        }
                        
                        PaDbArgs.IsBusy = false;
                    }
                    catch (Exception e)
                    {
                        LogManager.For("App").Error("ProductAnalyse", e.Message, e);
                        PaDbArgs.Foreground = new SolidColorBrush(Colors.Red);
                        PaDbArgs.Icon = PackIconKind.CloseCircle;
                        PaDbArgs.IsBusy = false;
                    }
                    
                    break;

                case "APP":
                    try
                    {
                        if(AppDbArgs == null) return;
                        
                        AppDbArgs.Clear();
                        AppDbArgs.IsBusy = true;

                        // The inner catch also marks the session check as failed on screen, as the
                        // database cases' catches do.
                        try
                        {
                            await Task.Delay(500);
                            // The session check counts as successful only when a session comes
                            // back with a non-null Token.
                            var session = await SessionHelper.GetSession.TestTokenAsync();
                            
                            if (session is { Token: not null })
                            {
                                AppDbArgs.DataBase = "SESSION-NET";
                                AppDbArgs.ConnectionId = $"ID : {session.Token}";
                                AppDbArgs.DataSource = $"[session.example]Session{session.SessonId}//{session.ApplicationId}";
                                AppDbArgs.Foreground = new SolidColorBrush(Colors.LimeGreen);
                                AppDbArgs.Icon = PackIconKind.CheckboxMarkedCircle;
                            }
                            else
                            {
                                AppDbArgs.Foreground = new SolidColorBrush(Colors.Red);
                                AppDbArgs.Icon = PackIconKind.CloseCircle;
                            }
                            
                        }
                        catch (Exception e)
                        {
                            LogManager.For("App").Error("Session", e.Message, e);
                            AppDbArgs.Foreground = new SolidColorBrush(Colors.Red);
                            AppDbArgs.Icon = PackIconKind.CloseCircle;
                        }
                        
                        AppDbArgs.IsBusy = false;
                    }
                    catch (Exception e)
                    {
                        // The outer catch only logs. It covers errors thrown outside the inner
                        // try, such as those from Clear or from setting IsBusy, and it leaves the
                        // icon and busy state as they were.
                        LogManager.For("App").Error("Session", e.Message, e);
                    }
                    break;
            }

            // Decrements after the switch and raises CanExecuteChanged, so the buttons are enabled
            // again once the counter is back at zero.
            _dbArgsChecking--;
            ((RelayCommand)CheckConnection).RaiseCanExecuteChanged();
        }, _ => _dbArgsChecking == 0);
        
        // Each asynchronous handler hands control back at its first await, so these three checks
        // overlap and the counter can reach three before any of them finishes.
        CheckConnection.Execute("MES");
        CheckConnection.Execute("PA");
        CheckConnection.Execute("APP");
        
        // Saved schemas are read once here from the "CodeShemaCollection" key under "Application".
        // A missing key or section leaves savedSchemas null, and the list then starts empty rather
        // than null.
        var savedSchemas = Settings.Get["Application"]?["CodeShemaCollection"]?.ToObject<List<CodeSchema>>()?
            .Select(x => new CodeSchemaItemViewModel(x)).ToList();
      
        // If the key or section is missing, savedSchemas is null here and the list starts empty.
        savedSchemas ??= [];
        
        Schemas = new ObservableCollection<CodeSchemaItemViewModel>(savedSchemas);
        
        // Opens the editor with a blank schema. The callback appends the result both to Schemas
        // and to the stored list, so both keep the same order.
        AddSchema = new RelayCommand( _ =>
        {
            var editor = new CodeSchemaEditor(new CodeSchemaItemViewModel(), (res) =>
            {
                Schemas.Add(res);
                // Re-reads the stored list instead of rebuilding it from Schemas, then appends the
                // new entry and writes back the whole list.
                var storedSchemas = Settings.Get["Application"]?["CodeShemaCollection"]?.ToObject<List<CodeSchema>>() ?? [];
                storedSchemas.Add(res.ToCodeSchema());
                
                Settings.SetPath("Application.CodeShemaCollection", storedSchemas);
                
                OnPropertyChanged(nameof(Schemas));
                
                // The pop-up is closed only after the settings have been written and the list
                // updated.
                PopUpHelper.ClosePopUp();
            });
            
            PopUpHelper.ShowPopUp(new InternalPopUpArgs()
            {
                BackDropEnabled = true,
                CustomContent = editor ,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center
            });
        });

        RemoveSchema = new RelayCommand(arg =>
        {
            if( arg is not CodeSchemaItemViewModel csi) return;
            
            // Asks for confirmation, with the schema name on its own line; anything other than a
            // true dialog result cancels the removal.
            var msgBox = new MsgBox(new MsgBoxArgs()
            {
                Buttons = MsgBoxButtons.YesNo,
                Type = MsgBoxType.Warning,
                Message = "Biztos törölni szeretnéd ezt a sémát?" + Environment.NewLine + csi.Name
            });
            
            if (msgBox.ShowDialog() != true) return;
            
            var storedSchemas = Settings.Get["Application"]?["CodeShemaCollection"]?.ToObject<List<CodeSchema>>() ?? [];
            // Removes the first stored entry whose Name and Pattern both match the item, so of two
            // identical schemas only one is deleted.
            storedSchemas.Remove(storedSchemas.Find(x => x.Name == csi.Name && x.Pattern == csi.Pattern));
            
            Settings.SetPath("Application.CodeShemaCollection", storedSchemas);
            
            Schemas.Remove(csi);
            
            OnPropertyChanged(nameof(Schemas));
        });

        EditSchema = new RelayCommand(arg =>
        {
            if(arg is not CodeSchemaItemViewModel item) return;

            // The position is captured before the editor opens and is used for both lists. This
            // relies on Schemas and the stored list having the same order.
            var idx = Schemas.IndexOf(item);
            
            var editor = new CodeSchemaEditor(item, (res) =>
            {
                var storedSchemas = Settings.Get["Application"]?["CodeShemaCollection"]?.ToObject<List<CodeSchema>>() ?? [];
                // Replaces the stored entry at the captured position and saves the whole list
                // before the visible item is replaced.
                storedSchemas[idx] = res.ToCodeSchema();
                Settings.SetPath("Application.CodeShemaCollection", storedSchemas);
                
                Schemas[idx] = res;
                
                OnPropertyChanged(nameof(Schemas));
                
                PopUpHelper.ClosePopUp();
            });
            
            PopUpHelper.ShowPopUp(new InternalPopUpArgs()
            {
                BackDropEnabled = true,
                CustomContent = editor ,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center
            });
        });

        // VersionPreviews is still null at this point, so bindings read VersionPreviewsIsEmpty as
        // true until a preview load runs.
        OnPropertyChanged(nameof(VersionPreviewsIsEmpty));
        
        // Loads every released or snapshot version for the history preview and leaves the previous
        // previews in place if the service returns nothing.
        GetVersionsPreviewCommand = new RelayCommand(async (_) =>
        {
            VersionPreviewsIsBusy = true;

            try
            {
                await Task.Run(async () =>
                {
                    LogManager.For("App").Info("Session", "Get Versions...");
                    
                    await Task.Delay(200);
                    var vers = await SessionHelper.GetSession.GetVersionsAsync();
                    
                    if (vers != null)
                    {
                        LogManager.For("App").Info("Session", $"Versions count : {vers.Versions?.Count}");
                        
                        if (vers.Versions is { Count: > 0 })
                        {
                           // Keeps versions with Released or Snapshot equal to 1 and orders them
                           // by ReleasedDate, newest first. Assigning VersionPreviews also updates
                           // VersionPreviewsIsEmpty through its setter.
                           VersionPreviews = vers.Versions.FindAll(x => x.Released == 1 || x.Snapshot == 1).Select(x => new VersionPreviewInfoViewModel( x ) ).OrderByDescending(x => x.ReleasedDate).ToArray();
                        }
                        else
                            OnPropertyChanged(nameof(VersionPreviewsIsEmpty));
                    }
                    
                });

            }
            catch (Exception e)
            {
                LogManager.For("App").Error("Session", e.Message);
            }
            finally
            {
                // Cleared in the finally block, so the busy indicator stops after an exception as
                // well.
                VersionPreviewsIsBusy = false;
            }
            
        });
    }
    
    /// <summary>
    /// The field is static, so every instance of this view model shares one theme list, and
    /// assigning Themes replaces it for all of them.
    /// </summary>
    private static List<ThemeItemViewModel> _themes =
    [
        new("Light"),
        new ("Dark")
    ];

    public List<ThemeItemViewModel> Themes
    {
        get => _themes;
        set
        {
            _themes = value;
            OnPropertyChanged(nameof(Themes));
        }
    }
    
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] 
    private LangPackage[]? _languages;
    
    public LangPackage[]? Languages
    {
        get => _languages;
        set
        {
            _languages = value;
            OnPropertyChanged(nameof(Languages));
        }
    }

    /// <summary>
    /// Recomputed on each read from the "Language" setting. It gives -1 when no package's
    /// LanguageId matches, and it raises no change notification when the setting changes.
    /// </summary>
    public int? LanguageIndex => Array.FindIndex(Languages, x =>  x.Meta.LanguageId == Settings.Get["Application"]?["Language"]?.ToObject<string>());
    
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] 
    private bool _searchUpdateLoading;
    
    public bool SearchUpdateLoading
    {
        get => _searchUpdateLoading;
        set
        {
            _searchUpdateLoading = value;
            OnPropertyChanged(nameof(SearchUpdateLoading));
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] 
    private bool _hasNewVersion;
    /// <summary>
    /// Only this class sets it: true after a newer version is found, false when the latest version
    /// is not newer.
    /// </summary>
    public bool HasNewVersion
    {
        get => _hasNewVersion;
        private set
        {
            _hasNewVersion = value;
            OnPropertyChanged(nameof(HasNewVersion));
        }
    }
    
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] 
    private VersionInfo _newVersion;
    public VersionInfo NewVersion
    {
        get => _newVersion;
        set
        {
            _newVersion = value;
            OnPropertyChanged(nameof(NewVersion));
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] 
    private List<int> _baudRates;
    
    public List<int> BaudRates
    {
        get => _baudRates;
        set
        {
            _baudRates = value;
            OnPropertyChanged(nameof(BaudRates));
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] 
    private List<string> _portNames;
    
    public List<string> PortNames
    {
        get => _portNames;
        set
        {
            _portNames = value;
            OnPropertyChanged(nameof(PortNames));
        }
    }

    /// <summary>
    /// The collection object itself never changes, so the view tracks additions and removals
    /// through the collection's own notifications.
    /// </summary>
    public ObservableCollection<CodeSchemaItemViewModel> Schemas { get; }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] 
    private DataBaseConnectionArgs _mesDbArgs;
    /// <summary>
    /// Each of the three connection objects is created once in the constructor and then updated in
    /// place, so the view binds to their inner properties.
    /// </summary>
    public DataBaseConnectionArgs MesDbArgs
    {
        get => _mesDbArgs;
        private set
        {
            _mesDbArgs = value;
            OnPropertyChanged(nameof(MesDbArgs));
        }
    }
    
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DataBaseConnectionArgs _paDbArgs;
    public DataBaseConnectionArgs PaDbArgs
    {
        get => _paDbArgs;
        private set
        {
            _paDbArgs = value;
            OnPropertyChanged(nameof(PaDbArgs));
        }
    }
    
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DataBaseConnectionArgs _appDbArgs;
    public DataBaseConnectionArgs AppDbArgs
    {
        get => _appDbArgs;
        private set
        {
            _appDbArgs = value;
            OnPropertyChanged(nameof(AppDbArgs));
        }
    }

    public ICommand SearchUpdates { get; }
    public ICommand OpenUpdateHistory { get; }
    public ICommand UpdateApplication { get; }
    
    /// <summary>
    /// While any connection check is running, its CanExecute reports false.
    /// </summary>
    public ICommand CheckConnection { get; }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] 
    private int? _selectedLanguageIndex;
    
    public int? SelectedLanguageIndex
    {
        get => _selectedLanguageIndex;
        set
        {
            _selectedLanguageIndex = value;
            OnPropertyChanged(nameof(SelectedLanguageIndex));
        }
    }
    
    public ICommand AddSchema { get; }
    
    public ICommand RemoveSchema { get; }

    public ICommand EditSchema { get; }

    /// <summary>
    /// Exposed for the view, but the constructor creates no command for it, so it stays null.
    /// </summary>
    public ICommand OrderUpSchema { get; }

    /// <summary>
    /// Like OrderUpSchema, the constructor never assigns this command.
    /// </summary>
    public ICommand OrderDownSchema { get; }

    /// <summary>How many connection checks are running.</summary>
    private int _dbArgsChecking;

    /// <summary>
    /// Read directly from DebugOptions and raises no change notification, so the view sees the
    /// value at the time it binds.
    /// </summary>
    public bool UseDebugTool => DebugTooling.DebugOptions.DebugToolInitialized;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] 
    private bool _versionPreviewsIsBusy;
    
    public bool VersionPreviewsIsBusy
    {
        get => _versionPreviewsIsBusy;
        set { _versionPreviewsIsBusy = value; OnPropertyChanged(nameof(VersionPreviewsIsBusy));  }
    }

    /// <summary>
    /// True both before any load, when the array is null, and after a load that kept no versions.
    /// </summary>
    public bool VersionPreviewsIsEmpty => VersionPreviews == null || VersionPreviews.Length == 0;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private VersionPreviewInfoViewModel[]? _versionPreviews;
    
    /// <summary>
    /// The setter also raises VersionPreviewsIsEmpty, because that property is computed from this
    /// array.
    /// </summary>
    public VersionPreviewInfoViewModel[]? VersionPreviews
    {
        get => _versionPreviews;
        private set
        {
            _versionPreviews = value;
            OnPropertyChanged(nameof(VersionPreviews));
            OnPropertyChanged(nameof(VersionPreviewsIsEmpty));
        }
    }

    public ICommand GetVersionsPreviewCommand { get; }
}
