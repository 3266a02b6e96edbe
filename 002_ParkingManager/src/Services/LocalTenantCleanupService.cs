/*
 * Deletes local rows whose tenant id is not in the authorized list from six tables and commits
 * them with one SaveChanges. An empty list returns early, and any error is swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using ParkingManager.LocalDb;

namespace ParkingManager.Services
{
    public static class LocalTenantCleanupService
    {
        public static void CleanupUnauthorizedTenants(IReadOnlyList<string> authorizedIds)
        {
            // Without this guard an empty list would match every row and empty all six tables.
            if (authorizedIds.Count == 0) return;
            try
            {
                using var db = new LocalDbContext();

                // AsEnumerable loads the whole table into memory, and Contains then compares
                // tenant ids by exact, case-sensitive string equality.
                db.CompletedSessions.RemoveRange(db.CompletedSessions
                    .AsEnumerable()
                    .Where(s => !authorizedIds.Contains(s.TenantId)));

                db.DailyRevenues.RemoveRange(db.DailyRevenues
                    .AsEnumerable()
                    .Where(r => !authorizedIds.Contains(r.TenantId)));

                db.FloorSnapshots.RemoveRange(db.FloorSnapshots
                    .AsEnumerable()
                    .Where(f => !authorizedIds.Contains(f.TenantId)));

                db.Blacklist.RemoveRange(db.Blacklist
                    .AsEnumerable()
                    .Where(b => !authorizedIds.Contains(b.TenantId)));

                db.AuditLogs.RemoveRange(db.AuditLogs
                    .AsEnumerable()
                    .Where(a => !authorizedIds.Contains(a.TenantId)));

                db.Users.RemoveRange(db.Users
                    .AsEnumerable()
                    .Where(u => !authorizedIds.Contains(u.TenantId)));

                // All six tables' removals are written by this single call, so a failure here
                // writes none of them.
                db.SaveChanges();
            }
            catch { }
        }
    }
}
