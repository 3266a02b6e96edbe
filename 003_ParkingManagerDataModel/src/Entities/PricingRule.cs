/*
 * Holds one tenant's pricing: hourly, daily and monthly rates, multipliers for VIP, EV, large and
 * camper spots and for a peak window, and loyalty earning, all with defaults set on a new rule.
 */
namespace ParkingManager.DataModel.Entities;

public class PricingRule : Common.TenantEntity
{
    public string Name { get; set; } = "Default";
    public decimal HourlyRate { get; set; } = 2.00m;
    public decimal DailyRate { get; set; } = 15.00m;
    public decimal MonthlyRate { get; set; } = 80.00m;
    public decimal VipMultiplier { get; set; } = 1.5m;
    public decimal EvMultiplier { get; set; } = 1.2m;
    public decimal LargeMultiplier { get; set; } = 1.3m;
    public decimal CamperMultiplier { get; set; } = 1.2m;
    public int PeakHourStart { get; set; } = 8;     // 24h
    public int PeakHourEnd { get; set; } = 18;
    public decimal PeakMultiplier { get; set; } = 1.3m;

    /// <summary>Loyalty points credited per hour of a paid stay. 0 disables earning.</summary>
    public int LoyaltyPointsPerHour { get; set; } = 10;

    /// <summary>
    /// IsDefault starts true on every new instance.
    /// </summary>
    public bool IsDefault { get; set; } = true;

    // Navigation
    public Tenant Tenant { get; set; } = null!;
}
