/*
 * A signed ticket for one spot, with entry time and an issue time defaulting to UTC now.
 */
namespace ParkingManager.DataModel.Entities;

public class IssuedTicket : Common.TenantEntity
{
    /// <summary>
    /// Signed with the tenant's TenantSettings.TicketSecret.
    /// </summary>
    public string Token { get; set; } = string.Empty;
    /// <summary>
    /// SpotId is a string, unlike ParkingSession's Guid SpotId.
    /// </summary>
    public string SpotId { get; set; } = string.Empty;
    public DateTime EntryTime { get; set; }
    public DateTime IssuedAt { get; set; } = DateTime.UtcNow;
    public Tenant Tenant { get; set; } = null!;
}
