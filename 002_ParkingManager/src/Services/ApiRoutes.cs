/*
 * Relative API route strings and the pieces used to build query URLs. Each one is a constant or a
 * small method that joins fixed text with an argument, so nothing here touches the network.
 */
namespace ParkingManager.Services;

/// <summary>Routes of the server's REST API, relative to <see cref="AppConstants.ApiBaseUrl"/>.</summary>
public static class ApiRoutes
{
    public const string Authenticate = "auth/me";
    public const string Blacklist = "blacklist";
    /// <summary>
    /// Puts the plate into the path exactly as given: BlacklistCheck("AB123") gives
    /// "blacklist/check/AB123".
    /// </summary>
    public static string BlacklistCheck(string plate) => $"{Blacklist}/check/{plate}";
    public const string Customers = "customers";
    public const string ParkingFloors = "floors";
    public const string Spots = "spots";
    public const string ParkingSessions = "sessions";
    public const string CurrentPricingRule = "pricing/current";
    public const string Invoices = "invoices";
    /// <summary>
    /// Gives "invoices/my", built from Invoices so that the two routes stay in step.
    /// </summary>
    public static string MyInvoices() => $"{Invoices}/my";
    public const string Profile = "tenant/profile";
    public const string ServiceCatalog = "services";
    public const string Heartbeat = "clients/heartbeat";
    public const string ClientVersion = "clients/version";
    public const string OfflineGrant = "clients/offline-grant";
    public const string LicenceStatus = "/api/license/status";
    public const string SwitchParking = "auth/switch-parking";
    public const string ActiveMonthlySessions = "sessions/monthly/active";
}

/// <summary>Routes with their query prefixes, and the date formats that the API takes.</summary>
public static class StringResources
{
    /// <summary>
    /// Both formats are year-month-day with dashes, matching the from, to and date query values
    /// that these URLs end with.
    /// </summary>
    public static string RangeDateFormat() => "yyyy-MM-dd";
    public static string DayDateFormat() => "yyyy-MM-dd";
    public static string RangeToParameter() => "&to=";

    /// <summary>
    /// The URL ends at "from=", so a from date goes right after it, then RangeToParameter and a to
    /// date, giving "reports?from=&lt;date&gt;&amp;to=&lt;date&gt;".
    /// </summary>
    public static string ReportUrl() => "reports?from=";
    public static string DailyReportUrl() => "reports/daily?date=";
    /// <summary>
    /// Ends in a slash, so the plate follows directly: "sessions/by-plate/" plus the plate.
    /// </summary>
    public static string SessionsByPlateUrl() => ApiRoutes.ParkingSessions + "/by-plate/";
    public static string SessionsRangeUrl() => ApiRoutes.ParkingSessions + "?from=";
    public static string SettingsUrl() => "settings";
    public static string TicketsUrl() => "tickets";
    public static string AuditUrl() => "audit";
}
