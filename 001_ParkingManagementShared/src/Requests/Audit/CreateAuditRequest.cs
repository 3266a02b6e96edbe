namespace ParkingManagement.Shared.Requests.Audit;

/// <summary>An audit entry written by the client; Action is the AuditAction's number.</summary>
public record CreateAuditRequest
{
    public int Action { get; init; }
    public string EntityType { get; init; } = string.Empty;
    public string EntityId { get; init; } = string.Empty;
    public string Details { get; init; } = string.Empty;
}
