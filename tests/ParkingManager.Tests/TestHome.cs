using System.Runtime.CompilerServices;

namespace ParkingManager.Tests;

/// <summary>
/// Points HOME at a fresh temporary folder before any test runs, so the client's data folder
/// (AppPaths.BaseDir under the user's documents) and its local database land there.
/// </summary>
internal static class TestHome
{
    public static readonly string Dir = Path.Combine(Path.GetTempPath(), "pm-tests-" + Guid.NewGuid().ToString("N"));

    [ModuleInitializer]
    internal static void Init()
    {
        // The documents folder must exist, or the user's documents path reads as empty here.
        Directory.CreateDirectory(Path.Combine(Dir, "Documents"));
        Environment.SetEnvironmentVariable("HOME", Dir);
        Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", null);
    }
}

/// <summary>Tests that touch the client's static state (data folder, local database, session) run one at a time.</summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public class AppStateCollection
{
    public const string Name = "AppState";
}
