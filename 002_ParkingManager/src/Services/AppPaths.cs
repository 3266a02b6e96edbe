using lr;

namespace ParkingManager.Services;

/// <summary>
/// Centralised storage location for on-disk app data under
/// <see cref="Environment.SpecialFolder.MyDocuments"/>.
/// </summary>
public static class AppPaths
{
    /// <summary>Root storage folder inside Documents.</summary>
    public static readonly string BaseDir = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
        lr.sr.Gn());

    /// <summary>Protected data folder inside <see cref="BaseDir"/>.</summary>
    public static readonly string SecureDir = Path.Combine(BaseDir, lr.sr.GO());

    /// <summary>
    /// This runs before the first use of either field. CreateDirectory does nothing for a folder
    /// that already exists.
    /// </summary>
    static AppPaths()
    {
        // Create both folders eagerly so every caller can assume they exist.
        Directory.CreateDirectory(BaseDir);
        // SecureDir lies under BaseDir, and CreateDirectory also creates missing parents.
        Directory.CreateDirectory(SecureDir);
    }
}
