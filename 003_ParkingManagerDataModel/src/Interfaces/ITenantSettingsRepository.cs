using ParkingManager.DataModel.Entities;

namespace ParkingManager.DataModel.Interfaces
{
    /// <summary>
    /// Settings row per tenant.
    /// </summary>
    public interface ITenantSettingsRepository : IRepository<TenantSettings>
    {
        /// <summary>
        /// Goes through the tenant filter, so it returns null when the current tenant differs from
        /// tenantId.
        /// </summary>
        Task<TenantSettings?> GetByTenantIdAsync(Guid tenantId, CancellationToken ct = default);

        /// <summary>
        /// Loads the TenantSettings row for a tenant explicitly ignoring the TenantFilter.
        /// Use this when the caller already provides the correct tenantId.
        /// </summary>
        Task<TenantSettings?> GetByTenantIdIgnoringFiltersAsync(Guid tenantId, CancellationToken ct = default);

        /// <summary>
        /// Returns all TenantSettings with their Tenant navigation loaded using
        /// IgnoreQueryFilters — needed for SuperAdmin pricing management.
        /// </summary>
        Task<IEnumerable<TenantSettings>> GetAllForAdminAsync(CancellationToken ct = default);
    }
}
