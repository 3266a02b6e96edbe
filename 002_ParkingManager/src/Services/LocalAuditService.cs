/*
 * Writes audit entries to a local per-tenant table in which each entry's HMAC-SHA256 hash covers
 * the previous entry's hash, so entries form a chain. Log reads the tenant's newest hash, hashes
 * the new entry against it, saves it and then starts an upload without awaiting it.
 * SyncPendingAsync later resends rows still marked unsynced. VerifyChainIntegrity recomputes the
 * hashes in Id order. The HMAC key is derived once and kept in a static field shared by all calls,
 * and every public method swallows its exceptions.
 */
using System.Security.Cryptography;
using System.Text;
using Microsoft.EntityFrameworkCore;
using ParkingManager.DataModel.Enums;
using ParkingManager.LocalDb;
using ParkingManager.LocalDb.Entities;

namespace ParkingManager.Services;

/// <summary>
/// Журнал аудита с хеш-цепочкой (каждая запись хранит хеш предыдущей).
/// Записи идут локально и параллельно на сервер (если есть связь).
/// Изменение/удаление любой записи ломает проверку VerifyChainIntegrity.
/// </summary>
public static class LocalAuditService
{
    // Ключ HMAC привязан к ключу БД (AppEncryption) + компилируемый pepper. Кэшируется.
    private static byte[]? _hmacKeyCache;
    private static byte[] HmacKey()
    {
        // The key is built once per process from the DB key; later calls reuse the cached 32
        // bytes.
        if (_hmacKeyCache != null) return _hmacKeyCache;
        var key = AppEncryption.GetOrCreateDbKey();
        // SHA-256 of the secret concatenated with the DB key always yields a 32-byte HMAC key,
        // whatever their lengths.
        _hmacKeyCache = SHA256.HashData(Encoding.UTF8.GetBytes(AppPrivateKeys.AuditHmacSecret + key));
        return _hmacKeyCache;
    }

    /// <summary>
    /// UserEmail, ClientGuid, WasOffline and IsSynced are not hashed, so setting IsSynced after
    /// upload leaves the chain valid. For a tenant's first entry prevHash is null and interpolates
    /// as an empty string.
    /// </summary>
    private static string ComputeAuditHash(LocalAuditLog entry, string prevHash)
    {
        // OccurredAt is hashed with seven fractional digits and its offset, so verification
        // matches only if the stored value keeps full tick precision.
        var input =
            $"{prevHash}{AppDelimiters.AuditField}" +
            $"{entry.TenantId}{AppDelimiters.AuditField}" +
            $"{entry.UserId}{AppDelimiters.AuditField}" +
            $"{entry.Action}{AppDelimiters.AuditField}" +
            $"{entry.EntityType}{AppDelimiters.AuditField}" +
            $"{entry.EntityId}{AppDelimiters.AuditField}" +
            $"{entry.Details}{AppDelimiters.AuditField}" +
            $"{entry.OccurredAt:yyyy-MM-ddTHH:mm:ss.fffffffzzz}";

        using var hmac = new HMACSHA256(HmacKey());
        return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(input)));
    }

    public static void Log(AuditAction action, string entityType, string entityId, string details, bool wasOffline = false)
    {
        try
        {
            // With no tenant in the session the entry goes under the empty-string tenant and joins
            // that tenant's chain.
            var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
            var userId = SessionContext.Current.UserId ?? string.Empty;
            var userEmail = SessionContext.Current.Email ?? string.Empty;

            using var db = new LocalDbContext();

            // Получить хеш последней записи (для цепочки)
            var prevHash = db.AuditLogs
                .Where(l => l.TenantId == tenantId)
                .OrderByDescending(l => l.Id)
                .Select(l => l.Hash)
                .FirstOrDefault();

            var entry = new LocalAuditLog
            {
                ClientGuid = Guid.NewGuid().ToString(),
                TenantId = tenantId,
                UserId = userId,
                UserEmail = userEmail,
                Action = (int)action,
                EntityType = entityType,
                EntityId = entityId,
                Details = details,
                OccurredAt = DateTime.Now,
                PrevHash = prevHash,
                WasOffline = wasOffline,
                IsSynced = false
            };

            // The hash is computed before saving because Id is assigned on insert and is not part
            // of the hashed input.
            entry.Hash = ComputeAuditHash(entry, prevHash);

            db.AuditLogs.Add(entry);
            // SaveChanges fills entry.Id, which the background upload uses to find the row again.
            db.SaveChanges();

            // Fire-and-forget: синхронизировать с сервером
            _ = SendToServerAsync(entry.Id);
        }
        catch
        {
            // Аудит не должен блокировать бизнес-операции
        }
    }

    /// <summary>
    /// Only action, entity type, entity id and details are sent, so the server gets neither the
    /// hash nor the time. If the call throws, IsSynced stays false and SyncPendingAsync retries the
    /// row.
    /// </summary>
    private static async Task SendToServerAsync(int localId)
    {
        try
        {
            LocalAuditLog? entry;
            using (var db = new LocalDbContext())
                entry = db.AuditLogs.Find(localId);
            if (entry == null) return;

            // Отправка через API сервера
            await ApiService.Instance.LogAuditAsync(
                (AuditAction)entry.Action, entry.EntityType, entry.EntityId, entry.Details);

            // Пометить как синхронизированную
            using var syncDb = new LocalDbContext();
            // A fresh context is used because the first one was disposed before the awaited
            // network call.
            var row = syncDb.AuditLogs.Find(localId);
            if (row != null) { row.IsSynced = true; syncDb.SaveChanges(); }
        }
        catch { /* не критично */ }
    }

    public static async Task SyncPendingAsync()
    {
        try
        {
            var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
            List<LocalAuditLog> pending;
            using (var db = new LocalDbContext())
            {
                // At most 200 of the oldest unsynced entries are taken per call, so a larger
                // backlog needs repeated calls.
                pending = db.AuditLogs
                    .Where(l => l.TenantId == tenantId && !l.IsSynced)
                    .OrderBy(l => l.OccurredAt)
                    .Take(200)
                    .ToList();
            }

            foreach (var entry in pending)
            {
                // The first failed upload stops the loop, so newer entries are not sent before an
                // older one that failed. The rest wait for the next call.
                try
                {
                    await ApiService.Instance.LogAuditAsync(
                        (AuditAction)entry.Action,
                        entry.EntityType,
                        entry.EntityId,
                        entry.Details);

                    using var db = new LocalDbContext();
                    var row = db.AuditLogs.Find(entry.Id);
                    if (row != null) { row.IsSynced = true; db.SaveChanges(); }
                }
                catch { break; }
            }
        }
        catch { }
    }

    public static List<LocalAuditLog> GetRecent(int count = 500)
    {
        try
        {
            var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
            using var db = new LocalDbContext();
            // Results are ordered by OccurredAt, newest first, not by Id. Any error returns an
            // empty list.
            return db.AuditLogs
                .Where(l => l.TenantId == tenantId)
                .OrderByDescending(l => l.OccurredAt)
                .Take(count)
                .ToList();
        }
        catch { return []; }
    }

    /// <summary>
    /// Проверить целостность цепочки аудита.
    /// Возвращает: (isValid, totalRecords, brokenAt) — brokenAt = число найденных нарушений.
    /// </summary>
    public static (bool valid, int totalRecords, int brokenAt) VerifyChainIntegrity()
    {
        try
        {
            var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
            using var db = new LocalDbContext();

            var entries = db.AuditLogs
                .Where(l => l.TenantId == tenantId)
                .OrderBy(l => l.Id)
                .ToList();

            // An empty log counts as valid.
            if (entries.Count == 0) return (true, 0, 0);

            int broken = 0;
            for (var i = 0; i < entries.Count; i++)
            {
                // Each entry is checked against its own PrevHash, and the last line checks that
                // PrevHash links to the preceding entry; one tampered entry can therefore add up
                // to two violations.
                var expectedHash = ComputeAuditHash(entries[i], entries[i].PrevHash);
                if (entries[i].Hash != expectedHash) broken++;
                if (i > 0 && entries[i].PrevHash != entries[i - 1].Hash) broken++;
            }

            // The third value counts violations, not a position. The catch returns -1 there to
            // tell a read error apart from a count.
            return (broken == 0, entries.Count, broken);
        }
        catch { return (false, 0, -1); }
    }
}
