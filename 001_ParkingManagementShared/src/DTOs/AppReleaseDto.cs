namespace ParkingManagement.Shared.DTOs;

/// <summary>The newest client release: its version, notes, download address and whether it is mandatory.</summary>
public record AppReleaseDto
{
    public string Version { get; init; } = string.Empty;
    public string? ReleaseNotes { get; init; }
    public string? DownloadUrl { get; init; }
    public bool Mandatory { get; init; }
}
