/*
 * When the control loads, it collects the notes of the versions marked released and having notes
 * into one markdown text, newest first, each under a heading of name, version and release date.
 * The notes are fetched one after another, and the close button closes the popup through
 * PopUpHelper.
 */
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using AnalyseToolWpf.Services;

namespace AnalyseToolWpf.CommonPopUps.VersionMdViewPopUp;

/// <summary>
/// The release notes of every released version, newest first.
/// </summary>
public partial class VersionsHistoryViewPopUp : UserControl
{
    public VersionsHistoryViewPopUp()
    {
        InitializeComponent();
        Loaded += async (_, _) =>
        {
            var versions = await SessionHelper.GetSession.GetVersionsAsync();
            var history = new StringBuilder();
            // Version strings that do not parse sort as 0.0, so they come last; "1.10" parses as
            // newer than "1.9" and comes first.
            foreach (var version in (versions?.Versions ?? new()).Where(v => v.Released == 1 && v.HasMd == 1).OrderByDescending(v => System.Version.TryParse(v.Version, out var parsed) ? parsed : new System.Version()))
            {
                history.AppendLine($"# {version.Name} {version.Version} ({version.ReleasedDate})");
                history.AppendLine();
                history.AppendLine(await SessionHelper.GetSession.GetVersionMarkdownAsync(version.Id));
                history.AppendLine();
            }
            MarkdownViewer.Markdown = history.ToString();
        };
    }

    private void CloseButton_OnClick(object sender, RoutedEventArgs e) => PopUpHelper.ClosePopUp();
}
