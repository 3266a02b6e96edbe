namespace ParkingManagement.Shared.DTOs;

/// <summary>
/// Per-tenant right levels.
/// Each integer is a level: 0 = no rights.
/// </summary>
public record UserRightsDto
{
    public Guid UserId { get; init; }
    public Guid TenantId { get; init; }

    // Right levels (0 = none)
    public int ParkingEditor   { get; init; }
    public int Sessions        { get; init; }
    public int Pricing         { get; init; }
    public int Reports         { get; init; }
    public int AuditLog        { get; init; }
    public int Reservations    { get; init; }
    public int VehicleSearch   { get; init; }
    public int Spots           { get; init; }

    /// <summary>
    /// Stored apart from the levels; no level value is derived from this flag here.
    /// </summary>
    public bool IsAdmin   { get; init; }

    public DateTime UpdatedAt { get; init; }
}
