using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using ParkingManager.LocalDb.Entities;
using ParkingManager.Services;

namespace ParkingManager.LocalDb;

/// <summary>The client's local SQLite database.</summary>
public class LocalDbContext : DbContext
{
    public DbSet<LocalUserCache> Users => Set<LocalUserCache>();
    public DbSet<IssuedTicket> IssuedTickets => Set<IssuedTicket>();
    public DbSet<LocalAuditLog> AuditLogs => Set<LocalAuditLog>();
    public DbSet<LocalBlacklistEntry> Blacklist => Set<LocalBlacklistEntry>();
    public DbSet<LocalCompletedSession> CompletedSessions => Set<LocalCompletedSession>();
    public DbSet<LocalDailyRevenue> DailyRevenues => Set<LocalDailyRevenue>();
    public DbSet<LocalFloorSnapshot> FloorSnapshots => Set<LocalFloorSnapshot>();
    public DbSet<LocalReleasedSpot> ReleasedSpots => Set<LocalReleasedSpot>();
    public DbSet<OfflineQueueEntry> OfflineQueue => Set<OfflineQueueEntry>();

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder) =>
        optionsBuilder
            // Unpooled, so no handle stays open on the file that EnsureCreated may delete and a
            // restore may overwrite.
            .UseSqlite($"Data Source={Path.Combine(AppPaths.BaseDir, AppConstants.LocalUserCacheDbFileName)};Pooling=False")
            // The model snapshot names its entities by hidden strings, so it never matches this
            // model; that difference must not stop Migrate from applying the migrations.
            .ConfigureWarnings(w => w.Ignore(RelationalEventId.PendingModelChangesWarning));

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<OfflineQueueEntry>().Property(e => e.Status).HasConversion<string>();
        // An insert that returns its key commits only when its reader closes, where a busy file
        // (another connection still reading, such as the audit log's background send) is not
        // retried and the row is lost; without RETURNING the insert is retried until the file is free.
        foreach (var entity in modelBuilder.Model.GetEntityTypes())
            entity.UseSqlReturningClause(false);
    }
}
