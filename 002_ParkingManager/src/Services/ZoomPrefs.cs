using System.IO;
using System.Text.Json;
using ParkingManager;

namespace ParkingManager.Services;

/// <summary>
/// Per-user UI prefs persisted between sessions. Stores the canvas zoom scale and
/// the scroll offset so re-opening a parking (or the app) lands on the same view.
///
/// File lives at <see cref="AppPaths.BaseDir"/>\zoom.json so the whole per-user state
/// sits in one folder.
/// </summary>
public class ZoomPrefs
{
    private static readonly string Path =
        System.IO.Path.Combine(AppPaths.BaseDir, "zoom.json");

    public bool LockZoom { get; set; } = true;
    public double Zoom { get; set; } = 1;
    public double ScrollX { get; set; } = 0;
    public double ScrollY { get; set; } = 0;

    public static ZoomPrefs Load()
    {
        // A missing, unreadable or malformed file falls back to defaults: locked zoom 1 with no
        // scroll.
        try { if (File.Exists(Path)) return JsonSerializer.Deserialize<ZoomPrefs>(File.ReadAllText(Path)) ?? new(); }
        catch { /* ignore */ }
        return new ZoomPrefs();
    }

    public void Save()
    {
        // Write errors are dropped, so the prefs are lost until a later save succeeds.
        try { File.WriteAllText(Path, JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true })); }
        catch { /* ignore */ }
    }
}
