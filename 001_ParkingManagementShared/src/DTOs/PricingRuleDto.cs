/*
 * An immutable pricing rule exchanged with the admin UI, holding base rates, per-spot-type
 * multipliers, a peak-hour window and a loyalty accrual rate. Records compare by value.
 */
namespace ParkingManagement.Shared.DTOs;

/// <summary>
/// Carries a complete pricing rule to and from the admin UI.
/// </summary>
public record PricingRuleDto
{
    public Guid Id { get; init; }
    public Guid TenantId { get; init; }
    public string Name { get; init; } = string.Empty;
    public decimal HourlyRate { get; init; }
    public decimal DailyRate { get; init; }
    public decimal MonthlyRate { get; init; }

    public decimal VipMultiplier { get; init; }
    public decimal EvMultiplier { get; init; }
    public decimal LargeMultiplier { get; init; }
    public decimal CamperMultiplier { get; init; }

    /// <summary>
    /// These are plain ints; the record itself enforces no hour range and no ordering between start
    /// and end.
    /// </summary>
    public int PeakHourStart { get; init; }
    public int PeakHourEnd { get; init; }
    public decimal PeakMultiplier { get; init; }

    public int LoyaltyPointsPerHour { get; init; }

    public bool IsDefault { get; init; }
}
