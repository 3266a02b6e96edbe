namespace ParkingManager.DataModel.Entities;

/// <summary>
/// One-time token used to reset a forgotten password. Single-use and short-lived.
/// Stored as a SHA-256 hash; only the hash is persisted.
/// </summary>
public class PasswordResetToken
{
    /// <summary>
    /// Not tenant-scoped: a reset is keyed by user only.
    /// </summary>
    public Guid Id { get; set; } = Guid.NewGuid();
    public Guid UserId { get; set; }
    public string TokenHash { get; set; } = string.Empty;
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    /// <summary>
    /// Has no default, so the creator must set it; left unset it is the minimum DateTime and
    /// already expired.
    /// </summary>
    public DateTime ExpiresAt { get; set; }
    /// <summary>
    /// Checks must test IsUsed and ExpiresAt together.
    /// </summary>
    public bool IsUsed { get; set; }

    public User User { get; set; } = null!;
}
