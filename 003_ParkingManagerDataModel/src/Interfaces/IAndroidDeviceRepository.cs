/*
 * Device store built on the generic repository, adding tenant-scoped queries: list or count a
 * tenant's active devices, and find one by identifier within a tenant.
 */
using ParkingManager.DataModel.Entities;

namespace ParkingManager.DataModel.Interfaces;

public interface IAndroidDeviceRepository : IRepository<AndroidDevice>
{
    Task<List<AndroidDevice>> GetActiveByTenantAsync(Guid tenantId, CancellationToken ct = default);
    Task<int> CountActiveByTenantAsync(Guid tenantId, CancellationToken ct = default);
    Task<AndroidDevice?> GetByIdentifierAsync(Guid tenantId, string deviceIdentifier, CancellationToken ct = default);
}
