namespace ParkingManager.LocalDb.Entities;

/// <summary>An entry ticket printed on this machine; times are ISO 8601 text.</summary>
public class IssuedTicket
{
    public int Id { get; set; }
    public string Token { get; set; } = string.Empty;
    public string SpotId { get; set; } = string.Empty;
    public string EntryTime { get; set; } = string.Empty;
    public string IssuedAt { get; set; } = string.Empty;
    public bool Synced { get; set; }
}
