namespace ParkingManager.DataModel.Entities;

/// <summary>
/// Long-lived "remember me" token. Presented as an httpOnly cookie when the
/// user's access token expires, to mint a new access token without asking for
/// email/password. Stored as a SHA-256 hash so a DB read (backup, admin query)
/// cannot impersonate. 30-day expiry; rotates on every use.
/// </summary>
public class RememberMeToken
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public Guid UserId { get; set; }
    public string TokenHash { get; set; } = string.Empty;
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    /// <summary>
    /// No default here; the 30-day window is applied by the issuer.
    /// </summary>
    public DateTime ExpiresAt { get; set; }

    public User User { get; set; } = null!;
}
