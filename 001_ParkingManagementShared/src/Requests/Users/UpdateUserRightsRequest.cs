/*
 * Sends one integer per module plus an admin flag; no ranges are declared, so any int passes
 * validation here.
 */
namespace ParkingManagement.Shared.Requests.Users;

/// <summary>Updates the per-module rights of a user.</summary>
public class UpdateUserRightsRequest
{
    public int ParkingEditor { get; set; }
    public int Sessions { get; set; }
    public int Pricing { get; set; }
    public int Reports { get; set; }
    public int AuditLog { get; set; }
    public int Reservations { get; set; }
    public int VehicleSearch { get; set; }
    public int Spots { get; set; }
    public bool IsAdmin { get; set; }
}
