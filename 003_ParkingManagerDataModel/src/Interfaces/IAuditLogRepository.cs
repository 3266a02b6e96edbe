using ParkingManager.DataModel.Entities;
using ParkingManager.DataModel.Enums;

namespace ParkingManager.DataModel.Interfaces
{
    /// <summary>
    /// Audit log queries. Several methods skip the tenant filter, so check who is calling before
    /// reusing them.
    /// </summary>
    public interface IAuditLogRepository : IRepository<AuditLog>
    {
        /// <summary>
        /// entityId is a string, so callers pass the entity key in its text form.
        /// </summary>
        Task<IEnumerable<AuditLog>> GetByEntityAsync(string entityType, string entityId, CancellationToken ct = default);
        Task<IEnumerable<AuditLog>> GetByDateRangeAsync(DateTime from, DateTime to, CancellationToken ct = default);
        Task<IEnumerable<AuditLog>> GetByActionAsync(AuditAction action, CancellationToken ct = default);
        Task<IEnumerable<AuditLog>> GetByUserAsync(Guid userId, CancellationToken ct = default);

        /// <summary>Like GetByDateRangeAsync but ensures TenantId is null bypass (for SuperAdmin).</summary>
        Task<IEnumerable<AuditLog>> GetAllGlobalAsync(DateTime from, DateTime to, CancellationToken ct = default);

        /// <summary>Returns audit logs for a tenant filtered by action types (for the new "admin audit" feature).</summary>
        Task<IEnumerable<AuditLog>> GetByTenantAndActionsAsync(Guid tenantId, IEnumerable<AuditAction> actions, CancellationToken ct = default);

        /// <summary>
        /// Hard-deletes audit rows older than the given timestamp. Used by the
        /// monthly DataCleanupService — needs to bypass the global query
        /// filter so rows whose TenantId no longer points at an active tenant
        /// (e.g. after that tenant was hard-deleted) also get pruned.
        /// Returns the count of rows removed.
        /// </summary>
        Task<int> DeleteOlderThanAsync(DateTime before, CancellationToken ct = default);
    }
}
