/*
 * Display texts and colour strings for two dialogs. Most members are constants or methods that
 * return fixed text. Only the currency pieces read CurrencyService.Symbol, so they follow
 * whichever profile is loaded at the time of each call.
 */
using ParkingManager.Services;

namespace ParkingManager.Windows;

/// <summary>Texts and colours of the pricing dialog and of the parking-spot dialog.</summary>
internal static class Strings
{
    // ── PricingDialog ──
    public static string NightHoursEnabledInfo() => "Night hours are enabled.";
    public static string NightHoursDisabledInfo() => "Night hours are disabled in the settings.";
    /// <summary>
    /// The range 0–23 covers the hours of a day on the 24-hour clock.
    /// </summary>
    public static string PeakHoursEditableLabel() => "Night hours (0–23) and multiplier can be edited.";
    public static string PeakHoursReadOnlyLabel() => "Night hours are set in the settings and cannot be edited here.";
    /// <summary>
    /// ARGB hex: the leading FF is full opacity and the remaining six digits are the RGB colour.
    /// </summary>
    public static string ValidBorderColor() => "#FFABADB3";
    /// <summary>
    /// Read on every call: with no profile loaded it gives " EUR"; otherwise it gives a space
    /// followed by the profile's currency.
    /// </summary>
    public static string CurrencySuffix() => " " + CurrencyService.Symbol;
    public static string ResultSeparator() => " = ";
    public static string MultiplierSeparator() => " h × ";
    public static string HourlyPreviewPrefix() => "Hourly: ";
    public static string HourlyPreviewMiddle() => " h = ";
    public static string NightHoursOffPreview() => "Night rate: off";
    /// <summary>
    /// Both prefixes end in a space or a multiplication sign, leaving room for a value after them.
    /// </summary>
    public static string NightHoursActivePreviewPrefix() => "Night rate now: × ";
    public static string NightHoursInactivePreviewPrefix() => "Night rate not active now: ";
    public static string VipPreviewPrefix() => "VIP: ";
    public static string VipPreviewOff() => "VIP: off";
    public static string EvPreviewPrefix() => "EV: ";
    public static string EvPreviewOff() => "EV: off";
    public static string CamperPreviewPrefix() => "Camper: ";
    public static string CamperPreviewOff() => "Camper: off";
    public static string LargePreviewPrefix() => "Large vehicle: ";
    public static string LargePreviewOff() => "Large vehicle: off";
    public static string MonthlyPreviewPrefix() => "Monthly: ";
    /// <summary>
    /// Builds on CurrencySuffix, so it gives " EUR / month" when no profile is loaded.
    /// </summary>
    public static string MonthlyPreviewSuffix() => CurrencySuffix() + " / month";
    public static string InvalidInputMessage() => "Please enter valid numbers in all fields.";
    public static string ValidationTitle() => "Validation";
    public static string InvalidMultiplierMessage() => "Multipliers must be greater than zero.";

    // ── ParkingSpotDialog ──
    public const string GroundFloor = "Ground Floor";
    public const string MeterUnit = "m";
    public const string RON = "RON";
    public const string NameSeparator = " ";
    public const string PointsPrefix = "Points: +";
    public const string PointsLabel = "points";
    /// <summary>
    /// The colours are #RRGGBB strings, which ColorStringToBrushConverter can turn into brushes.
    /// </summary>
    public const string OccupiedColor = "#F44336";
    public const string ReservedColor = "#FF9800";
    public const string VipColor = "#9C27B0";
    public const string EvColor = "#FF8F00";
    public const string StandardColor = "#4CAF50";
    public const string StatusOccupied = "Occupied";
    public const string StatusReserved = "Reserved";
    public const string StatusAvailable = "Available";
    public const string PdfErrorTitle = "Print Error";
    public const string PdfErrorMessage = "Unable to generate reservation.";
}
