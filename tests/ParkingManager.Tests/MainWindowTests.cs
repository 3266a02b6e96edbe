using System.Net;
using System.Net.Sockets;
using ParkingManager.DataModel.Enums;
using ParkingManager.LocalDb;
using ParkingManager.LocalDb.Entities;
using ParkingManager.Models;
using ParkingManager.Services;

namespace ParkingManager.Tests;

/// <summary>The main window's rules (MainWindowRules) and its offline queue replay.</summary>
[Collection(AppStateCollection.Name)]
public class MainWindowTests
{
    private static ParkingSpot Spot(SpotStatus status, string plate = "", SpotType type = SpotType.Standard, double hoursAgo = 0) =>
        new() { Status = status, LicensePlate = plate, Type = type, ReservedFrom = hoursAgo > 0 ? DateTime.Now.AddHours(-hoursAgo) : null };

    [Theory]
    [InlineData(SpotStatus.Free, false)]
    [InlineData(SpotStatus.Occupied, true)]
    [InlineData(SpotStatus.Reserved, true)]
    [InlineData(SpotStatus.Maintenance, true)]
    public void A_Free_Spot_Opens_Park_And_Any_Other_State_Opens_Release(SpotStatus status, bool release) =>
        Assert.Equal(release, MainWindowRules.ShouldRelease(Spot(status)));

    [Theory]
    [InlineData(SpotStatus.Occupied, "KR12345", "kr1", true)]
    [InlineData(SpotStatus.Reserved, "KR12345", "12345", true)]
    [InlineData(SpotStatus.Occupied, "KR12345", "WX", false)]
    [InlineData(SpotStatus.Free, "KR12345", "kr1", false)]
    [InlineData(SpotStatus.Occupied, " ", " ", false)]
    public void Plate_Search_Matches_Part_Of_The_Plate_Of_Taken_Spots_Only(SpotStatus status, string plate, string query, bool match) =>
        Assert.Equal(match, MainWindowRules.MatchesPlate(Spot(status, plate), query));

    [Fact]
    public void Shift_Search_Compares_Plates_Without_Spaces_Dashes_Or_Case() =>
        Assert.Equal(ParkingSession.NormalizeRegistration("KR1-2345"), ParkingSession.NormalizeRegistration(" kr 12345"));

    [Fact]
    public void Statistics_Count_Late_Reservations_As_Occupied_And_Free_Spots_By_Type()
    {
        var spots = new List<ParkingSpot>
        {
            Spot(SpotStatus.Free), Spot(SpotStatus.Free, type: SpotType.VIP), Spot(SpotStatus.Free, type: SpotType.Disabled),
            Spot(SpotStatus.Reserved, "A", hoursAgo: 1), Spot(SpotStatus.Reserved, "B", hoursAgo: 5),
            Spot(SpotStatus.Cancelled), Spot(SpotStatus.Occupied, "C", hoursAgo: 1),
        };

        var stats = MainWindowRules.CountStats(spots, lateHours: 4);

        Assert.Equal(new MainWindowRules.SpotStats(7, 1, 1, 5, 1, 1, 1), stats);
    }

    [Theory]
    [InlineData(false, true, false)]
    [InlineData(true, true, true)]
    [InlineData(true, null, true)]
    [InlineData(true, false, false)]
    public void Going_Online_Needs_A_Reachable_Server_That_Does_Not_Refuse_The_Licence(bool reachable, bool? licenced, bool online) =>
        Assert.Equal(online, MainWindowRules.CanGoOnline(reachable, licenced));

    [Fact]
    public async Task Replaying_The_Queue_With_The_Server_Unreachable_Keeps_Entries_Queued_And_Counts_Retries()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        EncryptedConfig.SetApiUrl($"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/");
        probe.Stop();
        AppConstants.ResetApiBaseUrl();
        LocalUserCacheService.EnsureCreated();
        SessionContext.Current.SetAuth("token", "user-1", Guid.NewGuid(), "Operator", "Admin", email: "op@example.com");
        var spot = Guid.NewGuid();
        var pendingBefore = OfflineSyncService.GetPendingCount();
        OfflineSyncService.EnqueuePark(spot, "WX 12345", "Golf", "Jan", "", "", "", false, PaymentMethod.Cash, false, 0m, null, null, SpotType.Standard);

        // A failure with retries left is counted as neither done nor failed.
        Assert.Equal((0, 0), await OfflineSyncService.ProcessQueueAsync());
        Assert.Equal((0, 0), await OfflineSyncService.ProcessQueueAsync());

        using var db = new LocalDbContext();
        var entry = Assert.Single(db.OfflineQueue.Where(e => e.SpotApiId == spot.ToString()));
        Assert.Equal((OfflineQueueStatus.Pending, 2), (entry.Status, entry.RetryCount));
        Assert.Equal(pendingBefore + 1, OfflineSyncService.GetPendingCount());
        SessionContext.Current.Clear();
    }
}
