using ParkingManager.DataModel.Entities;

namespace ParkingManager.DataModel.Interfaces
{
    /// <summary>
    /// Blacklist entries are listed per tenant, but a plate lookup searches every tenant.
    /// </summary>
    public interface IBlacklistRepository : IRepository<BlacklistEntry>
    {
        Task<IEnumerable<BlacklistEntry>> GetByTenantAsync(Guid tenantId, CancellationToken ct = default);

        /// <summary>Returns the first matching entry for a license plate across all tenants.</summary>
        Task<BlacklistEntry?> FindByPlateAsync(string licensePlate, CancellationToken ct = default);
    }
}
