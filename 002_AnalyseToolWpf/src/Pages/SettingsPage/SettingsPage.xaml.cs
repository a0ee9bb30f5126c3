using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SessionManager;
using Material.Icons;
using AnalyseToolWpf.Controls;
using AnalyseToolWpf.Logging;
using AnalyseToolWpf.Services;
using MaterialDesignThemes.Wpf;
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
        /// <summary>The barcode reader's port, while one is open.</summary>
        private SerialPort? _serialPort;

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

        /// <summary>
        /// Opens the chosen port at the chosen baud rate. Port and baud are kept in the settings only
        /// after the port opened; a failure (no port or baud chosen, port missing or busy) leaves the
        /// kept ones as they were and shows a red icon.
        /// </summary>
        private void PortOpenButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The previous port is closed first, so reopening the same port does not collide.
                _serialPort?.Close();
                _serialPort = new SerialPort(PortNameComboBox.SelectedItem as string, (int)BaudRateComboBox.SelectedItem);
                _serialPort.Open();
                Settings.SetPath("Application.ComPort", _serialPort.PortName);
                Settings.SetPath("Application.PortBaud", _serialPort.BaudRate);
                PortStateIcon.Kind = PackIconKind.CheckCircle;
                PortStateIcon.Foreground = new SolidColorBrush(Colors.LimeGreen);
            }
            catch (Exception ex)
            {
                LogManager.For("App").Error("SerialPort", ex.Message, ex);
                PortStateIcon.Kind = PackIconKind.CloseCircle;
                PortStateIcon.Foreground = new SolidColorBrush(Colors.Red);
            }
        }

        /// <summary>
        /// A mailto: target needs the shell (UseShellExecute is false by default on .NET); the
        /// system's default mail handler opens it.
        /// </summary>
        private void EmailBtn_OnClick(object sender, RoutedEventArgs e)
        {
            Process email = new Process();
            email.StartInfo.FileName = "mailto:support@analysetool.example";
            email.StartInfo.UseShellExecute = true;
            email.Start();
        }
    }
}
