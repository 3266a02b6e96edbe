/*
 * Carries a pricing rule's complete new values: rates, multipliers per spot kind and for peak
 * hours, the peak start and end, and loyalty points per hour. No member is nullable, so an unset
 * one arrives as zero.
 */
namespace ParkingManagement.Shared.Requests.Pricing;

public record UpdatePricingRuleRequest
{
    public string Name { get; init; } = string.Empty;
    public decimal HourlyRate { get; init; }
    public decimal DailyRate { get; init; }
    public decimal MonthlyRate { get; init; }
    public decimal VipMultiplier { get; init; }
    public decimal EvMultiplier { get; init; }
    public decimal LargeMultiplier { get; init; }
    public decimal CamperMultiplier { get; init; }
    public int PeakHourStart { get; init; }
    public int PeakHourEnd { get; init; }
    public decimal PeakMultiplier { get; init; }
    public int LoyaltyPointsPerHour { get; init; }
}
