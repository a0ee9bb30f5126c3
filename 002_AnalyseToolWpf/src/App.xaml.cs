/*
 * Starts the WPF application in a fixed order. The JSON settings store and languages are set up
 * first. A handler then routes every later settings change to the UI thread, and the stored
 * Application values are replayed. A borderless splash window hosting the loading page stays up
 * while both databases are connected, and only afterwards is the main window created. On exit the
 * log is flushed.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using AnalyseTool.Resources;
using AnalyseToolQueryExtension;
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Languages;
using AnalyseToolWpf.Logging;
using AnalyseToolWpf.Pages;
using AnalyseToolWpf.Services;
using Newtonsoft.Json.Linq;

namespace AnalyseToolWpf;

/// <summary>
/// The start of the UI: settings and languages first, then the databases while the loading page
/// shows, then the main window.
/// </summary>
public partial class App : Application
{
    /// <summary>The settings file, in the app-data folder.</summary>
    public static string SettingsFile => Path.Combine(Workers.DirectoryInfo.AppDataFolder, "Settings.json");

    /// <summary>The settings a new settings file starts with.</summary>
    public static JObject DefaultSettings() => new()
    {
        ["Application"] = new JObject
        {
            ["Language"] = LangService.CurrentLanguageId,
            ["Theme"] = "Light",
            ["ExtendWindow"] = false,
            ["HardwareOnly"] = true,
            ["LockScreenBlock"] = false,
            ["ComPort"] = string.Empty,
            ["PortBaud"] = 9600,
            ["CodeShemaCollection"] = new JArray(),
        },
    };

    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        // Until the mode changes below, closing a window does not end the process, so startup
        // survives while the splash is the only window.
        ShutdownMode = ShutdownMode.OnExplicitShutdown;

        Settings.Initialize(SettingsFile, 1, DefaultSettings);
        LangService.Init();
        // Dispatcher.Invoke runs each apply on the UI thread, whichever thread raises Changed.
        Settings.Changed += (_, args) => Dispatcher.Invoke(() => ApplySetting(args.Path, args.NewValue));
        // The handler is attached first so that the values replayed here reach ApplySetting.
        Settings.ReplayAllChanged("Application");

        var loadingPage = new LoadingPage();
        var splash = new Window
        {
            Content = loadingPage,
            Width = 640,
            Height = 360,
            WindowStyle = WindowStyle.None,
            ResizeMode = ResizeMode.NoResize,
            WindowStartupLocation = WindowStartupLocation.CenterScreen,
        };
        splash.Show();

        loadingPage.SetString("Csatlakozás az adatbázisokhoz...");
        // When either database is down, the error text stays on screen for three seconds, and then
        // the main window opens anyway.
        if (!await ConnectDatabases(loadingPage)) await Task.Delay(3000);

        MainWindow = new MainWindow();
        MainWindow.Show();
        // The mode is switched only after the main window is shown, so closing the splash next
        // does not end the app, while closing the main window later does.
        ShutdownMode = ShutdownMode.OnMainWindowClose;
        splash.Close();
    }

    /// <summary>
    /// Connects the MES and the ProductAnalyse database; a connection that fails is named on the
    /// loading page. True when both are up.
    /// </summary>
    private static async Task<bool> ConnectDatabases(LoadingPage loadingPage)
    {
        var terminal = new QueryTerminal();
        await terminal.Connect(ConnectionType.MesDataBase);
        await terminal.Connect(ConnectionType.ProductAnalyseDataBase);

        // The two checks differ: MES counts as up when any connection object comes back,
        // ProductAnalyse only when its connection reports Open.
        bool mes = await MesDataBaseClient.GetConnection(false, true) != null;
        bool pa = (await ProductAnalyseDataBaseClient.GetConnection(false, true))?.State == System.Data.ConnectionState.Open;
        if (!mes || !pa)
            loadingPage.SetString((mes ? "" : "A MES adatbázis nem érhető el. ") + (pa ? "" : "A ProductAnalyse adatbázis nem érhető el."));
        return mes && pa;
    }

    /// <summary>The settings that no page applies: language, theme, hardware acceleration, screen lock.</summary>
    private static void ApplySetting(string path, JToken value)
    {
        // A value that fails to convert, such as a non-boolean for HardwareOnly, is logged and
        // skipped, so it cannot escape the Changed handler.
        try
        {
            // Paths not listed here are ignored.
            switch (path)
            {
                case "Application.Language":
                    LangService.Apply(value.ToObject<string>());
                    break;
                case "Application.Theme":
                    ThemeManager.Apply(value.ToObject<string>());
                    break;
                case "Application.HardwareOnly":
                    HardwareHelper.EnabledHardwareAcceleration(value.ToObject<bool>());
                    break;
                case "Application.LockScreenBlock":
                    LockScreenHelper.ScreenTimeOutIgnore = value.ToObject<bool>();
                    break;
            }
        }
        catch (Exception ex)
        {
            LogManager.For("App").Error("Settings", $"{path}: {ex.Message}", ex);
        }
    }

    protected override void OnExit(ExitEventArgs e)
    {
        // Flushing happens before base.OnExit so pending log entries are written before shutdown
        // finishes.
        LogManager.FlushAndShutdown();
        base.OnExit(e);
    }
}
