/*
 * Stores one audit entry in the local database: the tenant, user and entity it concerns, a numeric
 * action, when it happened, and flags for whether it was made offline and has been synced.
 */
namespace ParkingManager.LocalDb.Entities;

/// <summary>One audit entry; Hash chains it to the tenant's previous entry (PrevHash).</summary>
public class LocalAuditLog
{
    public int Id { get; set; }
    public string ClientGuid { get; set; } = string.Empty;
    public string TenantId { get; set; } = string.Empty;
    public string UserId { get; set; } = string.Empty;
    public string UserEmail { get; set; } = string.Empty;
    public int Action { get; set; }
    public string EntityType { get; set; } = string.Empty;
    public string EntityId { get; set; } = string.Empty;
    public string Details { get; set; } = string.Empty;
    public DateTime OccurredAt { get; set; }
    /// <summary>
    /// Nullable, so an entry can stand with no previous hash to chain to.
    /// </summary>
    public string? PrevHash { get; set; }
    public string Hash { get; set; } = string.Empty;
    public bool WasOffline { get; set; }
    public bool IsSynced { get; set; }
}
