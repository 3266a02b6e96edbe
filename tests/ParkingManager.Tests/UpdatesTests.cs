using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.Json;
using ParkingManagement.Shared.DTOs;
using ParkingManagement.Shared.Responses;
using ParkingManager.Models;
using ParkingManager.Services;
using ParkingManager.Updater;

namespace ParkingManager.Tests;

[Collection(AppStateCollection.Name)]
public class UpdatesTests : IDisposable
{
    // The services compare against the entry assembly's version (here the test host's).
    private static readonly Version Current = Assembly.GetEntryAssembly()!.GetName().Version!;
    private readonly string _dir = Directory.CreateTempSubdirectory("pm-upd-").FullName;

    public void Dispose()
    {
        EncryptedConfig.Delete(lr.sr.GL());
        AppConstants.ResetApiBaseUrl();
    }

    /// <summary>Points the API address setting at a listener on this machine that answers the version route once.</summary>
    private static void ServeRelease(AppReleaseDto release)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        var listener = new HttpListener { Prefixes = { url } };
        listener.Start();
        _ = Task.Run(async () =>
        {
            var ctx = await listener.GetContextAsync();
            ctx.Response.StatusCode = ctx.Request.Url!.AbsolutePath == "/api/admin/version" ? 200 : 404;
            await ctx.Response.OutputStream.WriteAsync(
                JsonSerializer.SerializeToUtf8Bytes(new ApiResponse<AppReleaseDto> { Success = true, Data = release }));
            ctx.Response.Close();
            listener.Stop();
        });
        EncryptedConfig.Set(lr.sr.GL(), url);
        AppConstants.ResetApiBaseUrl();
    }

    [Fact]
    public async Task StagedUpdateFromZip_IsHandedToTheUpdater()
    {
        var zip = Path.Combine(_dir, "release.zip");
        using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
        {
            using (var w = new StreamWriter(archive.CreateEntry("ParkingManager.dll").Open())) w.Write("new");
            using (var w = new StreamWriter(archive.CreateEntry("de/ParkingManager.resources.dll").Open())) w.Write("de");
        }
        ServeRelease(new AppReleaseDto { Version = $"{Current.Major + 1}.0.0", DownloadUrl = new Uri(zip).AbsoluteUri });
        var svc = new UpdateService();

        Assert.True(await svc.CheckAsync());
        await svc.DownloadAsync();
        Assert.True(svc.UpdateReady, svc.LastError);

        var staged = Path.Combine(Path.GetTempPath(), "ParkingManager-Updates", "staging");
        var psi = HotfixService.UpdaterStart(staged);
        var install = Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);
        // The exe is the updater project's own, beside the app; its arguments are <install_dir> <new_files_dir>.
        Assert.Equal(typeof(FileCopier).Assembly.GetName().Name + ".exe", Path.GetFileName(psi.FileName));
        Assert.Equal(install, Path.GetDirectoryName(psi.FileName));
        Assert.Equal(new[] { install, staged }, psi.ArgumentList);
        Assert.Equal("de", File.ReadAllText(Path.Combine(psi.ArgumentList[1], "de", "ParkingManager.resources.dll")));
    }

    [Theory]
    [InlineData(0, 1, true)]   // same major, newer minor
    [InlineData(0, 0, false)]  // the same version, written with three parts
    [InlineData(-1, 5, false)] // older major, even with a higher minor
    public async Task UpdateIsOfferedOnlyForANewerVersion(int major, int minor, bool offered)
    {
        ServeRelease(new AppReleaseDto { Version = $"{Current.Major + major}.{Current.Minor + minor}.{Current.Build}" });
        var svc = new UpdateService();

        Assert.Equal(offered, await svc.CheckAsync());
        Assert.Equal(offered, svc.HasUpdate);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task HotfixIsStagedOnlyWhenItsFileHashMatches(bool hashMatches)
    {
        var payload = Path.Combine(_dir, "Patch.dll");
        File.WriteAllText(payload, "patched");
        var hash = Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(payload)));
        var manifest = new HotfixManifest
        {
            Version = $"{Current.Major + 1}.0.0.1",
            Files = { new HotfixFile { Name = "Patch.dll", Url = new Uri(payload).AbsoluteUri, Sha256 = hashMatches ? hash : new string('0', 64) } },
        };
        var manifestPath = Path.Combine(_dir, "manifest.json");
        File.WriteAllText(manifestPath, JsonSerializer.Serialize(manifest));
        var svc = new HotfixService();

        Assert.True(await svc.CheckAsync(new Uri(manifestPath).AbsoluteUri));
        await svc.DownloadAndVerifyAsync();

        Assert.Equal(hashMatches, svc.HotfixReady);
        Assert.Equal(hashMatches, svc.LastError is null);
        Assert.Equal(hashMatches, File.Exists(Path.Combine(Path.GetTempPath(), "ParkingManagerHotfix", manifest.Version, "Patch.dll")));
    }

    [Fact]
    public void UpdaterCopiesSubfoldersAndSkipsProtectedFiles()
    {
        var newFiles = Path.Combine(_dir, "new");
        var install = Path.Combine(_dir, "install");
        foreach (var f in new[] { "ParkingManager.dll", "de/ParkingManager.resources.dll", "appsettings.json", "Updater.exe", "sub/updater.DLL" })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(newFiles, f))!);
            File.WriteAllText(Path.Combine(newFiles, f), "new");
        }
        Directory.CreateDirectory(install);
        File.WriteAllText(Path.Combine(install, "appsettings.json"), "mine");
        var last = (0, 0);

        FileCopier.CopyAll(newFiles, install, (done, total, _) => last = (done, total));

        Assert.Equal("new", File.ReadAllText(Path.Combine(install, "ParkingManager.dll")));
        Assert.Equal("new", File.ReadAllText(Path.Combine(install, "de", "ParkingManager.resources.dll")));
        Assert.Equal("mine", File.ReadAllText(Path.Combine(install, "appsettings.json")));
        Assert.False(File.Exists(Path.Combine(install, "Updater.exe")));
        Assert.False(File.Exists(Path.Combine(install, "sub", "updater.DLL")));
        Assert.Equal((5, 5), last);
    }
}
