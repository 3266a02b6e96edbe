namespace ParkingManagement.Shared.Constants;

/// <summary>The realtime hub's path under the API base address and the names of its events.</summary>
public static class SignalREvents
{
    public const string HubPath = "hubs/parking";
    public const string SpotUpdated = "SpotUpdated";
}
