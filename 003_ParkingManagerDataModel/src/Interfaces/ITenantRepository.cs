using ParkingManager.DataModel.Entities;

namespace ParkingManager.DataModel.Interfaces
{
    /// <summary>
    /// Tenant data with soft delete, blacklist and subscription queries.
    /// </summary>
    public interface ITenantRepository : IRepository<Tenant>
    {
        Task<Tenant?> GetByEmailAsync(string email, CancellationToken ct = default);
        Task<IEnumerable<Tenant>> GetBlockedTenantsAsync(CancellationToken ct = default);
        /// <summary>
        /// Returns every expired tenant; GetAutoRenewExpiredAsync keeps only auto-renewing ones.
        /// </summary>
        Task<IEnumerable<Tenant>> GetExpiredSubscriptionsAsync(CancellationToken ct = default);
        Task<IEnumerable<Tenant>> GetBlacklistAsync(CancellationToken ct = default);

        /// <summary>Returns tenants that are soft-deleted (recoverable).</summary>
        Task<IEnumerable<Tenant>> GetDeletedAsync(CancellationToken ct = default);

        /// <summary>Restores a soft-deleted tenant (clears IsDeleted + IsBlacklisted).</summary>
        Task RestoreAsync(Guid id, CancellationToken ct = default);

        /// <summary>Permanently removes a tenant and all its data from the database.</summary>
        Task PermanentDeleteAsync(Guid id, CancellationToken ct = default);

        /// <summary>Tenants with an expired subscription AND IsAutoRenew == true — eligible for next-cycle invoicing.</summary>
        Task<IEnumerable<Tenant>> GetAutoRenewExpiredAsync(CancellationToken ct = default);
    }
}
