namespace ParkingManagement.Shared.Requests.Settings;

/// <summary>
/// Reports the detected time zone. <c>TimeZoneId</c> may contain slashes (e.g. <c>Europe/Belgrade</c>).
/// </summary>
public class ReportDetectedTimeZoneRequest
{
    /// <summary>
    /// 100 characters covers slash-separated ids.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.MaxLength(100)]
    public string TimeZoneId { get; set; } = string.Empty;
}
