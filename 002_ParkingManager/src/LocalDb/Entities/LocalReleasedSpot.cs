namespace ParkingManager.LocalDb.Entities;

/// <summary>A spot released on this machine, kept so the release survives a restart.</summary>
public class LocalReleasedSpot
{
    public int Id { get; set; }
    public string TenantId { get; set; } = string.Empty;
    public string SpotApiId { get; set; } = string.Empty;
    public DateTime AddedAt { get; set; }
}
