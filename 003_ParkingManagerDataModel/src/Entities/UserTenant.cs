namespace ParkingManager.DataModel.Entities;

/// <summary>
/// Join entity linking a User to a Tenant they're allowed to work on.
/// Composite key: (UserId, TenantId). Admin vs user on/off access no longer
/// lives here — that's UserRights.IsAdmin (Entities/UserRights.cs), alongside
/// every other per-section flag.
/// </summary>
public class UserTenant
{
    /// <summary>
    /// Membership only; rights require a matching UserRights row.
    /// </summary>
    public Guid UserId { get; set; }
    public Guid TenantId { get; set; }
    public DateTime AddedAt { get; set; } = DateTime.UtcNow;

    /// <summary>
    /// User who originally added this row — kept for history. The Admin grant
    /// itself lives in <see cref="UserRights.IsAdmin"/>, not here.
    /// </summary>
    public Guid AddedByUserId { get; set; }

    // Navigation
    public User User { get; set; } = null!;
    public Tenant Tenant { get; set; } = null!;
}
