/*
 * Keeps the current tenant's set of released spot ids as rows in the local database, keyed by the
 * session's tenant id as a string. Each method opens its own short-lived context and filters by
 * that tenant. Every exception is swallowed: LoadAll then returns an empty set, and the other
 * methods simply return. Add skips existing ids, Remove deletes one matching row, and Clear
 * deletes all of the tenant's rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ParkingManager.LocalDb;
using ParkingManager.LocalDb.Entities;

namespace ParkingManager.Services
{
    public static class LocalReleasedSpotsService
    {
        public static HashSet<Guid> LoadAll()
        {
            try
            {
                // With no tenant in the session the empty string is used, so rows written then are
                // read back only while the tenant is still null.
                var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
                using var db = new LocalDbContext();
                // The tenant filter and projection run in the database; AsEnumerable moves parsing
                // into memory, where a stored value such as "abc" parses to Guid.Empty and is
                // dropped.
                return db.ReleasedSpots
                    .Where(r => r.TenantId == tenantId)
                    .Select(r => r.SpotApiId)
                    .AsEnumerable()
                    .Select(s => Guid.TryParse(s, out var g) ? g : Guid.Empty)
                    .Where(g => g != Guid.Empty)
                    .ToHashSet();
            }
            catch { return new HashSet<Guid>(); }
        }

        public static void Add(Guid spotApiId)
        {
            try
            {
                var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
                // The default Guid string form is stored here and matched by exact string
                // comparison in Remove, while LoadAll parses it back.
                var key = spotApiId.ToString();
                using var db = new LocalDbContext();
                // Checking before inserting keeps at most one row per tenant and spot through this
                // method.
                var existing = db.ReleasedSpots.Any(r => r.TenantId == tenantId && r.SpotApiId == key);
                if (!existing)
                {
                    // AddedAt uses local time, unlike the UTC SavedAt of floor snapshots.
                    db.ReleasedSpots.Add(new LocalReleasedSpot
                    {
                        TenantId  = tenantId,
                        SpotApiId = key,
                        AddedAt   = DateTime.Now
                    });
                    db.SaveChanges();
                }
            }
            catch { }
        }

        public static void Remove(Guid spotApiId)
        {
            try
            {
                var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
                var key = spotApiId.ToString();
                using var db = new LocalDbContext();
                // Only the first matching row is deleted; LoadAll's HashSet would hide any
                // duplicates anyway.
                var row = db.ReleasedSpots.FirstOrDefault(r => r.TenantId == tenantId && r.SpotApiId == key);
                if (row != null)
                {
                    db.ReleasedSpots.Remove(row);
                    db.SaveChanges();
                }
            }
            catch { }
        }

        public static void Clear()
        {
            try
            {
                var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
                using var db = new LocalDbContext();
                // Rows are loaded so they can be removed, and SaveChanges is skipped when the
                // tenant has none.
                var rows = db.ReleasedSpots.Where(r => r.TenantId == tenantId).ToList();
                if (rows.Count > 0)
                {
                    db.ReleasedSpots.RemoveRange(rows);
                    db.SaveChanges();
                }
            }
            catch { }
        }
    }
}
