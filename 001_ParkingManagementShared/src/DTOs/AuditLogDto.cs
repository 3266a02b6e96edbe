/*
 * Carries one audit log entry: when it was made, the user, the AuditAction taken and the entity it
 * touched, with its changes held as optional strings.
 */
using ParkingManager.DataModel.Enums;

namespace ParkingManagement.Shared.DTOs;

public record AuditLogDto
{
    public Guid Id { get; init; }
    public DateTime CreatedAt { get; init; }
    /// <summary>
    /// Nullable, so an entry can have no user id while UserName still defaults to empty.
    /// </summary>
    public Guid? UserId { get; init; }
    public string UserName { get; init; } = string.Empty;
    public AuditAction Action { get; init; }
    public string EntityName { get; init; } = string.Empty;
    public string EntityId { get; init; } = string.Empty;
    public string? PrimaryKey { get; init; }
    public string? Changes { get; init; }
    public string? ChangesJson { get; init; }
}
