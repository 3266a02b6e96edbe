/*
 * CheckAsync asks the server for the latest release and compares it with the entry assembly's
 * version; DownloadAsync then fetches or copies that release's ZIP and unpacks it into a staging
 * folder; LaunchInstallerAndExit starts the updater on that folder. The order matters: downloading
 * needs LatestRelease from a check, and launching needs UpdateReady and the staged path from a
 * successful download. StateChanged fires after a completed check, at download start, on progress
 * and when a download ends.
 */
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Json;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using ParkingManagement.Shared.DTOs;
using ParkingManagement.Shared.Responses;

namespace ParkingManager.Services;

/// <summary>
/// Background updater: polls /api/admin/version, downloads the ZIP asset,
/// extracts it under the temp folder, and on user request launches the updater
/// with the staged folder so the update can be applied.
/// </summary>
public sealed class UpdateService
{
    /// <summary>
    /// The one shared instance; all update state lives here, so every caller sees the same flags.
    /// </summary>
    public static readonly UpdateService Instance = new();

    public bool HasUpdate { get; private set; }
    public bool UpdateReady { get; private set; }
    public bool IsDownloading { get; private set; }
    public double DownloadProgress { get; private set; }
    public AppReleaseDto? LatestRelease { get; private set; }
    public string? AvailableVersion => LatestRelease?.Version;
    public string? LastError { get; private set; }
    public event Action? StateChanged;

    /// <summary>
    /// Set only after a successful extraction and cleared on any download failure; launching
    /// refuses to run without it.
    /// </summary>
    private string? _stagedFolder;

    /// <summary>
    /// Read once; null when there is no entry assembly, and then CheckAsync never reports an
    /// update.
    /// </summary>
    private readonly Version? _currentVersion =
        Assembly.GetEntryAssembly()?.GetName().Version;
    public Version? CurrentVersion => _currentVersion;

    /// <summary>
    /// Parses the server envelope with case-insensitive property names and enums written as
    /// strings.
    /// </summary>
    private static readonly JsonSerializerOptions _jsonOpts = new()
    {
        PropertyNameCaseInsensitive = true,
        Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() },
    };

    /// <summary>
    /// Fixed folder under the system temp path; each download clears its previous zip and staging
    /// folder here.
    /// </summary>
    private static readonly string TempRoot = Path.Combine(
        Path.GetTempPath(), "ParkingManager-Updates");

    public async Task<bool> CheckAsync(CancellationToken ct = default)
    {
        try
        {
            var http = ApiService.Instance.CreatePublicClient();
            var resp = await http.GetAsync("api/admin/version", ct);
            // This and every later early return give false without raising StateChanged, leaving
            // HasUpdate at its previous value.
            if (!resp.IsSuccessStatusCode) return false;

            var envelope = await resp.Content.ReadFromJsonAsync<ApiResponse<AppReleaseDto>>(_jsonOpts, ct);
            var remote = envelope?.Data;
            if (remote is null || string.IsNullOrWhiteSpace(remote.Version)) return false;

            // Stored before the version parse, so a release with an unparsable version can still
            // be downloaded even though HasUpdate stays unchanged.
            LatestRelease = remote;
            if (!Version.TryParse(remote.Version, out var remoteVersion)) return false;
            if (_currentVersion is null) return false;
            // Build/Revision of -1 (unspecified) would block the comparison; coerce to 0 so
            // a plain "vMAJOR.MINOR.PATCH" tag against a Version whose Revision is unset
            // still resolves correctly.
            var remoteNorm = new Version(remoteVersion.Major, remoteVersion.Minor,
                Math.Max(0, remoteVersion.Build), Math.Max(0, remoteVersion.Revision));
            var localNorm = new Version(_currentVersion.Major, _currentVersion.Minor,
                Math.Max(0, _currentVersion.Build), Math.Max(0, _currentVersion.Revision));
            // Strictly greater: an equal or older remote version gives false.
            HasUpdate = remoteNorm > localNorm;

            // Only notify once the check is complete.
            StateChanged?.Invoke();

            return HasUpdate;
        }
        catch
        {
            // Network, parse and cancellation errors all end here as no update, with LastError
            // untouched.
            return false;
        }
    }

    /// <summary>
    /// Downloads the update ZIP into the local temp folder and extracts it into a staging folder.
    /// If the release asset URL is a file:// URL, the local file is copied instead of downloading.
    /// </summary>
    public async Task DownloadAsync(IProgress<double>? progress = null, CancellationToken ct = default)
    {
        // Without a checked release or its URL nothing happens, and a call while a download runs
        // returns at once rather than starting a second one.
        if (LatestRelease is null || string.IsNullOrWhiteSpace(LatestRelease.DownloadUrl)) return;
        if (IsDownloading) return;
        IsDownloading = true;
        DownloadProgress = 0;
        StateChanged?.Invoke();
        LastError = null;

        try
        {
            Directory.CreateDirectory(TempRoot);
            var zipPath = Path.Combine(TempRoot, "update.zip");
            var stageDir = Path.Combine(TempRoot, "staging");
            // Old update.* files and the previous staging folder are removed first; delete
            // failures are swallowed so a locked leftover does not stop the download, and
            // extraction later overwrites files.
            foreach (var f in Directory.GetFiles(TempRoot, "update.*")) { try { File.Delete(f); } catch { } }
            if (Directory.Exists(stageDir)) { try { Directory.Delete(stageDir, recursive: true); } catch { } }

            var url = LatestRelease.DownloadUrl!;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                // Local file: copy it instead of hitting the network, then stage-extract
                // exactly like a normal download.
                var localSource = new Uri(url).LocalPath;
                // A missing local file throws into the catch below, which stores the message in
                // LastError.
                if (!File.Exists(localSource))
                    throw new FileNotFoundException($"Lokalni update fajl nije pronađen: {localSource}");
                File.Copy(localSource, zipPath, overwrite: true);
                // A copy has no incremental progress, so it jumps straight to complete.
                DownloadProgress = 1.0;
                progress?.Report(1.0);
            }
            else
            {
                using var http = new HttpClient();
                // Returns once headers arrive, so the body streams to disk in chunks instead of
                // being buffered whole in memory.
                using var resp = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, ct);
                resp.EnsureSuccessStatusCode();
                // Without a Content-Length, total stays 0 and no progress is reported until the
                // download ends.
                long total = resp.Content.Headers.ContentLength ?? 0;

                await using var src  = await resp.Content.ReadAsStreamAsync(ct);
                await using var dest = File.Create(zipPath);
                var buf = new byte[81920];
                long read = 0;
                int n;
                while ((n = await src.ReadAsync(buf.AsMemory(0, buf.Length), ct)) > 0)
                {
                    await dest.WriteAsync(buf.AsMemory(0, n), ct);
                    read += n;
                    if (total > 0)
                    {
                        // For example, 40,960 of 163,840 bytes read gives 0.25.
                        DownloadProgress = (double)read / total;
                        progress?.Report(DownloadProgress);
                        StateChanged?.Invoke();
                    }
                }
            }

            Directory.CreateDirectory(stageDir);
            ZipFile.ExtractToDirectory(zipPath, stageDir, overwriteFiles: true);

            // Readiness is set only after extraction succeeds, so a failed or cancelled download
            // is never marked ready.
            _stagedFolder = stageDir;
            UpdateReady = true;
            DownloadProgress = 1.0;
        }
        catch (Exception ex)
        {
            // Any failure, cancellation included, clears readiness, staged path and progress and
            // keeps the message in LastError.
            UpdateReady = false;
            _stagedFolder = null;
            DownloadProgress = 0;
            LastError = ex.Message;
        }
        finally
        {
            // Runs on success and failure alike, so the busy flag is always released and listeners
            // get a final StateChanged.
            IsDownloading = false;
            StateChanged?.Invoke();
        }
    }

    /// <summary>Downloads and stages the update unless it is staged already.</summary>
    public Task DownloadAndOpenAsync(CancellationToken ct = default)
        => UpdateReady ? Task.CompletedTask : DownloadAsync(null, ct);

    public void LaunchInstallerAndExit()
    {
        // Does nothing unless a download staged a folder that still exists on disk.
        if (!UpdateReady || _stagedFolder is null || !Directory.Exists(_stagedFolder)) return;

        var psi = HotfixService.UpdaterStart(_stagedFolder);
        // Nothing is launched when the updater executable named in the start info is absent.
        if (!File.Exists(psi.FileName)) return;

        try
        {
            // A start failure is swallowed, so the caller cannot tell whether the updater
            // launched.
            Process.Start(psi);
        }
        catch { /* ignore */ }
    }

    /// <summary>
    /// Prints all four parts as stored, so an unset Build or Revision shows as -1; "?" when no
    /// version is known.
    /// </summary>
    public string CurrentVersionString =>
        CurrentVersion is { } v ? $"{v.Major}.{v.Minor}.{v.Build}.{v.Revision}" : "?";
}
