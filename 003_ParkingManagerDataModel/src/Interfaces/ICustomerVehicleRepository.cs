using ParkingManager.DataModel.Entities;

namespace ParkingManager.DataModel.Interfaces;

/// <summary>
/// Vehicles owned by customers; a plate maps to at most one owner per tenant.
/// </summary>
public interface ICustomerVehicleRepository : IRepository<CustomerVehicle>
{
    /// <summary>
    /// Find a vehicle by license plate — its current owner determines the link.
    /// Returns at most one row per tenant because of the unique index on
    /// (TenantId, LicensePlateNormalized).
    /// </summary>
    Task<CustomerVehicle?> GetByLicensePlateAsync(Guid tenantId, string licensePlate, CancellationToken ct = default);

    /// <summary>Returns all vehicles owned by a customer.</summary>
    Task<IEnumerable<CustomerVehicle>> GetByCustomerIdAsync(Guid customerId, CancellationToken ct = default);
}
