namespace ParkingManagement.Shared.Requests.Floors;

/// <summary>Partial update: a null member leaves that field as it is.</summary>
public record UpdateFloorRequest
{
    public string? Name { get; init; }
    public string? ShapesJson { get; init; }
}
