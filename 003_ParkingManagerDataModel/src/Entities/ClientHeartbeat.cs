/*
 * Last check-in time and optional client version for one tenant.
 */
namespace ParkingManager.DataModel.Entities;

public class ClientHeartbeat
{
    public Guid TenantId { get; set; }
    public DateTime LastSeenAt { get; set; }
    public string? ClientVersion { get; set; }
}
