/*
 * Exercises the local SQLite store and the static services over it, reading tables back through
 * LocalDbContext to check what the services wrote. xUnit builds a new instance per test, so the
 * constructor gives each test a fresh tenant, makes sure the schema exists, and signs that tenant
 * in. The services then tag and filter rows by the signed-in tenant. Tests that change shared
 * state, such as LocalAppConfig.Instance or the database file itself, restore or rebuild it so
 * that later tests still find a working database.
 */
using ParkingManager.DataModel.Enums;
using ParkingManager.LocalDb;
using ParkingManager.LocalDb.Entities;
using ParkingManager.Services;

namespace ParkingManager.Tests;

/// <summary>
/// The local SQLite database and its services, each test signed in to a tenant of its own so the
/// shared database file needs no clearing between tests.
/// </summary>
[Collection(AppStateCollection.Name)]
public class LocalDbTests
{
    /// <summary>
    /// The database file that two tests delete or overwrite directly and that the backup test
    /// compares byte for byte.
    /// </summary>
    private static readonly string DbPath = Path.Combine(AppPaths.BaseDir, AppConstants.LocalUserCacheDbFileName);
    private readonly Guid _tenant = Guid.NewGuid();

    public LocalDbTests()
    {
        LocalUserCacheService.EnsureCreated();
        SignIn(_tenant, "user-1");
    }

    /// <summary>
    /// The cleanup test calls this once per tenant, so the rows it writes are tagged with each
    /// tenant in turn.
    /// </summary>
    private static void SignIn(Guid tenant, string userId) =>
        SessionContext.Current.SetAuth("token", userId, tenant, "Operator", "Admin", email: "op@example.com");

    [Fact]
    public void EnsureCreated_Builds_The_Database_From_A_Clean_Folder_And_A_Cached_User_Logs_In_Offline()
    {
        // Deleting the file first proves that EnsureCreated builds the schema from nothing rather
        // than reusing a file left by earlier tests.
        File.Delete(DbPath);
        LocalUserCacheService.EnsureCreated();
        Assert.True(File.Exists(DbPath));

        LocalUserCacheService.SaveUser("op@example.com", "user-1", "Operator", "Admin", _tenant, "Garage");
        // A second start finds the schema in place and keeps the data.
        LocalUserCacheService.EnsureCreated();

        var user = LocalUserCacheService.GetUser("op@example.com", _tenant.ToString());
        Assert.NotNull(user);
        Assert.Equal(("user-1", "Operator", "Admin", "Garage"), (user.UserId, user.DisplayName, user.Role, user.TenantName));
        // The cache is keyed by email and tenant together, so the same email under another tenant
        // finds nothing.
        Assert.Null(LocalUserCacheService.GetUser("op@example.com", Guid.NewGuid().ToString()));
    }

    [Fact]
    public void EnsureCreated_Replaces_A_Corrupt_Database_File()
    {
        // Plain text sits where the SQLite file should be; EnsureCreated must replace it so that
        // the save and read below succeed.
        File.WriteAllText(DbPath, "not a database, just some text that is long enough to be read as a header");
        LocalUserCacheService.EnsureCreated();

        LocalUserCacheService.SaveUser("op@example.com", "user-1", "Operator", "Admin", _tenant, "Garage");
        Assert.NotNull(LocalUserCacheService.GetUser("op@example.com", _tenant.ToString()));
    }

    [Fact]
    public void Offline_Park_Then_Release_Turns_The_Queued_Park_Into_Park_And_Close()
    {
        var spot = Guid.NewGuid();
        OfflineSyncService.EnqueuePark(spot, "WX 12345", "Golf", "Jan", "", "", "", false, PaymentMethod.Cash, false, 0m, null, null, SpotType.Standard);
        Assert.Contains(spot, OfflineSyncService.GetPendingParkSpotIds());

        // A release on a spot with a pending park returns true and folds into that park's row
        // instead of adding a second one.
        Assert.True(OfflineSyncService.TryConvertPendingParkToClose(spot, PaymentMethod.Card, true, 12.5m));

        using var db = new LocalDbContext();
        var entry = Assert.Single(db.OfflineQueue.Where(e => e.SpotApiId == spot.ToString()));
        // The single ParkAndClose row keeps the park's plate, so the pending count is 1, not 2.
        Assert.Equal((OfflineQueueOps.ParkAndClose, OfflineQueueStatus.Pending), (entry.OperationType, entry.Status));
        Assert.Contains("WX 12345", entry.Payload);
        Assert.Equal(1, OfflineSyncService.GetPendingCount());
    }

    [Fact]
    public void A_Release_With_No_Pending_Park_Is_Queued_On_Its_Own_Until_Marked_Synced()
    {
        var spot = Guid.NewGuid();
        // False means there is no pending park to fold into, so the caller queues the release as a
        // row of its own.
        Assert.False(OfflineSyncService.TryConvertPendingParkToClose(spot, PaymentMethod.Cash, true, 5m));
        OfflineSyncService.EnqueueRelease(spot, Guid.NewGuid(), PaymentMethod.Cash, true, 5m);
        Assert.Contains(spot, OfflineSyncService.GetPendingReleaseSpotIds());

        // Marking by spot removes the spot from the pending releases and leaves the count at 0.
        OfflineSyncService.MarkReleaseQueueEntrySynced(spot);
        Assert.DoesNotContain(spot, OfflineSyncService.GetPendingReleaseSpotIds());
        Assert.Equal(0, OfflineSyncService.GetPendingCount());
    }

    [Fact]
    public void Audit_Entries_Chain_And_A_Tampered_Row_Is_Found()
    {
        // Three entries for this tenant form one chain, which checks as (true, 3, 0).
        LocalAuditService.Log(AuditAction.SessionStarted, "Spot", "A1", "park WX 12345");
        LocalAuditService.Log(AuditAction.SessionEnded, "Spot", "A1", "release WX 12345");
        LocalAuditService.Log(AuditAction.PricingChanged, "Pricing", "", "hourly 5");
        Assert.Equal((true, 3, 0), LocalAuditService.VerifyChainIntegrity());

        using (var db = new LocalDbContext())
        {
            var tenant = _tenant.ToString();
            // Picks the second of this tenant's rows by Id, so the change sits in the middle of
            // the chain.
            var row = db.AuditLogs.Where(l => l.TenantId == tenant).OrderBy(l => l.Id).Skip(1).First();
            row.Details = "release WX 12345 for free";
            db.SaveChanges();
        }

        // Only Details changed, yet the check now reports false, with the row count still 3 and 1
        // as its last value.
        Assert.Equal((false, 3, 1), LocalAuditService.VerifyChainIntegrity());
    }

    [Fact]
    public void Backup_Copies_The_Database_And_Keeps_Only_The_Newest_Copies()
    {
        var config = LocalAppConfig.Instance;
        // LocalAppConfig.Instance is shared, so both settings are saved here and restored in
        // finally even when an assert fails.
        var (enabled, retention) = (config.BackupEnabled, config.BackupRetentionDays);
        try
        {
            // Starting without a backup folder lets the disabled run prove that it creates
            // nothing.
            if (Directory.Exists(LocalBackupService.BackupDir)) Directory.Delete(LocalBackupService.BackupDir, true);
            config.BackupEnabled = false;
            LocalBackupService.RunIfEnabled();
            Assert.False(Directory.Exists(LocalBackupService.BackupDir));

            config.BackupEnabled = true;
            config.BackupRetentionDays = 2;
            Directory.CreateDirectory(LocalBackupService.BackupDir);
            // Three old files named like backups; with the new copy there are four, and a
            // retention of 2 must leave the newest old one and the fresh copy.
            foreach (var day in new[] { "01", "02", "03" })
                File.WriteAllText(Path.Combine(LocalBackupService.BackupDir, $"backup_2000-01-{day}_08-00.db"), "old");

            LocalBackupService.RunIfEnabled();

            var kept = Directory.GetFiles(LocalBackupService.BackupDir).Select(Path.GetFileName).Order().ToList();
            Assert.Equal(2, kept.Count);
            Assert.Equal("backup_2000-01-03_08-00.db", kept[0]);
            // kept[1] is the copy just made and must match the live database byte for byte.
            Assert.Equal(File.ReadAllBytes(DbPath), File.ReadAllBytes(Path.Combine(LocalBackupService.BackupDir, kept[1]!)));
        }
        finally
        {
            (config.BackupEnabled, config.BackupRetentionDays) = (enabled, retention);
        }
    }

    [Fact]
    public void Tenant_Cleanup_Removes_Only_Tenants_That_Are_Not_Authorised()
    {
        var other = Guid.NewGuid();
        // Each tenant gets a cached user, an audit entry and a completed session, all written
        // while that tenant is signed in.
        foreach (var tenant in new[] { _tenant, other })
        {
            SignIn(tenant, "user-1");
            LocalUserCacheService.SaveUser("op@example.com", "user-1", "Operator", "Admin", tenant, "Garage");
            LocalAuditService.Log(AuditAction.SessionStarted, "Spot", "A1", "park");
            OfflineSyncService.SaveCompletedSession(Guid.NewGuid(), "A1", "WX 1", DateTime.Now, DateTime.Now, false, true, 3m);
        }

        // With no authorised tenant known nothing is deleted.
        LocalTenantCleanupService.CleanupUnauthorizedTenants([]);
        Assert.NotNull(LocalUserCacheService.GetUser("op@example.com", other.ToString()));

        // Now only _tenant is authorised, so every row of other must go, while _tenant keeps its
        // one audit entry and one completed session.
        LocalTenantCleanupService.CleanupUnauthorizedTenants([_tenant.ToString()]);

        using var db = new LocalDbContext();
        string kept = _tenant.ToString(), removed = other.ToString();
        Assert.NotNull(LocalUserCacheService.GetUser("op@example.com", kept));
        Assert.Null(LocalUserCacheService.GetUser("op@example.com", removed));
        Assert.Equal((1, 1), (db.AuditLogs.Count(a => a.TenantId == kept), db.CompletedSessions.Count(s => s.TenantId == kept)));
        Assert.Equal((0, 0), (db.AuditLogs.Count(a => a.TenantId == removed), db.CompletedSessions.Count(s => s.TenantId == removed)));
    }

    [Fact]
    public void Daily_Revenue_Keeps_One_Amount_A_Day_And_Adds_Unsynced_Offline_Takings()
    {
        // Two saves on the same day, 100 then 150; the second replaces the first rather than
        // adding to it.
        LocalDailyRevenueService.Save(DateTime.Today.AddHours(9), 100m);
        LocalDailyRevenueService.Save(DateTime.Today.AddHours(17), 150m);
        // An offline session of 20 with no server id, so it is not yet in the server's total.
        OfflineSyncService.SaveCompletedSession(Guid.NewGuid(), "A1", "WX 12345", DateTime.Now.AddHours(-2), DateTime.Now, false, true, 20m);
        // Confirmed by the server: already in the server's total, so not added again.
        OfflineSyncService.SaveCompletedSession(Guid.NewGuid(), "A2", "WX 54321", DateTime.Now.AddHours(-1), DateTime.Now, false, true, 7m, Guid.NewGuid().ToString());

        Assert.True(LocalDailyRevenueService.HasRecordForToday());
        Assert.Equal(150m, LocalDailyRevenueService.Get(DateTime.Today));
        // Today's total is the saved 150 plus the unsynced 20, giving 170; the confirmed 7 is left
        // out.
        Assert.Equal(170m, LocalDailyRevenueService.GetTodayTotal());
        // A day with no saved record reads as 0.
        Assert.Equal(0m, LocalDailyRevenueService.Get(DateTime.Today.AddDays(-1)));
    }
}
