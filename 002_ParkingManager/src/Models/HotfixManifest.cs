/*
 * Describes a hotfix release: its version, minimum base version, notes and release time, plus
 * files each carrying a download URL and SHA-256 hash.
 */
namespace ParkingManager.Models;

public class HotfixManifest
{
    public string Version { get; set; } = "";
    public string BaseVersionMin { get; set; } = "";
    public string Notes { get; set; } = "";
    public string ReleasedAt { get; set; } = "";
    public List<HotfixFile> Files { get; set; } = new();
}

public class HotfixFile
{
    public string Name { get; set; } = "";
    public string Url { get; set; } = "";
    public string Sha256 { get; set; } = "";
}
