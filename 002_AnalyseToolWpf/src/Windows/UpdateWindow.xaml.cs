using System.Diagnostics;
using System.Linq;
using System.Windows;
using AnalyseToolWpf.Services;
using AnalyseToolWpf.Workers;

namespace AnalyseToolWpf;

/// <summary>
/// Shows the version chosen for the update, with its release notes, as the session server's
/// catalogue gives them, then fetches its file into the update folder, starts it and shuts this app
/// down. When there is no file or the fetch fails, the window says so and nothing is started.
/// </summary>
public partial class UpdateWindow : Window
{
    public UpdateWindow(int versionId)
    {
        InitializeComponent();
        Loaded += async (_, _) =>
        {
            var versions = await SessionHelper.GetSession.GetVersionsAsync();
            var version = versions?.Versions.FirstOrDefault(v => v.Id == versionId);
            VersionText.Text = version == null ? $"#{versionId}" : $"{version.Name} {version.Version}";
            ShortDescriptionText.Text = version?.ShortDesc;
            MarkdownViewer.Markdown = await SessionHelper.GetSession.GetVersionMarkdownAsync(versionId) ?? string.Empty;

            StatusText.Text = "Letöltés...";
            DownloadProgress.Visibility = Visibility.Visible;
            try
            {
                var file = await UpdateManager.DownloadAsync(SessionHelper.GetSession, versionId);
                Process.Start(file);
                Application.Current.Shutdown();
            }
            catch (Exception e)
            {
                DownloadProgress.Visibility = Visibility.Collapsed;
                StatusText.Text = "A letöltés nem sikerült: " + e.Message;
            }
        };
    }

    private void CloseButton_OnClick(object sender, RoutedEventArgs e) => Close();
}
