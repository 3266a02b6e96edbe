/*
 * Both fields default to empty strings, so neither arrives as null.
 */
namespace ParkingManagement.Shared.Requests.Auth;

/// <summary>Email and password login.</summary>
public record LoginRequest
{
    public string Email { get; init; } = string.Empty;
    public string Password { get; init; } = string.Empty;
}
