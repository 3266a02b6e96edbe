namespace ParkingManager.LocalDb.Entities;

/// <summary>A blacklisted plate copied from the server; times are ISO 8601 text.</summary>
public class LocalBlacklistEntry
{
    public int Id { get; set; }
    public string TenantId { get; set; } = string.Empty;
    public string ServerId { get; set; } = string.Empty;
    public string LicensePlate { get; set; } = string.Empty;
    public string Reason { get; set; } = string.Empty;
    public string AddedByEmail { get; set; } = string.Empty;
    public string CreatedAt { get; set; } = string.Empty;
    public string SyncedAt { get; set; } = string.Empty;
}
