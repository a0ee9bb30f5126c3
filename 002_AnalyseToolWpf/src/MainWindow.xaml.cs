using System.Windows;
using System.Windows.Input;
using AnalyseToolWpf.Pages.UnitSearchPage;
using AnalyseToolWpf.Services;

namespace AnalyseToolWpf;

/// <summary>
/// The main window: the header unit search over the main page. It hides while an update window
/// asks for it (ApplicationHelper.MainWindowHideStateInvoke).
/// </summary>
public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
        ApplicationHelper.MainWindowHideStateInvoke += (_, hide) =>
        {
            if (hide) Hide();
            else Show();
        };
    }

    private void HeaderSearchBox_OnKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return) Search();
    }

    private void HeaderSearchButton_OnClick(object sender, RoutedEventArgs e) => Search();

    private void Search()
    {
        if (string.IsNullOrWhiteSpace(HeaderSearchBox.Text)) return;
        UnitSearchPageHelper.GoToPageAndSearch(HeaderSearchBox.Text.Trim());
        HeaderSearchBox.Clear();
    }
}
