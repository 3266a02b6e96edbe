using lr;

namespace ParkingManager.Services;

public static class AppConstants
{
    // --- API ---
    // Runtime override through EncryptedConfig when set; built-in default otherwise.
    private static string? _cachedBaseUrl;

    /// <summary>
    /// Clears the cached base URL so the next <see cref="ApiBaseUrl"/> access
    /// reads it again.
    /// </summary>
    public static void ResetApiBaseUrl() => _cachedBaseUrl = null;

    public static string ApiBaseUrl
    {
        get
        {
            // After the first read the value is cached, so a later EncryptedConfig change only
            // applies after ResetApiBaseUrl.
            if (_cachedBaseUrl is not null) return _cachedBaseUrl;
            _cachedBaseUrl = EncryptedConfig.Get(lr.sr.GL());
            // A missing or whitespace-only override falls through to the built-in default. The
            // default is cached too, so EncryptedConfig is not read again until a reset.
            if (!string.IsNullOrWhiteSpace(_cachedBaseUrl)) return _cachedBaseUrl;
            _cachedBaseUrl = lr.sr.Gl();
            return _cachedBaseUrl;
        }
    }

    /// <summary>
    /// Password recovery address. Built in and not overridable at runtime.
    /// </summary>
    public static string ForgotPasswordUrl => lr.sr.GM();

    /// <summary>
    /// File name of the local SQLite database under <see cref="AppPaths.BaseDir"/>.
    /// </summary>
    public const string LocalUserCacheDbFileName = "parking_local.db";

    /// <summary>
    /// Admin website root URL.
    /// </summary>
    public const string AdminBaseUrl = "https://admin.lotdesk.example";

    /// <summary>
    /// URL of the remote hotfix manifest.
    /// </summary>
    public const string HotfixManifestUrl =
        "https://update.lotdesk.example/hotfix/manifest.json";

    // --- Canvas Dimensions ---
    public const double CanvasWidth = 1200;
    public const double CanvasHeight = 800;

    // --- Default Spot Dimensions ---
    public const double DefaultSpotWidth = 60;
    /// <summary>
    /// All spot dimensions (60x30 and 80x40) are multiples of SnapGridSize (10).
    /// </summary>
    public const double DefaultSpotHeight = 30;
    public const double LargeSpotWidth = 80;
    public const double LargeSpotHeight = 40;

    // --- Snap Grid ---
    public const double SnapGridSize = 10;

    // --- ZIndex Constants ---
    public const int ZIndexShape = 1;
    /// <summary>
    /// Shapes (1) sit below spots (10), and resize handles (100) are drawn above both.
    /// </summary>
    public const int ZIndexSpot = 10;
    public const int ZIndexResizeHandle = 100;
}
