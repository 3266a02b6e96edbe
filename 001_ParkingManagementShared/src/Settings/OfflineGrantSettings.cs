namespace ParkingManagement.Shared.Settings;

/// <summary>
/// Signing configuration for the server-issued offline grants.
/// </summary>
public class OfflineGrantSettings
{
    /// <summary>
    /// Private signing key in PEM format.
    /// </summary>
    public string PrivateKeyPem { get; set; } = string.Empty;

    /// <summary>
    /// How many hours the grant stays valid. 72 = 3 days.
    /// </summary>
    public int ValidHours { get; set; } = 72;
}
