using ParkingManager.DataModel.Enums;
using ParkingManager.Models;

namespace ParkingManager;

/// <summary>The main window's plain rules: spot statistics, plate search and the park/release choice.</summary>
internal static class MainWindowRules
{
    /// <summary>A free spot opens the park dialog; a spot in any other state opens the release dialog.</summary>
    public static bool ShouldRelease(ParkingSpot spot) => spot.Status != SpotStatus.Free;

    /// <summary>
    /// Case-insensitive part of the plate ("kr1" finds "KR12345"); free spots and spots without a
    /// plate never match.
    /// </summary>
    public static bool MatchesPlate(ParkingSpot spot, string query) =>
        spot.Status != SpotStatus.Free
        && !string.IsNullOrWhiteSpace(spot.LicensePlate)
        && spot.LicensePlate.ToLower().Contains(query.ToLower());

    /// <summary>A reservation that starts later than now.</summary>
    public static bool IsFutureReservation(ParkingSpot spot) => spot.ReservedFrom > DateTime.Now;

    /// <summary>An occupied or reserved spot whose vehicle has stood there for at least the given hours.</summary>
    public static bool IsLatePickup(ParkingSpot spot, int hours) =>
        spot.Status is SpotStatus.Occupied or SpotStatus.Reserved
        && spot.ReservedFrom is { } from && DateTime.Now - from >= TimeSpan.FromHours(hours);

    public sealed record SpotStats(int Total, int Reserved, int Cancelled, int Occupied, int StdFree, int VipFree, int DisabledFree);

    /// <summary>
    /// The statistics tiles: reserved counts only reservations that are not late, and every spot
    /// that is neither reserved nor cancelled counts as occupied.
    /// </summary>
    public static SpotStats CountStats(IReadOnlyCollection<ParkingSpot> spots, int lateHours)
    {
        int total = spots.Count;
        int reserved = spots.Count(s => s.Status == SpotStatus.Reserved && !IsLatePickup(s, lateHours));
        int cancelled = spots.Count(s => s.Status == SpotStatus.Cancelled);
        return new SpotStats(total, reserved, cancelled, total - reserved - cancelled,
            spots.Count(s => s.Type == SpotType.Standard && s.Status == SpotStatus.Free),
            spots.Count(s => s.Type == SpotType.VIP && s.Status == SpotStatus.Free),
            spots.Count(s => s.Type == SpotType.Disabled && s.Status == SpotStatus.Free));
    }

    /// <summary>
    /// Leaving offline mode needs the server to answer; then only a licence the server refuses
    /// (false) keeps the station from going online, an unknown answer (null) does not.
    /// </summary>
    public static bool CanGoOnline(bool reachable, bool? licenced) => reachable && licenced != false;

    /// <summary>True once the moment has gone by.</summary>
    public static bool IsPast(this DateTime moment) => moment < DateTime.Now;
}
