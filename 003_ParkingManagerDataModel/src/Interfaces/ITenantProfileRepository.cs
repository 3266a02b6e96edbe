using ParkingManager.DataModel.Entities;

namespace ParkingManager.DataModel.Interfaces;

/// <summary>
/// Billing profile per tenant; it may not exist yet.
/// </summary>
public interface ITenantProfileRepository : IRepository<TenantProfile>
{
    /// <summary>
    /// Tenant-filtered lookup. Returns null when the tenant hasn't filled in any
    /// billing data yet (callers should fall back to the Tenant entity).
    /// </summary>
    Task<TenantProfile?> GetByTenantIdAsync(Guid tenantId, CancellationToken ct = default);

    /// <summary>
    /// SuperAdmin variant — bypasses the tenant filter so they can read profiles
    /// for any tenant (e.g. when assembling a print layout).
    /// </summary>
    Task<TenantProfile?> GetByTenantIdIgnoringFiltersAsync(Guid tenantId, CancellationToken ct = default);
}
