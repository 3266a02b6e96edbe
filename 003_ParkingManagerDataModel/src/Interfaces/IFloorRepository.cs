using ParkingManager.DataModel.Entities;

namespace ParkingManager.DataModel.Interfaces
{
    /// <summary>
    /// Floor data. The Deleted and IncludingDeleted methods also return soft-deleted rows that the
    /// normal queries hide.
    /// </summary>
    public interface IFloorRepository : IRepository<ParkingFloor>
    {
        /// <summary>
        /// Also loads each floor's spots.
        /// </summary>
        Task<IEnumerable<ParkingFloor>> GetFloorsWithSpotsAsync(CancellationToken ct = default);
        Task<ParkingFloor?> GetByFloorNumberAsync(int floorNumber, Guid tenantId, CancellationToken ct = default);
        /// <summary>
        /// Lets a floor number held by a soft-deleted floor be found and reused instead of adding a
        /// duplicate.
        /// </summary>
        Task<ParkingFloor?> GetByFloorNumberIncludingDeletedAsync(int floorNumber, Guid tenantId, CancellationToken ct = default);

        /// <summary>Tenant-filtered list of soft-deleted floors (recoverable).</summary>
        Task<IEnumerable<ParkingFloor>> GetDeletedAsync(Guid tenantId, CancellationToken ct = default);

        /// <summary>SuperAdmin variant that bypasses the tenant filter — used by
        /// the hard-delete cascade scan so we find deleted floors regardless of
        /// which tenant they belong to.</summary>
        Task<IEnumerable<ParkingFloor>> GetAllDeletedAsync(CancellationToken ct = default);

        /// <summary>Single-entity lookup that ignores query filters (including
        /// the soft-delete one) so a deleted floor can still be re-loaded.</summary>
        Task<ParkingFloor?> GetDeletedByIdAsync(Guid id, CancellationToken ct = default);

        /// <summary>
        /// Restore and permanent delete take the id of a soft-deleted floor.
        /// </summary>
        Task RestoreAsync(Guid id, CancellationToken ct = default);
        Task PermanentDeleteAsync(Guid id, CancellationToken ct = default);
    }
}
