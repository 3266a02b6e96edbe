namespace ParkingManagement.Shared.Requests.Auth;

/// <summary>Trades a refresh token for a new token pair.</summary>
public record RefreshTokenRequest
{
    public string Token { get; init; } = string.Empty;
}
