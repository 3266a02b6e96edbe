/*
 * Carries a new floor's number and name; the name defaults to empty.
 */
namespace ParkingManagement.Shared.Requests.Floors;

public record CreateFloorRequest
{
    public int FloorNumber { get; init; }
    public string Name { get; init; } = string.Empty;
}
