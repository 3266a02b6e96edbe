/*
 * Init-only data holder pairing a tenant's id and name with two permanent-delete permission flags
 * for tenant admins.
 */
namespace ParkingManagement.Shared.DTOs;

public class RecycleBinTenantDto
{
    public Guid TenantId { get; init; }
    public string TenantName { get; init; } = string.Empty;
    public bool AllowTenantAdminPermanentDelete { get; init; }
    public bool AllowTenantAdminPermanentDeleteParking { get; init; }
}
