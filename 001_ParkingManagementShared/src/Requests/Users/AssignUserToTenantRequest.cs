namespace ParkingManagement.Shared.Requests.Users;

/// <summary>Assigns an existing user to a tenant.</summary>
public class AssignUserToTenantRequest
{
    /// <summary>
    /// Target tenant is not in the body.
    /// </summary>
    public Guid UserId { get; set; }
}
