/*
 * Init-only record describing a parking floor with its spot counts, optional shape JSON, tenant
 * name and spots.
 */
using System.ComponentModel.DataAnnotations;

namespace ParkingManagement.Shared.DTOs;

public record ParkingFloorDto
{
    public Guid Id { get; init; }
    public Guid TenantId { get; init; }
    public int FloorNumber { get; init; }
    public string Name { get; init; } = string.Empty;
    public int TotalSpots { get; init; }
    public int FreeSpots { get; init; }
    public int OccupiedSpots { get; init; }
    public string? ShapesJson { get; init; }
    public string? TenantName { get; init; }
    public DateTime? DeletedAt { get; init; }
    /// <summary>
    /// Defaults to an empty list, so a floor built without spots has none rather than null.
    /// </summary>
    public List<ParkingSpotDto> Spots { get; init; } = [];
}
