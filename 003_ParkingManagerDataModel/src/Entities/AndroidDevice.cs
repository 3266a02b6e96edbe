/*
 * A device registered to one tenant: identifier, optional name, active flag starting true, and
 * last-seen time.
 */
namespace ParkingManager.DataModel.Entities;

public class AndroidDevice : Common.TenantEntity
{
    public string DeviceIdentifier { get; set; } = string.Empty;
    public string? DeviceName { get; set; }
    public bool IsActive { get; set; } = true;
    public DateTime? LastSeenAt { get; set; }
    public Tenant Tenant { get; set; } = null!;
}
