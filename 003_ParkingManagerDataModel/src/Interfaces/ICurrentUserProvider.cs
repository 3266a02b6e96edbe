namespace ParkingManager.DataModel.Interfaces
{
    /// <summary>
    /// Exposes the current user's email so services can perform
    /// application-level filtering (e.g., SuperAdmin blocking checks).
    /// </summary>
    public interface ICurrentUserProvider
    {
        /// <summary>
        /// Returns an email rather than an id; callers compare it to make access checks.
        /// </summary>
        string GetCurrentUserEmail();
    }
}
