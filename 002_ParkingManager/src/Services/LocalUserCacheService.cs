using System.Buffers;
using System.Data.Common;
using ParkingManager.LocalDb;
using ParkingManager.LocalDb.Entities;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace ParkingManager.Services;

public static class LocalUserCacheService
{
    public static void EnsureCreated()
    {
        try
        {
            EnsureCreatedCore();
        }
        catch (SqliteException ex) when (ex.SqliteErrorCode is 5 or 6 or 10 or 13 or 14)
        {
            // A busy, locked, unreadable or full file (SQLITE_BUSY, LOCKED, IOERR, FULL, CANTOPEN)
            // is not a broken database: it is kept with its users and tickets for the next start.
        }
        catch
        {
            // DB bozuk/eksik schema kalmışsa LocalUserCache DB'sini silip yeniden oluştur.
            try
            {
                // The fallback loses all cached users and unsynced tickets, so it is kept for a
                // file that is corrupt or lacks its schema. Any second failure is swallowed, so
                // the store may stay unusable without any signal.
                var dbPath = Path.Combine(AppPaths.BaseDir, AppConstants.LocalUserCacheDbFileName);
                if (File.Exists(dbPath)) File.Delete(dbPath);
                EnsureCreatedCore();
            }
            catch
            {
                // yut
            }
        }
    }

    private static void EnsureCreatedCore()
    {
        using var db = new LocalDbContext();
        OpenAndPrepareDatabase(db);
        // This must run after OpenAndPrepareDatabase so that a reset history is in place before
        // migrations are chosen.
        db.Database.Migrate();

        // Kolon migration'ları uygulanmamış (EF ile eklenmemiş) durumlarda fallback kolonları ekle.
        try
        {
            // SQLite has no ADD COLUMN IF NOT EXISTS, so a failure here is taken to mean the
            // column already exists. The DEFAULT is required because NOT NULL columns added to a
            // populated table need one.
            db.Database.ExecuteSqlRaw(
                "ALTER TABLE local_cached_plates ADD COLUMN ExitedAt TEXT NOT NULL DEFAULT ''");
        }
        catch
        {
            // zaten var — yut
        }

        try
        {
            db.Database.ExecuteSqlRaw(
                "ALTER TABLE local_visit_records ADD COLUMN Status TEXT NOT NULL DEFAULT 'active'");
        }
        catch
        {
            // zaten var — yut
        }
    }

    /// <summary>
    /// Şema tablosu zaten varsa dokunmaz. Yoksa ve `__EFMigrationsHistory` mevcutsa, migration geçmişini temizleyip
    /// baseline olarak DLL'deki ilk migration id'sini kayıt eder.
    /// </summary>
    private static void OpenAndPrepareDatabase(LocalDbContext db)
    {
        DbConnection connection = db.Database.GetDbConnection();

        // The connection is opened explicitly so both existence checks and the reset share one
        // connection. It is closed before Migrate, which manages its own.
        connection.Open();
        try
        {
            // The baseline reset runs only when the history table exists but the schema table does
            // not. A present schema is left untouched, and a fresh file goes straight to Migrate.
            if (TableExists(connection, "local_visit_records")) return;

            if (!TableExists(connection, "__EFMigrationsHistory")) return;

            // Baseline reset:
            using (var cmd = connection.CreateCommand())
            {
                // Old history rows would make Migrate skip migrations whose tables are absent.
                // After the reset only the first migration counts as applied, so Migrate runs
                // every later one.
                cmd.CommandText = "DELETE FROM \"__EFMigrationsHistory\"";
                cmd.ExecuteNonQuery();
            }

            // Ordinal ordering keeps the baseline choice independent of culture. First throws when
            // the assembly holds no migrations, which drops to EnsureCreated's fallback of
            // deleting the file.
            string baselineId = db.Database.GetMigrations()
                .OrderBy(x => x, StringComparer.Ordinal)
                .First();

            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = "INSERT INTO \"__EFMigrationsHistory\" (\"MigrationId\", \"ProductVersion\") VALUES (@id, @ver)";
                cmd.Parameters.Add(new SqliteParameter("@id", baselineId));
                cmd.Parameters.Add(new SqliteParameter("@ver", "10.0.5"));
                cmd.ExecuteNonQuery();
            }
        }
        finally
        {
            connection.Close();
        }
    }

    private static bool TableExists(DbConnection connection, string tableName)
    {
        using var cmd = connection.CreateCommand();
        cmd.CommandText = "SELECT 1 FROM sqlite_master WHERE type='table' AND name=@name LIMIT 1";
        var p = cmd.CreateParameter();
        p.ParameterName = "@name";
        p.Value = tableName;
        cmd.Parameters.Add(p);

        using var reader = cmd.ExecuteReader();
        return reader.Read();
    }

    public static void SaveUser(string email, string userId, string displayName, string role, Guid tenantId, string tenantName)
    {
        try
        {
            using var db = new LocalDbContext();
            // Tenant ids are stored as their default Guid string, so callers of GetUser must pass
            // the same format or the lookup misses.
            var tenantIdStr = tenantId.ToString();

            // A user is keyed by email plus tenant. The same email under two tenants yields two
            // rows.
            var existing = db.Users.FirstOrDefault(u => u.Email == email && u.TenantId == tenantIdStr);
            if (existing is not null)
            {
                existing.UserId = userId;
                existing.DisplayName = displayName;
                existing.Role = role;
                existing.TenantName = tenantName;
                existing.LastLoginAt = DateTime.UtcNow;
            }
            else
            {
                db.Users.Add(new LocalUserCache
                {
                    Email = email,
                    UserId = userId,
                    DisplayName = displayName,
                    Role = role,
                    TenantId = tenantIdStr,
                    TenantName = tenantName,
                    LastLoginAt = DateTime.UtcNow
                });
            }

            db.SaveChanges();
        }
        catch
        {
            // Cache sessiz başarısız olur; sunucu login'i etkilenmez.
        }
    }

    public static LocalUserCache? GetUser(string email, string tenantId)
    {
        try
        {
            using var db = new LocalDbContext();
            return db.Users.FirstOrDefault(u => u.Email == email && u.TenantId == tenantId);
        }
        catch
        {
            return null;
        }
    }

    public static LocalUserCache? GetLastUser()
    {
        try
        {
            using var db = new LocalDbContext();
            // Ordering by LastLoginAt returns the most recent sign-in across all tenants. An empty
            // table returns null.
            return db.Users.OrderByDescending(u => u.LastLoginAt).FirstOrDefault();
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Online modda oluşturulan bileti lokal cache'e kaydeder.
    /// Server erişilemiyorsa scan ekranı buradan doğrular.
    /// </summary>
    public static void SaveIssuedTicket(string token, string spotId, DateTime entryTime)
    {
        // Çift kaydı önlemek için aynı token varsa atla.
        try
        {
            using var db = new LocalDbContext();
            // A concurrent caller can pass this check too, so duplicates are prevented only for
            // sequential calls.
            if (db.IssuedTickets.Any(t => t.Token == token)) return;
            db.IssuedTickets.Add(new IssuedTicket
            {
                Token = token,
                SpotId = spotId,
                EntryTime = entryTime.ToString("O"), // ISO 8601 invariant — lokalization-safe
                IssuedAt = DateTime.UtcNow.ToString("O"),
                Synced = false
            });
            db.SaveChanges();
        }
        catch
        {
            // Sessiz başarısız — ticket oluşturmayı bloklamaz.
        }
    }

    /// <summary>
    /// Token lokal cache'te varsa EntryTime'ı döner; yoksa null.
    /// </summary>
    public static DateTime? FindIssuedTicket(string token)
    {
        try
        {
            using var db = new LocalDbContext();
            var ticket = db.IssuedTickets.FirstOrDefault(t => t.Token == token);
            // İnvariant parse: farklı yerel culture'larda (tr-TR) ayraç/ tarih sırası bozulmasın.
            return ticket is null ? null : DateTime.TryParse(ticket.EntryTime, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out var dt) ? dt : null;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Senkronize edilmemiş biletleri döner — online moda geçince raporlamak için.
    /// </summary>
    public static IReadOnlyList<IssuedTicket> GetUnsyncedTickets()
    {
        try
        {
            using var db = new LocalDbContext();
            // Tickets stay listed until MarkTicketSynced is called for each id.
            return db.IssuedTickets.Where(t => !t.Synced).ToList();
        }
        catch
        {
            return Array.Empty<IssuedTicket>();
        }
    }

    public static void MarkTicketSynced(int id)
    {
        try
        {
            using var db = new LocalDbContext();
            var ticket = db.IssuedTickets.Find(id);
            // An unknown id is ignored, and errors are swallowed, so a failed mark leaves the
            // ticket to be reported again.
            if (ticket is null) return;
            ticket.Synced = true;
            db.SaveChanges();
        }
        catch { }
    }
}
