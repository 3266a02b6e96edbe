using Microsoft.EntityFrameworkCore;
using ParkingManager.LocalDb.Entities;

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
}
