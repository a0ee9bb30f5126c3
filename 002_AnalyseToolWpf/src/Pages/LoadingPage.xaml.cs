/*
 * Shows a loading screen whose background is a random picture, chosen each time the page's Loaded
 * event fires. Callers on any thread can change its status text through SetString.
 * ShowDirectoryErrorMsg reveals an error panel and attaches handlers to its two buttons. One
 * button copies the running program to the desktop, starts that copy and shuts down the
 * application; the other only shuts it down.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace AnalyseToolWpf.Pages
{
    /// <summary>
    /// Interaction logic for LoadingPage.xaml
    /// </summary>
    public partial class LoadingPage
    {
        private static readonly Random _rnd = new();

        private readonly string[] _imageFiles =
        {
            "CarBackgroundImage02.png",
            "CarBackgroundImage03.png",
            "CarBackgroundImage05.jpg",
            "CarBackgroundImage08.jpg",
            "CarBackgroundImage09.png",
            "CarBackgroundImage10.png",
            "CarBackgroundImage11.png",
            "CarBackgroundImage12.png",
            "CarBackgroundImage13.jpg",
            "CarBackgroundImage14.jpg"
        };

        private bool HasCopyToDesktop = true, HasReturn = true;
        
        public LoadingPage()
        {
            InitializeComponent();
            
            Loaded += (s, a) =>
            {
                SetRandomImage();
            };
        }
        
        private void SetRandomImage()
        {
            // Next(Length) returns 0 to Length-1, so with ten names the index is 0 to 9 and every
            // entry can be picked.
            var file = _imageFiles[_rnd.Next(_imageFiles.Length)];

            var uri = new Uri($"pack://application:,,,/CustomResources/Images/{file}", UriKind.Absolute);

            var bmp = new BitmapImage();
            bmp.BeginInit();
            bmp.UriSource = uri;
            // OnLoad reads the whole image during EndInit. Freeze then makes the bitmap read-only,
            // so it can be shared across threads.
            bmp.CacheOption = BitmapCacheOption.OnLoad;
            bmp.EndInit();
            bmp.Freeze();

            BackgroundImage.Source = bmp;
        }

        public void SetString(string text)
        {
            // Dispatcher.Invoke runs the update on the UI thread and blocks until it is done, so
            // background loading code can call this directly.
            Dispatcher.Invoke(() =>
            {
                StartUpTextBlock.Text = text;
            });
        }

        public async void ShowDirectoryErrorMsg()
        {
            Dispatcher.Invoke(() =>
            {
                DirErrorMsg.Visibility = Visibility.Visible;
            });

            MsgCopyToDesktop.Click += async (sender, args) =>
            {
                // The running program file (the exe), not the assembly, which is a library on .NET.
                var appPath = Environment.ProcessPath!;
                var desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                // Passing true overwrites a copy left on the desktop earlier. Task.Run does the
                // copy off the UI thread so the window stays responsive.
                await Task.Run(() => File.Copy(appPath, Path.Combine(desktopPath, @"AnalyseTool2.exe"), true));

                // The copy is started, and this instance shut down, only if the file is now on the
                // desktop.
                if (File.Exists(Path.Combine(desktopPath, @"AnalyseTool2.exe")))
                {
                    Process.Start(Path.Combine(desktopPath, @"AnalyseTool2.exe"));

                    Application.Current.Shutdown();
                }
            };

            MsgOk.Click += (sender, args) =>
            {
                Application.Current.Shutdown();
            };
        }
    }
}
