using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using ParkingManager.Services;

namespace ParkingManager.Tests;

/// <summary>
/// Points HOME at a fresh temporary folder before any test runs, so the client's data folder
/// (AppPaths.BaseDir under the user's documents) and its local database land there.
/// </summary>
internal static class TestHome
{
    public static readonly string Dir = Path.Combine(Path.GetTempPath(), "pm-tests-" + Guid.NewGuid().ToString("N"));

    /// <summary>The loopback address ApiService.Instance keeps from its start; tests answer on it.</summary>
    public static string ApiUrl { get; private set; } = "";

    [ModuleInitializer]
    internal static void Init()
    {
        // The documents folder must exist, or the user's documents path reads as empty here.
        Directory.CreateDirectory(Path.Combine(Dir, "Documents"));
        Environment.SetEnvironmentVariable("HOME", Dir);
        Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", null);

        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        ApiUrl = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        EncryptedConfig.SetApiUrl(ApiUrl);
        AppConstants.ResetApiBaseUrl();
        _ = ApiService.Instance;
    }
}

/// <summary>Tests that touch the client's static state (data folder, local database, session) run one at a time.</summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public class AppStateCollection
{
    public const string Name = "AppState";
}
