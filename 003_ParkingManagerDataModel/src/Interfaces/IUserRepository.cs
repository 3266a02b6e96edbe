using ParkingManager.DataModel.Entities;

namespace ParkingManager.DataModel.Interfaces
{
    /// <summary>
    /// User data. A user can belong to many tenants through the UserTenants junction; User.TenantId
    /// holds one cached tenant.
    /// </summary>
    public interface IUserRepository : IRepository<User>
    {
        Task<User?> GetByEmailAsync(string email, CancellationToken ct = default);
        /// <summary>
        /// Filters on the cached User.TenantId, not on the junction.
        /// </summary>
        Task<IEnumerable<User>> GetByTenantAsync(Guid tenantId, CancellationToken ct = default);
        Task<IEnumerable<User>> GetAllUsersAsync(CancellationToken ct = default);
        Task<IEnumerable<User>> GetPendingApprovalAsync(CancellationToken ct = default);

        /// <summary>Match users whose Email contains the given fragment (case-insensitive).</summary>
        Task<IEnumerable<User>> SearchByEmailAsync(string emailFragment, CancellationToken ct = default);

        /// <summary>Users that belong to a specific tenant via the UserTenants junction (not just the cached User.TenantId).</summary>
        Task<IEnumerable<User>> GetByTenantViaJunctionAsync(Guid tenantId, CancellationToken ct = default);

        /// <summary>Users with their UserTenants junction loaded — used by SuperAdmin tenant management grid.</summary>
        Task<IEnumerable<User>> GetAllWithTenantsAsync(CancellationToken ct = default);

        Task<IEnumerable<Guid>> GetTenantIdsForUserAsync(Guid userId, CancellationToken ct = default);
        /// <summary>
        /// addedByUserId records who added the user to the tenant.
        /// </summary>
        Task AddToTenantAsync(Guid userId, Guid tenantId, Guid addedByUserId, CancellationToken ct = default);
        Task RemoveFromTenantAsync(Guid userId, Guid tenantId, CancellationToken ct = default);
        /// <summary>
        /// Removes every tenant link, leaving the user with no tenant.
        /// </summary>
        Task RemoveAllTenantsAsync(Guid userId, CancellationToken ct = default);
        Task<bool> IsInTenantAsync(Guid userId, Guid tenantId, CancellationToken ct = default);

        /// <summary>Soft-deleted users (recoverable).</summary>
        Task<IEnumerable<User>> GetDeletedAsync(CancellationToken ct = default);

        /// <summary>Soft-deleted users scoped to a tenant — used by tenant-admin Trash tab.</summary>
        Task<IEnumerable<User>> GetDeletedByTenantAsync(Guid tenantId, CancellationToken ct = default);

        /// <summary>Soft-deletes a user (sets IsDeleted + DeletedAt + DeletedByUserId).</summary>
        Task SoftDeleteAsync(Guid userId, Guid deletedByUserId, CancellationToken ct = default);

        /// <summary>Restores a soft-deleted user.</summary>
        Task RestoreAsync(Guid userId, CancellationToken ct = default);

        /// <summary>Permanently removes a user from the database.</summary>
        Task PermanentDeleteAsync(Guid userId, CancellationToken ct = default);

        /// <summary>Users whose LockoutUntil is in the future — active account lockouts.</summary>
        Task<IEnumerable<User>> GetLockedUsersAsync(CancellationToken ct = default);

        /// <summary>Clear FailedLoginAttempts and LockoutUntil for the given user.</summary>
        Task UnlockUserAsync(Guid userId, CancellationToken ct = default);
    }
}
