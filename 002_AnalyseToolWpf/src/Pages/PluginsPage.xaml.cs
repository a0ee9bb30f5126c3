/*
 * Handles the plugins page's buttons: closing goes back through the page host, and the two contact
 * buttons each hand a URI to the shell for its default handler to open.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AnalyseToolWpf.CustomControls;
using AnalyseToolWpf.Services;
using SessionManager;

namespace AnalyseToolWpf.Pages
{
    /// <summary>
    /// Interaction logic for PluginsPage.xaml
    /// </summary>
    public partial class PluginsPage
    {
        public PluginsPage()
        {
            InitializeComponent();
        }

        private void CloseButton_OnClick(object sender, MouseButtonEventArgs e)
        {
            // Főoldalra irányítás! -1-es indexszel

            PagesHost.GoToPage(this, -1);
        }

        private void EmailBtn_OnClick(object sender, RoutedEventArgs e)
        {
            Process process = new Process();
            // Configure the process using the StartInfo properties.
            process.StartInfo.FileName = "mailto:support.contact@analysetool.example";
            // UseShellExecute lets the shell pass the mail URI to the default mail handler instead
            // of trying to run it as a program.
            process.StartInfo.UseShellExecute = true;
            process.Start();
        }

        private void TeamsBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // Opens a chat web link the same way, through the shell's default handling for web
            // addresses.
            Process.Start(new ProcessStartInfo("https://teams.microsoft.com/v2/l/chat/0/0?users=support.contact@analysetool.example") { UseShellExecute = true });
        }
    }
}
