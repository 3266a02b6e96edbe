/*
 * Stores and reads one manually entered revenue amount per tenant per calendar day in the local
 * database, keyed by the session's tenant id, or an empty string when there is none. Save inserts
 * or updates the day's row, Get and HasRecordForToday find it with the same day-range test, and
 * GetTodayTotal adds today's offline revenue to it.
 */
using ParkingManager.LocalDb;
using ParkingManager.LocalDb.Entities;
using ParkingManagement.Shared.DTOs;

namespace ParkingManager.Services;

/// <summary>
/// Manages daily revenue account amounts — one record per tenant
/// per calendar day.
/// </summary>
public static class LocalDailyRevenueService
{
    public static void Save(DateTime date, decimal amount)
    {
        try
        {
            var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
            // The time of day is dropped, so every call for the same day targets the same row, and
            // rows written here store midnight.
            var day      = date.Date;

            using var db = new LocalDbContext();

            // AsEnumerable loads the rows and filters them in memory; the half-open range from day
            // to day plus one also matches rows whose Date carries a time of day.
            var existing = db.DailyRevenues
                .AsEnumerable()
                .FirstOrDefault(r => r.TenantId == tenantId
                                  && r.Date >= day
                                  && r.Date  < day.AddDays(1));

            // The existing row is changed in place so the day keeps one record instead of gaining
            // a duplicate.
            if (existing is not null)
            {
                existing.Amount    = amount;
                existing.UpdatedAt = DateTime.Now;
            }
            else
            {
                db.DailyRevenues.Add(new LocalDailyRevenue
                {
                    TenantId  = tenantId,
                    Date      = day,
                    Amount    = amount,
                    UpdatedAt = DateTime.Now,
                });
            }

            // Any exception, including one from SaveChanges, is swallowed, so the caller cannot
            // tell that a save failed.
            db.SaveChanges();
        }
        catch { /* silent */ }
    }

    public static decimal Get(DateTime date)
    {
        try
        {
            var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
            var day      = date.Date;

            using var db = new LocalDbContext();
            // Returns 0 both when no row exists and on error; HasRecordForToday tells a saved zero
            // apart from a missing record.
            return db.DailyRevenues
                .AsEnumerable()
                .FirstOrDefault(r => r.TenantId == tenantId
                                  && r.Date >= day
                                  && r.Date  < day.AddDays(1))
                ?.Amount ?? 0m;
        }
        catch { return 0m; }
    }

    /// <summary>
    /// Returns total revenue for "today" including:
    /// - Manually saved revenue for today
    /// - Local offline revenue for today
    /// </summary>
    public static decimal GetTodayTotal()
    {
        // Get manually saved revenue
        var manualRevenue = Get(DateTime.Today);
        
        // Get local offline revenue
        var offlineRevenue = OfflineSyncService.GetLocalTodayRevenue();
        
        // For example, 150 saved by hand plus 40 offline gives 190; only Get catches its own
        // errors, so an exception from OfflineSyncService reaches the caller.
        var total = manualRevenue + offlineRevenue;
        
        return total;
    }

    public static bool HasRecordForToday()
    {
        try
        {
            var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
            var day      = DateTime.Today;

            using var db = new LocalDbContext();
            return db.DailyRevenues
                .AsEnumerable()
                .Any(r => r.TenantId == tenantId
                       && r.Date >= day
                       && r.Date  < day.AddDays(1));
        }
        catch { return false; }
    }
}
