/*
 * Carries one blacklisted licence plate with its reason, who added it and when.
 */
namespace ParkingManagement.Shared.DTOs;

public record BlacklistEntryDto
{
    public Guid Id { get; init; }
    public string LicensePlate { get; init; } = string.Empty;
    public string Reason { get; init; } = string.Empty;
    public string AddedByEmail { get; init; } = string.Empty;
    public DateTime CreatedAt { get; init; }
}
