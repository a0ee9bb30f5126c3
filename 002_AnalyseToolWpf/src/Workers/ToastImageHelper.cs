/*
 * Copies two images embedded in the application's resources into a ToastResources folder under the
 * roaming application data folder on first use and returns file URIs to the copies. Both Ensure
 * methods follow the same steps and differ only in the resource and target file name.
 */
using System;
using System.IO;
using System.Windows;

namespace AnalyseToolWpf.Workers
{
    public static class ToastImageHelper
    {
        private static readonly Uri PackUri = new Uri("pack://application:,,,/AnalyseToolWpf;component/CustomResources/Images/AnaToolIconV2.png", UriKind.Absolute);
        private static readonly Uri BackgroundUri = new Uri("pack://application:,,,/AnalyseToolWpf;component/CustomResources/Images/BaseColorGradient.png", UriKind.Absolute);

        /// <summary>
        /// Creates the folder if needed and copies the resource only when the target file is
        /// missing, so an existing copy is never refreshed; later calls just return the URI.
        /// </summary>
        public static Uri EnsureLogoFile()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                      "AnalyseTool", "ToastResources");
            Directory.CreateDirectory(dir);

            string final = Path.Combine(dir, "AnaToolIconV2.png");

            if (!File.Exists(final))
            {
                using Stream s = Application.GetResourceStream(PackUri)?.Stream;
                using FileStream fs = File.Create(final);
                s.CopyTo(fs);
            }

            // The full local path becomes a file URI.
            return new Uri(final);
        }

        public static Uri EnsureHeroFile()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                      "AnalyseTool", "ToastResources");
            Directory.CreateDirectory(dir);

            // The background resource is saved under a name different from its resource name.
            string final = Path.Combine(dir, "AnaTool_BG.png");

            if (!File.Exists(final))
            {
                using Stream s = Application.GetResourceStream(BackgroundUri)?.Stream;
                using FileStream fs = File.Create(final);
                s.CopyTo(fs);
            }

            return new Uri(final);
        }
    }
}
