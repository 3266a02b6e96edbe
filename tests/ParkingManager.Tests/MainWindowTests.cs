using System.Net;
using System.Net.Sockets;
using ParkingManager.DataModel.Enums;
using ParkingManager.LocalDb;
using ParkingManager.LocalDb.Entities;
using ParkingManager.Models;
using ParkingManager.Services;

namespace ParkingManager.Tests;

/// <summary>The main window's shift search rule and its offline queue replay.</summary>
[Collection(AppStateCollection.Name)]
public class MainWindowTests
{
    [Fact]
    public void Shift_Search_Compares_Plates_Without_Spaces_Dashes_Or_Case() =>
        Assert.Equal(ParkingSession.NormalizeRegistration("KR1-2345"), ParkingSession.NormalizeRegistration(" kr 12345"));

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
