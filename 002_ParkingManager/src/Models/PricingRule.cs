/*
 * Holds pricing settings as plain settable properties with defaults: hourly, daily and monthly
 * rates, multipliers per spot type and for peak hours, and loyalty points per hour. Unlike
 * ParkingSpot, it raises no change notices.
 */
namespace ParkingManager.Models;

/// <summary>
/// Configurable pricing rules for parking calculations.
/// </summary>
public class PricingRule
{
    public decimal HourlyRate { get; set; } = 2.00m;
    public decimal DailyRate { get; set; } = 15.00m;
    public decimal MonthlyRate { get; set; } = 80.00m;
    public decimal VipMultiplier { get; set; } = 1.5m;
    public decimal EvMultiplier { get; set; } = 1.2m;
    public decimal LargeMultiplier { get; set; } = 1.3m;
    public decimal CamperMultiplier { get; set; } = 1.2m;
    /// <summary>
    /// These defaults of 8 and 18 read as hours of the day, and nothing checks that the start is
    /// below the end.
    /// </summary>
    public int PeakHourStart { get; set; } = 8;
    public int PeakHourEnd { get; set; } = 18;
    public decimal PeakMultiplier { get; set; } = 1.3m;
    public int LoyaltyPointsPerHour { get; set; } = 10;
}
