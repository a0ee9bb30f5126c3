/*
 * These tests run UpdateManager.DownloadAsync against a catalogue file written for each test.
 * WithCatalogue points the session at that file through environment variables and restores them
 * afterwards. One version names a local file that must be copied into the update folder under the
 * version's id. The other has no file and must fail with the window's message.
 */
using AnalyseToolWpf.Workers;
using SessionManager;
using Xunit;

namespace AnalyseToolWpf.Tests;

/// <summary>
/// What the update window does with the chosen version: its file, as the catalogue names it, is
/// fetched into the update folder; a version without a file ends in the text the window shows.
/// </summary>
public class UpdateManagerTests
{
    /// <summary>
    /// One Session with default options serves both tests.
    /// </summary>
    private static readonly Session Session = new(new SessionOptions());

    /// <summary>
    /// Writes the given version entries into a JSON catalogue, sets both variables and runs the
    /// test body. The old values are put back even if the body throws, and a null old value removes
    /// the variable again.
    /// </summary>
    private static async Task WithCatalogue(string versions, Func<Task> run)
    {
        // A unique name per call, so both tests can each keep their own catalogue.
        var catalogue = Path.Combine(DebugConsole.ConfigHome, "Catalogue-" + Guid.NewGuid().ToString("N") + ".json");
        Directory.CreateDirectory(DebugConsole.ConfigHome);
        File.WriteAllText(catalogue, "{ \"versions\": [ " + versions + " ] }");
        var (oldCatalogue, oldConfig) = (Environment.GetEnvironmentVariable("ANALYSETOOL_SESSION_CATALOGUE"),
                                         Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"));
        // %AppData% is the tests' own folder, as for the debug tool's saves.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", DebugConsole.ConfigHome);
        Environment.SetEnvironmentVariable("ANALYSETOOL_SESSION_CATALOGUE", catalogue);
        try { await run(); }
        finally
        {
            Environment.SetEnvironmentVariable("ANALYSETOOL_SESSION_CATALOGUE", oldCatalogue);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
        }
    }

    [Fact]
    public async Task TheVersionsFileIsFetchedIntoTheUpdateFolder()
    {
        var source = Path.Combine(DebugConsole.ConfigHome, "AnalyseTool-" + Guid.NewGuid().ToString("N") + ".exe");
        // Arbitrary content, compared byte for byte with the downloaded copy.
        var bytes = new byte[] { 0x4d, 0x5a, 0x90, 0x00, 0x03 };

        // Backslashes are doubled so a Windows path stays a valid JSON string.
        await WithCatalogue($"{{ \"id\": 913001, \"hasDw\": 1, \"file\": \"{source.Replace("\\", "\\\\")}\" }}", async () =>
        {
            File.WriteAllBytes(source, bytes);
            // Recorded so that cleanup deletes the update folder only if this test created it;
            // Directory.Delete without recursion fails on a non-empty folder.
            var existed = Directory.Exists(UpdateManager.UpdateDirectory);
            // The expected name is AnalyseTool_ followed by the version id.
            var path = Path.Combine(UpdateManager.UpdateDirectory, "AnalyseTool_913001.exe");
            try
            {
                Assert.Equal(path, await UpdateManager.DownloadAsync(Session, 913001));
                Assert.Equal(bytes, File.ReadAllBytes(path));
            }
            finally
            {
                File.Delete(path);
                if (!existed) Directory.Delete(UpdateManager.UpdateDirectory);
            }
        });
    }

    [Fact]
    public async Task AVersionWithoutAFileEndsInTheWindowsText()
    {
        InvalidOperationException failure = null;
        // This version has hasDw 0 and no file key. The exception is captured inside so its
        // message can be checked after the variables are restored.
        await WithCatalogue("{ \"id\": 913002, \"hasDw\": 0 }", async () =>
            failure = await Assert.ThrowsAsync<InvalidOperationException>(() => UpdateManager.DownloadAsync(Session, 913002)));

        Assert.Equal("Ehhez a verzióhoz nincs letölthető fájl.", failure.Message);
    }
}
