using System.Linq;
using System.Windows;
using AnalyseToolWpf.Services;

namespace AnalyseToolWpf;

/// <summary>
/// Shows the version chosen for the update, with its release notes, as the session server's
/// catalogue gives them.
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
        };
    }

    private void CloseButton_OnClick(object sender, RoutedEventArgs e) => Close();
}
