/*
 * A value-equal record pairing an identifier with a display name.
 */
namespace ParkingManagement.Shared.DTOs;

public record TenantSummaryDto
{
    public Guid Id { get; init; }
    public string Name { get; init; } = string.Empty;
}
