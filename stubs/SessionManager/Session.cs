// Stand-in for the SessionManager client (session and update server of the app's maker, which can't
// be had). It reads the versions and their release notes from a local catalogue file, the JSON file
// that the setting ANALYSETOOL_SESSION_CATALOGUE names:
//   { "versions": [ { "id": 1, "name": "...", "version": "2.30.0.0", "released": 1, "snapshot": 0,
//                     "releasedDate": "2026-11-02", "hasMd": 1, "hasDw": 1, "shortDesc": "...",
//                     "markdown": "# Release notes ...", "file": "/path/to/AnalyseTool.exe" } ] }
// "file" is the path of a local file that stands for the version's download: DownloadVersionAsync
// copies it. Without a catalogue there are no versions and no session token.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace SessionManager
{
    public class SessionOptions
    {
        public string BaseUrl { get; set; }
        public string AppId { get; set; }
        public string Version { get; set; }
        public DelegatingLogger Logger { get; set; }
    }

    public class DelegatingLogger
    {
        private readonly Action<string> _info;
        private readonly Action<string> _warn;
        private readonly Action<string, Exception> _error;

        public DelegatingLogger(Action<string> info, Action<string> warn, Action<string, Exception> error)
        {
            _info = info;
            _warn = warn;
            _error = error;
        }

        internal void Info(string message) => _info?.Invoke(message);
        internal void Warn(string message) => _warn?.Invoke(message);
        internal void Error(string message, Exception ex) => _error?.Invoke(message, ex);
    }

    public class VersionInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public int Released { get; set; }
        public string ReleasedDate { get; set; }
        public int Snapshot { get; set; }
        public int HasMd { get; set; }
        public int HasDw { get; set; }
        public string ShortDesc { get; set; }
        internal string Markdown { get; set; }
        internal string DownloadFile { get; set; }
    }

    public class VersionsResult
    {
        public List<VersionInfo> Versions { get; set; } = new();

        /// <summary>The id of the highest released version.</summary>
        public int LatestId { get; set; }
    }

    public class TokenResult
    {
        public string Token { get; set; }
        public string SessonId { get; set; }
        public string ApplicationId { get; set; }
    }

    public class Session
    {
        internal const string Setting = "ANALYSETOOL_SESSION_CATALOGUE";

        private readonly SessionOptions _options;
        private readonly string _sessionId = Guid.NewGuid().ToString("N");

        public Session(SessionOptions options) => _options = options;

        /// <summary>A session exists while a catalogue is configured; otherwise the token is null.</summary>
        public Task<TokenResult> TestTokenAsync()
        {
            var result = new TokenResult { ApplicationId = _options.AppId };
            if (Catalogue() != null)
            {
                result.Token = $"{_options.AppId}-{_sessionId}";
                result.SessonId = _sessionId;
            }
            return Task.FromResult(result);
        }

        public Task<VersionsResult> GetVersionsAsync()
        {
            var versions = Catalogue() ?? new List<VersionInfo>();
            var latest = versions.Where(v => v.Released == 1)
                                 .OrderByDescending(v => System.Version.TryParse(v.Version, out var parsed) ? parsed : new Version())
                                 .FirstOrDefault();
            _options.Logger?.Info($"{versions.Count} versions in the catalogue");
            return Task.FromResult(new VersionsResult { Versions = versions, LatestId = latest?.Id ?? 0 });
        }

        public Task<string> GetVersionMarkdownAsync(int versionId)
            => Task.FromResult(Catalogue()?.FirstOrDefault(v => v.Id == versionId)?.Markdown);

        /// <summary>
        /// Writes the version's download file to targetPath (a copy of the file the catalogue
        /// names). False when the version has no file.
        /// </summary>
        public async Task<bool> DownloadVersionAsync(int versionId, string targetPath)
        {
            var file = Catalogue()?.FirstOrDefault(v => v.Id == versionId)?.DownloadFile;
            if (file == null) return false;
            await Task.Run(() => File.Copy(file, targetPath, true));
            return true;
        }

        private List<VersionInfo> Catalogue()
        {
            var path = Environment.GetEnvironmentVariable(Setting);
            if (string.IsNullOrWhiteSpace(path))
            {
                _options.Logger?.Warn($"No version catalogue ({Setting} is not set)");
                return null;
            }
            try
            {
                using var document = JsonDocument.Parse(File.ReadAllText(path));
                return document.RootElement.GetProperty("versions").EnumerateArray().Select(v =>
                {
                    var info = v.Deserialize<VersionInfo>(new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                    info.Markdown = v.TryGetProperty("markdown", out var md) ? md.GetString() : null;
                    info.DownloadFile = v.TryGetProperty("file", out var file) ? file.GetString() : null;
                    return info;
                }).ToList();
            }
            catch (Exception e) when (e is IOException or JsonException or KeyNotFoundException or UnauthorizedAccessException)
            {
                _options.Logger?.Error($"Catalogue {path} can't be read", e);
                return null;
            }
        }
    }
}
