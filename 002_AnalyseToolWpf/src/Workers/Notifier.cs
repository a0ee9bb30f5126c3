/*
 * Shows desktop notifications. Notifier puts a custom balloon on a temporary tray icon and
 * disposes the icon after the timeout. Toaster sends Windows update toasts built with
 * ToastContentBuilder, and both the toast and its button carry the argument action=updateNow for
 * the activation handler.
 */
using CommunityToolkit.WinUI.Notifications;
using Hardcodet.Wpf.TaskbarNotification;
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Icon = System.Drawing.Icon;

namespace AnalyseToolWpf.Workers
{
    public static class Notifier
    {
        public static void Show(string title, string message, Action? onAction = null, int timeoutMs = 5000)
        {
            var tray = new TaskbarIcon
            {
                ToolTipText = "YourApp"
            };

            // The icon is read from the application's embedded resources, and the stream is
            // disposed once the Icon has been built from it.
            using (var s = Application.GetResourceStream(new Uri("pack://application:,,,/AnalyseToolWpf;component/CustomResources/Images/AnaToolIconV2.ico"))?.Stream)
                tray.Icon = new Icon(s); 

            var c = new CustomControls.TrayBalloon();

            tray.ShowCustomBalloon(
                c,
                PopupAnimation.Fade,
                timeoutMs);

            // The timer outlives the balloon by 150 ms, so the default 5000 ms gives 5150 ms
            // before the icon is disposed. The timer stops itself, so it ticks once, on the
            // calling thread's dispatcher.
            var t = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(timeoutMs + 150) };
            t.Tick += (_, __) => { t.Stop(); tray.Dispose(); };
            t.Start();
        }
    }

    public static class Toaster
    {
        /// <summary>
        /// Clicking the body sends action=open. The button sends action=updateNow with background
        /// activation, so pressing it does not bring the application window forward.
        /// </summary>
        public static void ShowUpdateToast(string version)
        {
            var logoPath = ToastImageHelper.EnsureLogoFile();

            new ToastContentBuilder()
                .AddArgument("src", "AnalyseTool2")
                .AddArgument("action", "open")
                .AddText("AnalyseTool2 " + version)
                .AddAppLogoOverride(logoPath)
                .AddButton(new ToastButton()
                    .SetContent("Frissítés most")
                    .AddArgument("action", "updateNow")
                    .SetBackgroundActivation())
                .Show(); // default aláírás
        }

        /// <summary>
        /// Unlike the first toast, this one converts the builder's content to XML so it can be
        /// shown as a raw notification with a tag, a group and a one-hour expiry. A null version is
        /// shown as empty text, and clicking the body also sends updateNow.
        /// </summary>
        public static void ShowUpdateToast2(string version, Uri appLogo)  // https://learn.microsoft.com/hu-hu/windows/apps/design/shell/tiles-and-notifications/adaptive-interactive-toasts?tabs=xml#specify-the-template
        {
            var logo = appLogo;

            var builder = new ToastContentBuilder()
                .AddArgument("action", "updateNow")
                .AddArgument("src", "AnalyseTool2")
                .AddText("Új verzió érhető el")
                .AddText(version ?? "", hintMaxLines: 2)
                .AddAppLogoOverride(logo, ToastGenericAppLogoCrop.Default, "AT")
                .AddButton(new ToastButton()
                    .SetContent("Frissítés most")
                    .AddArgument("action", "updateNow")
                    .SetBackgroundActivation())
                .AddHeroImage(ToastImageHelper.EnsureHeroFile());

            // The builder's XML is loaded into a WinRT XmlDocument because the ToastNotification
            // constructor takes that type.
            var xml = new Windows.Data.Xml.Dom.XmlDocument();
            xml.LoadXml(builder.GetToastContent().GetContent());

            var toast = new Windows.UI.Notifications.ToastNotification(xml)
            {
                Tag = "update",
                Group = "AnalyseTool2",
                ExpirationTime = DateTimeOffset.Now.AddHours(1)
            };

            // Ismételt küldésre régi eltüntetése:
            ToastNotificationManagerCompat.History.Remove(toast.Tag, toast.Group);
            // The notification is shown with the compat notifier, after any previous toast with
            // the same tag and group has been removed.
            ToastNotificationManagerCompat.CreateToastNotifier().Show(toast);
        }
    }
}
