namespace ParkingManager.LocalDb.Entities;

/// <summary>A user who signed in on this machine, kept per tenant for offline login.</summary>
public class LocalUserCache
{
    public int Id { get; set; }
    public string Email { get; set; } = string.Empty;
    public string UserId { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
    public string Role { get; set; } = string.Empty;
    public string TenantId { get; set; } = string.Empty;
    public string TenantName { get; set; } = string.Empty;
    public DateTime LastLoginAt { get; set; }
}
