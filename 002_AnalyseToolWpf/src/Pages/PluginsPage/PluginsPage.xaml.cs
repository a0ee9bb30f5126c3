/*
 * Code-behind for the plugins page. A close handler asks the page host to leave this page. Two
 * buttons hand contact targets to the Windows shell, so the default mail client or browser opens
 * them.
 */
using AnalyseToolWpf.Services;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CodingSeb.Localization;
using AnalyseToolWpf.DataObjects;
using MaterialDesignThemes.Wpf;

namespace AnalyseToolWpf.Pages.PluginsPage
{
    /// <summary>
    /// Interaction logic for PluginsPage.xaml
    /// </summary>
    public partial class PluginsPage : UserControl
    {
        public PluginsPage()
        {
            InitializeComponent();
        }

        private void CloseButton_OnClick(object sender, MouseButtonEventArgs e)
        {
            // Navigation goes through PagesHost, with this page and -1 as the arguments; the page
            // does not close itself.
            PagesHost.GoToPage(this, -1);
        }

        private void EmailBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // Through the shell (not the default on .NET), a mailto target opens in the default
            // mail client.
            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            proc.StartInfo.FileName = "mailto:tool.support@contact.example";
            proc.StartInfo.UseShellExecute = true;
            proc.Start();
        }

        private void TeamsBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // Uses the same shell route as the mail button, written as a single call with a
            // ProcessStartInfo. Without UseShellExecute, starting a link target fails.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://teams.microsoft.com/v2/l/chat/0/0?users=tool.support@contact.example") { UseShellExecute = true });
        }
    }
}
