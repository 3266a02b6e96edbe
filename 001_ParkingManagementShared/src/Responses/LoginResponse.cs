using ParkingManagement.Shared.DTOs;

namespace ParkingManagement.Shared.Responses;

/// <summary>
/// Returned by the login endpoint.
/// Token = access token.
/// RefreshToken = long-lived token for silent re-auth.
/// </summary>
public class LoginResponse
{
    /// <summary>
    /// Access token; ExpiresAt gives its expiry.
    /// </summary>
    public string Token { get; set; } = string.Empty;
    public DateTime ExpiresAt { get; set; }
    /// <summary>
    /// One entry per tenant the user can work in; empty when none.
    /// </summary>
    public List<TenantSummaryDto> Tenants { get; set; } = new();
    /// <summary>
    /// Null-forgiving default: the property must be assigned before the response is returned.
    /// </summary>
    public UserDto User { get; set; } = null!;

    /// <summary>
    /// Days until the most urgent license expires, across the returned tenants.
    /// </summary>
    public int? LicenseDaysRemaining { get; set; }

    /// <summary>
    /// License error code, if any.
    /// </summary>
    public string? LicenseError { get; set; }

    /// <summary>
    /// Long-lived refresh token.
    /// </summary>
    public string? RefreshToken { get; set; }

    /// <summary>Absolute expiry of the refresh token.</summary>
    public DateTime? RefreshTokenExpiresAt { get; set; }
}
