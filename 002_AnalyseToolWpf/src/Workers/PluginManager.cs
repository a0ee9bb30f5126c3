/*
 * Declares the events that plugin downloads report through, together with the members for
 * downloading and listing plugins. PluginDownloadStateEventArgs carries the byte counts, file
 * details and completion flag for one download.
 */
using AnalyseToolPluginContracts;
using SessionManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading;
using System.Windows;

namespace AnalyseToolWpf.Workers;

public class PluginManager
{
    public event EventHandler<ProgressChangedEventArgs>? DownloadProgressChanged;
    public event EventHandler<AsyncCompletedEventArgs>? DownloadFileCompleted;

    public IAnalyseToolPlugin? DownloadPlugin(string onlineId)
    {
        Thread thway = new Thread(new ThreadStart(() =>
        {
            WebClient client = new WebClient();
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadProgressChanged!.Invoke);
            client.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadFileCompleted!.Invoke);
        }));

        return null;
    }

    private void DownloadStateChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
    {
    }

    public List<string> PluginLanguages()
    {

        return null;
    }

    public List<IAnalyseToolPlugin> Plugins()
    {
        return null;
    }
}

public class PluginDownloadStateEventArgs : EventArgs
{
    public double BytesIn { get; set; } = 0;
    public double TotalBytes { get; set; } = 0;
    /// <summary>
    /// Computed on each read as BytesIn / TotalBytes * 100. For example, 512 of 2048 bytes gives
    /// 25. With TotalBytes 0, the double division yields NaN or infinity instead of throwing.
    /// </summary>
    public double Percentage { get => BytesIn / TotalBytes * 100; }
    public string FileName { get; set; } = string.Empty;
    public string Path { get; set; } = string.Empty;
    public bool IsCompleted { get; set; } = false;
}
