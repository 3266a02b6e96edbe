namespace ParkingManager.DataModel.Entities;

/// <summary>
/// One row per tenant holding operator UI and billing preferences.
/// </summary>
public class TenantSettings : Common.TenantEntity
{
    public bool DiscountEnabled { get; set; }
    public bool AutoRefresh { get; set; } = true;
    public bool IsFullscreen { get; set; }
    public string Theme { get; set; } = "Dark"; // Light / Dark / Dark Blue / Dark Green / Indigo
    public bool WindowCentered { get; set; } = true;

    // --- Night hours (20:00 → 09:00) ---
    public bool NightHoursEnabled { get; set; }
    public bool AllowNightHoursEditing { get; set; }
    public bool BlockMonthlyRelease { get; set; }

    /// <summary>Minutes of parking that are charged-free before billing begins (0 disables).</summary>
    public int FreeMinutes { get; set; }

    // --- Subscription expiry notification thresholds ---
    /// <summary>Warn (yellow) when subscription expires within this many days.</summary>
    public int ExpiryWarnDays { get; set; } = 5;
    /// <summary>Alert (red) when subscription expires within this many days.</summary>
    public int ExpiryAlertDays { get; set; } = 10;

    // --- Long parking warning ---
    /// <summary>Highlight a vehicle that has been parked this many hours or longer.</summary>
    public bool LongParkingWarningEnabled { get; set; }
    public int LongParkingWarningHours { get; set; } = 4;
    public bool AllowTenantAdminPermanentDelete { get; set; }
    public bool AllowTenantAdminPermanentDeleteParking { get; set; }

    // --- Shift times (for Daily Income breakdown) ---
    public string Shift1Name { get; set; } = "Jutarnja";
    /// <summary>
    /// Shift boundaries are whole hours. Shift 3 runs from 22 to the next day's 6.
    /// </summary>
    public int Shift1StartHour { get; set; } = 6;
    public string Shift2Name { get; set; } = "Popodnevna";
    public int Shift2StartHour { get; set; } = 14;
    public string Shift3Name { get; set; } = "Noćna";
    public int Shift3StartHour { get; set; } = 22;

    /// <summary>
    /// Per-tenant secret, empty until set.
    /// </summary>
    public string TicketSecret { get; set; } = string.Empty;

    /// <summary>
    /// A system time zone identifier used for local times; auto-detect may override it.
    /// </summary>
    public string TimeZoneId { get; set; } = "Europe/Sarajevo";
    public bool TimeZoneAutoDetect { get; set; } = true;

    // Navigation
    public Tenant Tenant { get; set; } = null!;
}
