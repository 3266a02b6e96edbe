/*
 * A license plate barred by one tenant, with the reason and the adder's email kept as plain text.
 */
namespace ParkingManager.DataModel.Entities;

public class BlacklistEntry : Common.TenantEntity
{
    public string LicensePlate { get; set; } = string.Empty;
    public string Reason { get; set; } = string.Empty;
    public string AddedByEmail { get; set; } = string.Empty;

    // Navigation
    public Tenant Tenant { get; set; } = null!;
}
