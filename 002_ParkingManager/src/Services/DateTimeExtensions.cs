using System;

namespace ParkingManager.Services;

public static class DateTimeExtensions
{
    /// <summary>
    /// Converts a naive DateTime from the API (which is always UTC based on backend C#)
    /// into the client's local time zone.
    /// </summary>
    public static DateTime FromApiUtc(this DateTime utcNaive)
    {
        // SpecifyKind relabels the value without shifting it, so ToLocalTime applies the offset
        // exactly once; 12:00 from the API becomes 14:00 at UTC+2.
        return DateTime.SpecifyKind(utcNaive, DateTimeKind.Utc).ToLocalTime();
    }

    /// <summary>
    /// Converts a nullable naive DateTime from the API into local time.
    /// </summary>
    public static DateTime? FromApiUtc(this DateTime? utcNaive)
    {
        return utcNaive?.FromApiUtc();
    }
}
