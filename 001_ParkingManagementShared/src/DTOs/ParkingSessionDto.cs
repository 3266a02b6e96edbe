/*
 * Init-only record describing one parking session, with its vehicle, owner, spot, payment and
 * loyalty details, plus two values computed from its times on every read.
 */
using ParkingManager.DataModel.Enums;

namespace ParkingManagement.Shared.DTOs;

public record ParkingSessionDto
{
    public Guid Id { get; init; }
    public Guid TenantId { get; init; }
    public Guid SpotId { get; init; }
    public string SpotLabel { get; init; } = string.Empty;
    public string? CarModel { get; init; }
    public string LicensePlate { get; init; } = string.Empty;
    public string? OwnerName { get; init; }
    public string? OwnerPhone { get; init; }
    public DateTime StartTime { get; init; }
    public DateTime? EndTime { get; init; }
    public bool IsMonthly { get; init; }
    public bool IsDaily { get; init; }
    public DateTime? MonthlyPaidUntil { get; init; }
    public Guid? CustomerId { get; init; }
    public string? CustomerEmail { get; init; }
    public decimal AmountPaid { get; init; }
    public PaymentMethod PaymentMethod { get; init; }
    public bool IsPaid { get; init; }
    public int LoyaltyPointsEarned { get; init; }
    public string? Notes { get; init; }
    public string? CreatedByEmail { get; init; }

    /// <summary>
    /// True only while EndTime is null, so setting any end time marks the session ended.
    /// </summary>
    public bool IsActive => EndTime == null;
    /// <summary>
    /// Never null in practice: an ended session gives EndTime minus StartTime, and an open one
    /// measures up to DateTime.UtcNow, so its value keeps growing; for example, 10:00 to 12:30
    /// gives 2.5.
    /// </summary>
    public double? DurationHours =>
        EndTime.HasValue
            ? (EndTime.Value - StartTime).TotalHours
            : (DateTime.UtcNow - StartTime).TotalHours;
}
