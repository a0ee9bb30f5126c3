using AnalyseToolWpf.Services;
using System.Windows;
using System.IO;
using SessionManager;

namespace AnalyseToolWpf.Workers;

/// <summary>
/// Fetches the file of the version chosen for the update through the session into the app's
/// update folder (%AppData%\AnalyseTool\UpdateTemp, DirectoryInfo.AppUpdateDirectory).
/// </summary>
public class UpdateManager
{
    public static string UpdateDirectory => Path.Combine(DirectoryInfo.AppDataFolder, DirectoryInfo.AppUpdateDirectory);

    /// <summary>
    /// Asks the session (the app's is SessionHelper.GetSession) for the version's file and returns
    /// the path it was written to. A version without a file throws, with the text the update window
    /// shows.
    /// </summary>
    public static async Task<string> DownloadAsync(Session session, int versionId)
    {
        var path = Path.Combine(UpdateDirectory, $"AnalyseTool_{versionId}.exe");
        Directory.CreateDirectory(UpdateDirectory);
        if (!await session.DownloadVersionAsync(versionId, path))
            throw new InvalidOperationException("Ehhez a verzióhoz nincs letölthető fájl.");
        return path;
    }
}
