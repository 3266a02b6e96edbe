/*
 * Keeps a finished session's tenant, spot, plate, start and end times, monthly and payment state,
 * amount paid and user id in the local database.
 */
namespace ParkingManager.LocalDb.Entities;

/// <summary>A finished parking session kept locally until the server confirms it.</summary>
public class LocalCompletedSession
{
    public int Id { get; set; }
    public string TenantId { get; set; } = string.Empty;
    public string SpotApiId { get; set; } = string.Empty;
    public string SpotId { get; set; } = string.Empty;
    public string LicensePlate { get; set; } = string.Empty;
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
    public bool IsMonthly { get; set; }
    public bool IsPaid { get; set; }
    public decimal AmountPaid { get; set; }
    public bool IsSynced { get; set; }
    /// <summary>
    /// Nullable, unlike the other ids, so a row can exist before any server session id is known.
    /// </summary>
    public string? ServerSessionId { get; set; }
    public string UserId { get; set; } = string.Empty;
    public DateTime CreatedAt { get; set; }
}
