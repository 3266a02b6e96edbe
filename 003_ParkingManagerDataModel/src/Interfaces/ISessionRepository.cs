using ParkingManager.DataModel.Entities;

namespace ParkingManager.DataModel.Interfaces
{
    /// <summary>
    /// Parking sessions. Several lookups skip the tenant filter and need a caller without tenant
    /// scope.
    /// </summary>
    public interface ISessionRepository : IRepository<ParkingSession>
    {
        Task<IEnumerable<ParkingSession>> GetActiveSessionsAsync(CancellationToken ct = default);
        /// <summary>
        /// Returns the one open session on a spot, or null if the spot has none.
        /// </summary>
        Task<ParkingSession?> GetActiveSessionForSpotAsync(Guid spotId, CancellationToken ct = default);
        Task<IEnumerable<ParkingSession>> GetByDateRangeAsync(DateTime from, DateTime to, CancellationToken ct = default);
        /// <summary>
        /// Filters on end time, unlike GetByDateRangeAsync.
        /// </summary>
        Task<IEnumerable<ParkingSession>> GetCompletedByEndDateRangeAsync(DateTime from, DateTime to, CancellationToken ct = default);
        Task<IEnumerable<ParkingSession>> GetRevenueByDateRangeAsync(DateTime from, DateTime to, CancellationToken ct = default);

        /// <summary>
        /// SuperAdmin-only diagnostic: sessions whose LicensePlate matches
        /// exactly (case-sensitive equality). Bypasses the tenant filter but
        /// respects every other column. Caller asserts
        /// <c>!TenantContext.IsScoped</c> before invoking.
        /// </summary>
        Task<IEnumerable<ParkingSession>> GetByLicensePlateAsync(string licensePlate, CancellationToken ct = default);

        /// <summary>
        /// Active monthly sessions (MonthlyAmount != null AND ExitTime == null)
        /// for the current persisted tenant. Caller asserts
        /// <c>!TenantContext.IsScoped</c> before invoking — bypasses the
        /// tenant filter so the Super Admin Clienți page can show monthly
        /// subscribers across every tenant DB. Used to look up the most
        /// recent active sub for a given license plate.
        /// </summary>
        Task<IEnumerable<ParkingSession>> GetActiveMonthlySessionsAsync(CancellationToken ct = default);

        /// <summary>
        /// Hard-delete helpers, used when spots or floors are removed permanently so no sessions
        /// are left pointing at them.
        /// </summary>
        Task PermanentDeleteBySpotAsync(Guid spotId, CancellationToken ct = default);
        Task PermanentDeleteBySpotIdsAsync(IEnumerable<Guid> spotIds, CancellationToken ct = default);
        Task PermanentDeleteByFloorAsync(Guid floorId, CancellationToken ct = default);
    }
}
