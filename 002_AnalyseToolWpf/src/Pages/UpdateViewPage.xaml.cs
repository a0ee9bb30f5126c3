/*
 * Shows Markdown release notes and offers update or cancel. Only the version Id is kept, and the
 * Update button passes it to an UpdateWindow opened modally, so the handler waits until that
 * window closes.
 */
using System.Windows;
using System.Windows.Controls;

using SessionManager;

namespace AnalyseToolWpf.Pages;

/// <summary>
/// Logica di interazione per UpdateViewPage.xaml
/// </summary>
public partial class UpdateViewPage : UserControl
{
    private readonly int _lastUpdateId;
    public UpdateViewPage(VersionInfo versionInfo, string md) {
        InitializeComponent();

        MarkdownViewer.Markdown = md;
        _lastUpdateId = versionInfo.Id;
    }

    private void UpdateButton_OnClick(object sender, RoutedEventArgs e) {
        UpdateWindow updateWin = new UpdateWindow(_lastUpdateId);
        updateWin.ShowDialog();
    }

    private void CancelButton_OnClick(object sender, RoutedEventArgs e) => AnalyseToolWpf.Services.PopUpHelper.ClosePopUp();
}
