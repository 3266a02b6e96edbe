namespace ParkingManager.LocalDb.Entities;

/// <summary>The last known floors of one tenant, as JSON.</summary>
public class LocalFloorSnapshot
{
    public int Id { get; set; }
    public string TenantId { get; set; } = string.Empty;
    public string FloorsJson { get; set; } = string.Empty;
    public DateTime SavedAt { get; set; }
}
