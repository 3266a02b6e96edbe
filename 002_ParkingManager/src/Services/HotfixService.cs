/*
 * Checks a JSON manifest for a hotfix newer than the running build, downloads the listed files
 * into a temporary staging folder with a SHA-256 check, and passes them to Updater.exe. CheckAsync
 * must run first because it sets LatestManifest. DownloadAndVerifyAsync needs that manifest and
 * sets _stagingDir and HotfixReady. ApplyAndRestart runs only when both are set. Progress and
 * results are exposed through the properties, and StateChanged fires after each change so a UI can
 * redraw.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using ParkingManager.Models;

namespace ParkingManager.Services
{
    /// <summary>
    /// 業務ロジックに触れないパッチ（差し替えファイル群）を設定ファイルURLから取得し、適用する。
    /// </summary>
    public sealed class HotfixService
    {
        /// <summary>
        /// A single shared instance, so the manifest, staging folder and flags carry over between
        /// the check, download and apply calls.
        /// </summary>
        public static readonly HotfixService Instance = new();

        private static readonly JsonSerializerOptions JsonOptions = new() { PropertyNameCaseInsensitive = true };
        /// <summary>
        /// Each manifest version gets its own subfolder under the user's temp directory.
        /// </summary>
        private static readonly string StagingRoot = Path.Combine(Path.GetTempPath(), "ParkingManagerHotfix");
        /// <summary>
        /// GetEntryAssembly can return null, in which case CheckAsync never offers a hotfix and the
        /// version string reads as unknown.
        /// </summary>
        private readonly Version? _currentVersion =
            System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version;
        /// <summary>
        /// Set only after every file has been verified, and cleared when a download fails.
        /// </summary>
        private string? _stagingDir;

        public bool IsChecking { get; private set; }
        public bool HasHotfix { get; private set; }
        public bool VersionTooOld { get; private set; }
        public bool HotfixReady { get; private set; }
        public bool IsDownloading { get; private set; }
        public double DownloadProgress { get; private set; }
        public HotfixManifest? LatestManifest { get; private set; }
        public string? LastError { get; private set; }

        public Version? CurrentVersion => _currentVersion;

        public string CurrentVersionString
        {
            // Unlike Normalize, this prints undefined components as -1.
            get => _currentVersion is null
                ? "不明"
                : $"{_currentVersion.Major}.{_currentVersion.Minor}.{_currentVersion.Build}.{_currentVersion.Revision}";
        }

        /// <summary>
        /// Raised at the start and end of each operation and after each downloaded file.
        /// </summary>
        public event Action? StateChanged;

        private static Version Normalize(Version v)
            => new(v.Major, v.Minor, Math.Max(0, v.Build), Math.Max(0, v.Revision));

        /// <summary>
        /// Resolves relative against baseDir and rejects any result outside it. With base
        /// C:\stage\1.0, "..\x.dll" resolves to C:\stage\x.dll, fails the "C:\stage\1.0\" prefix
        /// test and throws. The trailing separator also rejects a sibling such as C:\stage\1.0x.
        /// </summary>
        private static string CombineWithin(string baseDir, string relative)
        {
            var root = Path.GetFullPath(baseDir);
            var full = Path.GetFullPath(Path.Combine(root, relative));
            var prefix = Path.EndsInDirectorySeparator(root) ? root : root + Path.DirectorySeparatorChar;
            if (!full.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException($"パッチのパスが不正です: {relative}");
            return full;
        }

        /// <summary>設定ファイルを読み、適用対象の修正が有るか調べる。</summary>
        public async Task<bool> CheckAsync(string? manifestUrlOverride = null, CancellationToken ct = default)
        {
            // HotfixReady is not reset here, so a completed download stays ready across a
            // re-check.
            IsChecking = true;
            LastError = null;
            VersionTooOld = false;
            HasHotfix = false;
            StateChanged?.Invoke();
            try
            {
                var url = manifestUrlOverride ?? AppConstants.HotfixManifestUrl;
                HotfixManifest? manifest;

                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    var path = new Uri(url).LocalPath;
                    if (!File.Exists(path)) return false;
                    var json = await File.ReadAllTextAsync(path, ct);
                    manifest = JsonSerializer.Deserialize<HotfixManifest>(json, JsonOptions);
                }
                else
                {
                    using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                    manifest = await http.GetFromJsonAsync<HotfixManifest>(url, JsonOptions, ct);
                }

                // A manifest with no version or no files counts as no hotfix.
                if (manifest == null || string.IsNullOrWhiteSpace(manifest.Version) || manifest.Files.Count == 0)
                    return false;

                // Stored before the version checks, so it remains set even when a later check
                // returns false.
                LatestManifest = manifest;

                if (_currentVersion == null || !Version.TryParse(manifest.Version, out var target))
                    return false;

                var cur = Normalize(_currentVersion);
                var tgt = Normalize(target);
                if (tgt <= cur) return false;

                // Skips a version already recorded by RecordApplied or a later one. An unparseable
                // stored value is ignored.
                if (Version.TryParse(LocalAppConfig.Instance.LastAppliedHotfixVersion, out var applied)
                    && Normalize(applied) >= tgt)
                    return false;

                // When the running build is below BaseVersionMin, the hotfix is withheld and
                // VersionTooOld is raised so the UI can ask for a full update.
                if (!string.IsNullOrWhiteSpace(manifest.BaseVersionMin) &&
                    Version.TryParse(manifest.BaseVersionMin, out var minVer) && cur < Normalize(minVer))
                {
                    VersionTooOld = true;
                    return false;
                }

                HasHotfix = true;
                return true;
            }
            catch (Exception ex)
            {
                // Failures are reported through LastError instead of being thrown.
                LastError = ex.Message;
                return false;
            }
            finally
            {
                // Runs on every exit, including the early returns, so IsChecking never stays
                // stuck.
                IsChecking = false;
                StateChanged?.Invoke();
            }
        }

        /// <summary>各ファイルを取得してSHA-256照合する。</summary>
        public async Task DownloadAndVerifyAsync(IProgress<double>? progress = null, CancellationToken ct = default)
        {
            // Ignores a second call while a download is running.
            if (LatestManifest == null || IsDownloading) return;
            IsDownloading = true;
            DownloadProgress = 0;
            LastError = null;
            HotfixReady = false;
            StateChanged?.Invoke();

            try
            {
                // The folder is recreated empty so files from an earlier attempt cannot mix with
                // this one, and the version string itself goes through the containment check.
                var staging = CombineWithin(StagingRoot, LatestManifest.Version);
                if (Directory.Exists(staging)) Directory.Delete(staging, true);
                Directory.CreateDirectory(staging);

                // One client serves every file, and each request has a two-minute timeout.
                using var http = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };

                var done = 0;
                foreach (var file in LatestManifest.Files)
                {
                    var destPath = CombineWithin(staging, file.Name);

                    if (file.Url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                    {
                        var localPath = new Uri(file.Url).LocalPath;
                        if (!File.Exists(localPath))
                            throw new FileNotFoundException($"ローカルファイルが見つかりません: {localPath}");
                        File.Copy(localPath, destPath, overwrite: true);
                    }
                    else
                    {
                        // ResponseHeadersRead streams the body to disk instead of buffering the
                        // whole file in memory.
                        using var response = await http.GetAsync(file.Url, HttpCompletionOption.ResponseHeadersRead, ct);
                        response.EnsureSuccessStatusCode();
                        await using var src = await response.Content.ReadAsStreamAsync(ct);
                        // The inner using closes the file before the hash step reads it back.
                        await using (var dst = File.Create(destPath))
                            await src.CopyToAsync(dst, ct);
                    }

                    // SHA-256照合
                    var actual = Convert.ToHexString(SHA256.HashData(await File.ReadAllBytesAsync(destPath, ct))).ToLowerInvariant();
                    // A mismatched file is deleted and the whole download fails.
                    if (!string.Equals(actual, file.Sha256, StringComparison.OrdinalIgnoreCase))
                    {
                        File.Delete(destPath);
                        throw new InvalidOperationException($"ハッシュ不一致: {file.Name}（ファイル破損の恐れ）");
                    }

                    done++;
                    // Progress is the share of completed files; with three files it reports 0.33,
                    // 0.67 and 1.0.
                    DownloadProgress = (double)done / LatestManifest.Files.Count;
                    progress?.Report(DownloadProgress);
                    StateChanged?.Invoke();
                }

                // Reached only if every file in the loop passed.
                _stagingDir = staging;
                HotfixReady = true;
            }
            catch (Exception ex)
            {
                // Files verified before the failure stay in staging, but with _stagingDir null
                // ApplyAndRestart refuses to run.
                HotfixReady = false;
                _stagingDir = null;
                LastError = ex.Message;
            }
            finally
            {
                IsDownloading = false;
                StateChanged?.Invoke();
            }
        }

        private void BackupCurrent()
        {
            if (LatestManifest == null) return;
            try
            {
                // The trailing separator is trimmed here and added back by CombineWithin.
                var install = AppContext.BaseDirectory.TrimEnd('\\', '/');
                // Each run gets a new timestamped folder. Files that do not yet exist in the
                // install are not backed up.
                var backupDir = Path.Combine(AppPaths.BaseDir, "backup", DateTime.Now.ToString("yyyyMMdd_HHmmss"));
                Directory.CreateDirectory(backupDir);
                foreach (var file in LatestManifest.Files)
                {
                    var src = CombineWithin(install, file.Name);
                    if (File.Exists(src))
                        File.Copy(src, CombineWithin(backupDir, file.Name), overwrite: true);
                }
            }
            catch { /* バックアップ失敗は適用を止めない */ }
        }

        /// <summary>差し替え実行（退避・マーカー記録・アップデーター委譲・アプリ終了）。</summary>
        public void ApplyAndRestart()
        {
            // Requires a finished, verified download whose staging folder still exists.
            if (!HotfixReady || LatestManifest == null || _stagingDir == null || !Directory.Exists(_stagingDir))
                return;

            var psi = UpdaterStart(_stagingDir);
            // If the updater is missing, nothing is backed up or recorded.
            if (!File.Exists(psi.FileName)) return;

            BackupCurrent();

            try
            {
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                // Nothing was installed: the hotfix is not recorded as applied and stays on offer.
                LastError = ex.Message;
                return;
            }

            // The version is recorded only after the updater process has started, and then this
            // app exits with code 0.
            RecordApplied();
            Environment.Exit(0);
        }

        /// <summary>
        /// The hand-off of hotfixes and updates to the updater beside the app:
        /// <c>Updater.exe &lt;install_dir&gt; &lt;new_files_dir&gt;</c>.
        /// </summary>
        internal static ProcessStartInfo UpdaterStart(string stagedFolder)
        {
            // ArgumentList passes each path as a separate argument, so spaces in a path need no
            // manual quoting.
            var install = AppContext.BaseDirectory.TrimEnd('\\', '/');
            return new ProcessStartInfo(Path.Combine(install, "Updater.exe"))
            {
                ArgumentList = { install, stagedFolder },
                UseShellExecute = true,
            };
        }

        /// <summary>
        /// Saves the applied version so that CheckAsync stops offering it, then appends a history
        /// line. Errors are swallowed.
        /// </summary>
        private void RecordApplied()
        {
            if (LatestManifest == null) return;
            try
            {
                var cfg = LocalAppConfig.Instance;
                cfg.LastAppliedHotfixVersion = LatestManifest.Version;
                cfg.Save();

                var log = Path.Combine(AppPaths.BaseDir, "hotfix-history.txt");
                // Logs the first 12 hex characters of each hash; Math.Min keeps a shorter hash
                // from throwing.
                var files = string.Join(",", LatestManifest.Files.Select(f => f.Sha256[..Math.Min(12, f.Sha256.Length)]));
                File.AppendAllText(log, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {CurrentVersionString} -> {LatestManifest.Version} [{files}]{Environment.NewLine}");
            }
            catch { }
        }
    }
}
