/*
 * Carries the plate and reason for a new blacklist entry; both default to empty.
 */
namespace ParkingManagement.Shared.Requests.Blacklist;

public record AddBlacklistRequest
{
    public string LicensePlate { get; init; } = string.Empty;
    public string Reason { get; init; } = string.Empty;
}
