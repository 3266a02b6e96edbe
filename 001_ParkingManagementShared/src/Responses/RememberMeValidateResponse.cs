namespace ParkingManagement.Shared.Responses;

/// <summary>
/// Returned when a RememberMe token is valid.
/// Contains a fresh LoginResponse and a new RememberMe token to replace the consumed one.
/// </summary>
public class RememberMeValidateResponse
{
    /// <summary>Full login response.</summary>
    public LoginResponse LoginData { get; set; } = null!;

    /// <summary>Fresh RememberMe token to replace the consumed one.</summary>
    public string NewRememberMeToken { get; set; } = string.Empty;
}
