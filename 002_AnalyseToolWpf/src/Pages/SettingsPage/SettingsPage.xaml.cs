using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using SessionManager;
using Material.Icons;
using AnalyseToolWpf.Controls;
using AnalyseToolWpf.Services;
using System.Diagnostics;

namespace AnalyseToolWpf.Pages.SettingsPage
{
    public class AssemblyInfoViewModelItem
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string Company { get; set; }
        public string ToolTipText { get; set; }
    }

    public partial class SettingsPage : UserControl
    {
        public SettingsPage()
        {
            InitializeComponent();
        }

        public async void InitVoid()
        {

        }
        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            PagesHost.GoToPage(this, -1, null);
        }

        private void PortOpenButton_OnClick(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Starting a mailto: target relies on UseShellExecute defaulting to true on .NET
        /// Framework. The system's default mail handler opens it.
        /// </summary>
        private void EmailBtn_OnClick(object sender, RoutedEventArgs e)
        {
            Process email = new Process();
            email.StartInfo.FileName = "mailto:support@analysetool.example";
            email.Start();
        }
    }
}
