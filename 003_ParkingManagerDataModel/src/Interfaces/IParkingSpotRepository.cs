using ParkingManager.DataModel.Entities;
using ParkingManager.DataModel.Enums;

namespace ParkingManager.DataModel.Interfaces
{
    /// <summary>
    /// Spot data. Labels are unique only within a floor, so every label lookup also takes floorId.
    /// </summary>
    public interface IParkingSpotRepository : IRepository<ParkingSpot>
    {
        Task<IEnumerable<ParkingSpot>> GetByFloorAsync(Guid floorId, CancellationToken ct = default);
        /// <summary>
        /// Returns null for a soft-deleted spot; the IncludingDeleted variant finds those.
        /// </summary>
        Task<ParkingSpot?> GetByLabelAsync(string label, Guid floorId, CancellationToken ct = default);

        /// <summary>
        /// Returns the matching ParkingSpot even if it is soft-deleted.
        /// Use when restoring saved canvas layouts back to the database.
        /// </summary>
        Task<ParkingSpot?> GetByLabelIncludingDeletedAsync(string label, Guid floorId, CancellationToken ct = default);

        /// <summary>
        /// Matches on stored SpotStatus only.
        /// </summary>
        Task<IEnumerable<ParkingSpot>> GetByStatusAsync(SpotStatus status, CancellationToken ct = default);

        /// <summary>Spots that are currently Occupied (have an active parking session).</summary>
        Task<IEnumerable<ParkingSpot>> GetWithActiveSessionAsync(CancellationToken ct = default);

        /// <summary>Tenant-filtered list of soft-deleted spots (recoverable).</summary>
        Task<IEnumerable<ParkingSpot>> GetDeletedAsync(Guid tenantId, CancellationToken ct = default);

        /// <summary>
        /// SuperAdmin variant that bypasses the tenant filter — used by the
        /// cascade-delete scan when a tenant is being hard-deleted, so we
        /// need to find deleted spots regardless of tenant.
        /// </summary>
        Task<IEnumerable<ParkingSpot>> GetAllDeletedAsync(CancellationToken ct = default);

        /// <summary>Deleted spots residing on a specific (possibly deleted) floor.</summary>
        Task<IEnumerable<ParkingSpot>> GetDeletedByFloorAsync(Guid floorId, CancellationToken ct = default);

        /// <summary>
        /// PermanentDeleteByFloorAsync removes every spot on a floor, deleted or not depending on
        /// the store.
        /// </summary>
        Task RestoreAsync(Guid id, CancellationToken ct = default);
        Task PermanentDeleteAsync(Guid id, CancellationToken ct = default);
        Task PermanentDeleteByFloorAsync(Guid floorId, CancellationToken ct = default);
    }
}
