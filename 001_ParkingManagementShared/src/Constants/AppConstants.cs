namespace ParkingManagement.Shared.Constants;

public static class AppConstants
{
    /// <summary>
    /// Ticket-signing secret used when neither the tenant's settings nor the local config hold one.
    /// </summary>
    public const string DefaultTicketSecret = "ParkingManager.TicketSecret.Default";
}
