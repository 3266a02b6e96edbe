using ParkingManager.DataModel.Enums;

namespace ParkingManager.DataModel.Entities;

/// <summary>
/// TenantId is the user's home tenant; access to others goes through UserTenant and UserRights.
/// </summary>
public class User : Common.BaseEntity
{
    public Guid? TenantId { get; set; }
    public string Email { get; set; } = string.Empty;
    /// <summary>
    /// Holds only a hash; never write plain text here.
    /// </summary>
    public string PasswordHash { get; set; } = string.Empty;
    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
    public UserRole Role { get; set; } = UserRole.Operator;
    public bool IsActive { get; set; } = true;
    public bool IsApproved { get; set; } = false;
    /// <summary>
    /// Stays true after a later un-approval, so prior approval can still be told apart.
    /// </summary>
    public bool PreviouslyApproved { get; set; } = false;
    public DateTime? ApprovedAt { get; set; }
    public Guid? ApprovedByUserId { get; set; }
    public string? TenantNote { get; set; }
    public DateTime? LastLoginAt { get; set; }
    /// <summary>
    /// When set in the future, login is refused until then regardless of the attempt count.
    /// </summary>
    public DateTime? LoginLockedUntil { get; set; }
    public int FailedLoginAttempts { get; set; }
    public string? AdminNote { get; set; }

    // --- Password-reset tracking ---
    // Bumped on every password change. Stamped onto the access token as the
    // "pwdv" claim, so a token issued before a reset fails its version check
    // and is rejected even though its expiry has not elapsed.
    public int PasswordVersion { get; set; } = 1;

    // Navigation
    public Tenant? Tenant { get; set; }
    public ICollection<AuditLog> AuditLogs { get; set; } = new List<AuditLog>();
    public ICollection<UserTenant> UserTenants { get; set; } = new List<UserTenant>();
}
