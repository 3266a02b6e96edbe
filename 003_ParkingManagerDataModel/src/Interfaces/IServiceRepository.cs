using ParkingManager.DataModel.Entities;
using ParkingManager.DataModel.Enums;

namespace ParkingManager.DataModel.Interfaces;

/// <summary>
/// Services are either global (TenantId null) or owned by one tenant.
/// </summary>
public interface IServiceRepository : IRepository<Service>
{
    /// <summary>
    /// Returns services visible to a given tenant context — both global
    /// (TenantId == null) and tenant-specific (TenantId == <paramref name="tenantId"/>).
    /// Set <paramref name="tenantId"/> to null to fetch only direct super-admin (global) Services.
    /// </summary>
    Task<IEnumerable<Service>> GetByScopeAsync(Guid? tenantId, CancellationToken ct = default);

    /// <summary>
    /// Returns the tenant's services that are linked to a specific
    /// PricingSyncField. Used by the tenant-save flow to find which
    /// service rows should receive a managed NetPrice update when the
    /// underlying tenant field changes. Soft-deleted services are
    /// excluded automatically by the query filter.
    /// </summary>
    Task<IEnumerable<Service>> GetLinkedToPricingFieldAsync(Guid tenantId, PricingSyncField field, CancellationToken ct = default);
}
