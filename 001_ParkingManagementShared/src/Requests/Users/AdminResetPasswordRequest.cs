namespace ParkingManagement.Shared.Requests.Users;

/// <summary>Sets a new password for a user on behalf of an administrator.</summary>
public class AdminResetPasswordRequest
{
    /// <summary>
    /// Carries no StrongPassword or Required attribute here, so any policy check must happen
    /// elsewhere.
    /// </summary>
    public string NewPassword { get; set; } = string.Empty;
}
