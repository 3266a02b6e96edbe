/*
 * Describes one audit entry: who performed which action on which entity, with free-text details
 * and a time that defaults to the UTC creation moment.
 */
using ParkingManager.DataModel.Enums;

namespace ParkingManager.DataModel.Entities;

public class AuditLog : Common.BaseEntity
{
    /// <summary>
    /// Tenant and user ids are both nullable, so an entry can stand with neither link set.
    /// </summary>
    public Guid? TenantId { get; set; }
    public Guid? UserId { get; set; }
    public string UserEmail { get; set; } = string.Empty;          // denormalized
    public AuditAction Action { get; set; }
    public string EntityType { get; set; } = string.Empty;    // "ParkingSpot", "PricingRule", "Tenant"
    public string EntityId { get; set; } = string.Empty;
    public string EntityName { get; set; } = string.Empty;          // human-readable
    public string Details { get; set; } = string.Empty;             // 'what changed'
    public DateTime OccurredAt { get; set; } = DateTime.UtcNow;

    // Navigation
    public User? User { get; set; }
    public Tenant? Tenant { get; set; }
}
