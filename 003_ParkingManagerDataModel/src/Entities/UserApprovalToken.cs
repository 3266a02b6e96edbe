namespace ParkingManager.DataModel.Entities;

/// <summary>
/// One-time token emailed to a newly registered account's contact address so the
/// account can be confirmed (IsApproved) from a mail link. Mirrors PasswordResetToken:
/// stored as a SHA-256 hash, short-lived, single-use.
/// </summary>
public class UserApprovalToken
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public Guid UserId { get; set; }
    public string TokenHash { get; set; } = string.Empty;
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    /// <summary>
    /// No default; the issuer sets the lifetime.
    /// </summary>
    public DateTime ExpiresAt { get; set; }
    public bool IsUsed { get; set; }

    public User User { get; set; } = null!;
}
