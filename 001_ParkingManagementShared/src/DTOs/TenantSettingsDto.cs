/*
 * Holds settings as init-only properties: flags, numeric limits, three named shifts and time zone
 * options; any property left out of the object initializer keeps its default here.
 */
namespace ParkingManagement.Shared.DTOs;

public class TenantSettingsDto
{
    public bool AutoRefresh { get; init; }
    public bool DiscountEnabled { get; init; }
    public bool IsFullscreen { get; init; }
    public bool WindowCentered { get; init; }
    public bool NightHoursEnabled { get; init; }
    public bool AllowNightHoursEditing { get; init; }
    public bool BlockMonthlyRelease { get; init; }
    /// <summary>
    /// Defaults to 0, because no initializer is given and int starts at zero.
    /// </summary>
    public int FreeMinutes { get; init; }
    public string Theme { get; init; } = "Dark";
    public int ExpiryWarnDays { get; init; } = 5;
    public int ExpiryAlertDays { get; init; } = 10;
    public bool AllowTenantAdminPermanentDelete { get; init; }
    public bool AllowTenantAdminPermanentDeleteParking { get; init; }
    public bool LongParkingWarningEnabled { get; init; }
    public int LongParkingWarningHours { get; init; } = 4;

    // Shifts
    public string Shift1Name { get; init; } = "Jutarnja";
    /// <summary>
    /// The default start hours 6, 14 and 22 split the day into three eight-hour blocks, the last
    /// running past midnight until 6.
    /// </summary>
    public int Shift1StartHour { get; init; } = 6;
    public string Shift2Name { get; init; } = "Popodnevna";
    public int Shift2StartHour { get; init; } = 14;
    public string Shift3Name { get; init; } = "Noćna";
    public int Shift3StartHour { get; init; } = 22;

    // Ticket secret & timezone
    public string TicketSecret { get; init; } = string.Empty;
    public string TimeZoneId { get; init; } = "Europe/Sarajevo";
    public bool TimeZoneAutoDetect { get; init; } = true;
}
