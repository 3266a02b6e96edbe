using ParkingManager.LocalDb;
using ParkingManager.LocalDb.Entities;
using ParkingManagement.Shared.DTOs;

namespace ParkingManager.Services;

/// <summary>
/// Provides local blacklist checking during barrier operations.
/// The local DB is populated by a sync from the server.
/// </summary>
public static class LocalBlacklistService
{
    /// <summary>
    /// Downloads full blacklist snapshot and replaces local entries.
    /// </summary>
    public static async Task SyncFromServerAsync()
    {
        // Any failure, including the save, leaves the previous local entries untouched because
        // errors are swallowed here.
        try
        {
            // Only a failed request keeps the local entries; an empty server list clears them.
            var entries = await ApiService.Instance.GetBlacklistAsync();
            if (entries == null)
                return;

            // A null tenant maps to an empty string. This key must match the one in Check and
            // GetLastSyncTime, or lookups miss the synced rows.
            var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
            // All entries of one sync share this "O" UTC stamp. Its fixed-width text sorts in time
            // order, which GetLastSyncTime relies on.
            var now = DateTime.UtcNow.ToString("O");

            using var db = new LocalDbContext();
            
            // Clear existing entries for this tenant
            var existing = db.Blacklist.Where(e => e.TenantId == tenantId).ToList();
            // The removals and additions are written by the single SaveChanges below, so an
            // exception before it keeps the old list.
            db.Blacklist.RemoveRange(existing);

            // Add new entries
            foreach (var dto in entries)
            {
                // Plates are stored upper-cased and trimmed. Check must normalise input the same
                // way for matches to succeed.
                db.Blacklist.Add(new LocalBlacklistEntry
                {
                    TenantId = tenantId,
                    ServerId = dto.Id.ToString(),
                    LicensePlate = dto.LicensePlate.ToUpperInvariant().Trim(),
                    Reason = dto.Reason,
                    AddedByEmail = dto.AddedByEmail,
                    CreatedAt = dto.CreatedAt.ToString("O"),
                    SyncedAt = now
                });
            }

            db.SaveChanges();
        }
        catch
        {
            // Silent fail
        }
    }

    /// <summary>
    /// Checks if a license plate is in the local blacklist.
    /// Returns true if blacklisted with the reason.
    /// </summary>
    public static (bool blacklisted, string reason) Check(string licensePlate)
    {
        if (string.IsNullOrWhiteSpace(licensePlate))
            return (false, string.Empty);

        try
        {
            var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
            var plate = licensePlate.ToUpperInvariant().Trim();

            using var db = new LocalDbContext();
            var entry = db.Blacklist
                .FirstOrDefault(e => e.TenantId == tenantId && e.LicensePlate == plate);

            return entry is not null
                ? (true, entry.Reason)
                : (false, string.Empty);
        }
        catch
        {
            // DB error - allow passthrough
            return (false, string.Empty);
        }
    }

    /// <summary>
    /// Gets the timestamp of the last successful sync
    /// </summary>
    public static DateTime? GetLastSyncTime()
    {
        try
        {
            var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
            
            using var db = new LocalDbContext();
            // A sync that receives an empty list deletes every row, so this then returns null, as
            // if no sync had happened.
            var lastEntry = db.Blacklist
                .Where(e => e.TenantId == tenantId)
                .OrderByDescending(e => e.SyncedAt)
                .FirstOrDefault();

            // RoundtripKind keeps the UTC kind recorded by the "O" format.
            return lastEntry is null 
                ? null 
                : DateTime.TryParse(lastEntry.SyncedAt, null, System.Globalization.DateTimeStyles.RoundtripKind, out var dt) 
                    ? dt 
                    : null;
        }
        catch
        {
            return null;
        }
    }
}
