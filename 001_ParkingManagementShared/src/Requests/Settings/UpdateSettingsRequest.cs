namespace ParkingManagement.Shared.Requests.Settings;

/// <summary>
/// Flat payload for the user settings.
/// </summary>
public class UpdateSettingsRequest
{
    /// <summary>
    /// Defaults apply when the client omits a field, so a partial payload resets those values.
    /// </summary>
    public string Theme { get; set; } = "Dark";
    public bool AutoRefresh { get; set; }
    public bool DiscountEnabled { get; set; }
    public bool IsFullscreen { get; set; }
    public bool WindowCentered { get; set; }
    /// <summary>
    /// Warn default 5 days and alert default 10 days; no rule orders the two.
    /// </summary>
    public int ExpiryWarnDays { get; set; } = 5;
    public int ExpiryAlertDays { get; set; } = 10;
    public bool NightHoursEnabled { get; set; }
    public bool AllowNightHoursEditing { get; set; }
    public bool BlockMonthlyRelease { get; set; }
    /// <summary>
    /// Zero means no free period; negatives are not rejected.
    /// </summary>
    public int FreeMinutes { get; set; }

    /// <summary>
    /// Dozvola Tenant Administratoru za trajno brisanje tenanta.
    /// </summary>
    public bool AllowTenantAdminPermanentDelete { get; set; }

    /// <summary>
    /// Dozvola Tenant Administratoru za trajno brisanje parkinga.
    /// </summary>
    public bool AllowTenantAdminPermanentDeleteParking { get; set; }

    // Long-parking warning thresholds
    public bool LongParkingWarningEnabled { get; set; }
    /// <summary>
    /// Hours before a long-parking warning, e.g. 4.
    /// </summary>
    public int LongParkingWarningHours { get; set; } = 4;

    /// <summary>
    /// Time zone id for this tenant.
    /// </summary>
    public string? TimeZoneId { get; set; }

    // ── Smjenski rad: ime i početak svake od 3 smjene ──
    public string Shift1Name { get; set; } = "Jutarnja";
    /// <summary>
    /// Start hours are expected in 0..23 but not validated.
    /// </summary>
    public int Shift1StartHour { get; set; } = 6;
    public string Shift2Name { get; set; } = "Popodnevna";
    public int Shift2StartHour { get; set; } = 14;
    public string Shift3Name { get; set; } = "Noćna";
    /// <summary>
    /// Default shifts start at 6, 14 and 22, giving three 8-hour blocks.
    /// </summary>
    public int Shift3StartHour { get; set; } = 22;
}
