/*
 * Shows a loading text, then on Loaded fetches the version list and this version's markdown from
 * the session and swaps in an UpdateViewPage; if the list is missing or lacks the id, the loading
 * text stays.
 */
using System.Linq;
using System.Windows.Controls;
using AnalyseToolWpf.Pages;
using AnalyseToolWpf.Services;

namespace AnalyseToolWpf.CommonPopUps.VersionMdViewPopUp;

/// <summary>
/// The release notes of one version, shown by UpdateViewPage once they are loaded.
/// </summary>
public class VersionMdViewPopUp : ContentControl
{
    public VersionMdViewPopUp(int versionId)
    {
        MinWidth = 600;
        MinHeight = 400;
        Content = new TextBlock { Text = "Betöltés...", Margin = new System.Windows.Thickness(8) };
        Loaded += async (_, _) =>
        {
            var versions = await SessionHelper.GetSession.GetVersionsAsync();
            var version = versions?.Versions.FirstOrDefault(v => v.Id == versionId);
            var markdown = await SessionHelper.GetSession.GetVersionMarkdownAsync(versionId);
            // A missing markdown becomes an empty string, so the page still opens with the
            // version's data.
            if (version != null) Content = new UpdateViewPage(version, markdown ?? string.Empty);
        };
    }
}
