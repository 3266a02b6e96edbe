namespace ParkingManager.DataModel.Entities;

/// <summary>
/// Per-user, per-tenant access flags for the parking app. Exactly one cell per
/// (user, tenant) pair — complementary to UserTenant, which only records
/// membership (who belongs where) and admin vs staff.
///
/// A tenant always has at least one row with IsAdmin = true — the original
/// registrant at approval time, or any user an admin elevates to Admin — so
/// nobody can accidentally wipe out a tenant's staff access. Editable by that
/// tenant's own Admins or by WebAdmin, from wherever the user is managed.
///
/// 0 = Denied, 1 = ReadOnly, 2 = ReadWrite.
/// </summary>
public class UserRights
{
    /// <summary>
    /// Composite identity (UserId, TenantId), with no surrogate Id.
    /// </summary>
    public Guid UserId { get; set; }
    public Guid TenantId { get; set; }

    /// <summary>
    /// Each section flag takes 0, 1 or 2; other values have no defined meaning.
    /// </summary>
    public int ParkingEditor { get; set; }
    public int Sessions { get; set; }
    public int Pricing { get; set; }
    public int Reports { get; set; }
    public int AuditLog { get; set; }
    public int Reservations { get; set; }
    public int VehicleSearch { get; set; }
    public int Spots { get; set; }

    /// <summary>
    /// This user is a parking-app Admin for this tenant. Distinct from WebAdmin
    /// (the platform-wide role on User.Role).
    /// </summary>
    public bool IsAdmin { get; set; }

    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;

    /// <summary>UserId of whoever last wrote this row — the named editor, for admin accountability.</summary>
    public Guid? UpdatedByUserId { get; set; }

    // Navigation
    public User User { get; set; } = null!;
    public Tenant Tenant { get; set; } = null!;
}
