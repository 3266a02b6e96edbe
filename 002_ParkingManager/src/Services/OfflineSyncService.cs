/*
 * Keeps a local database queue of parking operations (park, release, spot update and a combined
 * park+close) so they can be replayed against ApiService when the server can be reached. The
 * Enqueue methods serialize a private payload class to JSON and store a Pending row tagged with
 * the current tenant. ProcessQueueAsync replays Pending rows oldest first, then marks each one
 * Done, keeps it for retry, or marks it Failed after five failures. A park still pending when the
 * car is picked up is merged into one Park+Close row, which on replay becomes a Release of the new
 * server session. Completed sessions are also stored locally, linked to server session ids, and
 * summed for revenue totals; local database errors are swallowed and callers get default values.
 */
using ParkingManager.LocalDb;
using ParkingManager.LocalDb.Entities;
using ParkingManager.Models;
using ParkingManagement.Shared.Constants;
using ParkingManagement.Shared.DTOs;
using ParkingManagement.Shared.Requests.Spots;
using System.Text.Json;

namespace ParkingManager.Services
{
    /// <summary>
    /// Offline sync service — queue operations on server failure and push them back when back online.
    /// Works online and offline.
    /// </summary>
    public static class OfflineSyncService
    {
        /// <summary>
        /// Payloads are read back case-insensitively. Both the default options and these options
        /// keep the PascalCase property names, so rows written by either path deserialize the same
        /// way.
        /// </summary>
        private static readonly JsonSerializerOptions jsonOpt = new() { PropertyNameCaseInsensitive = true };
        /// <summary>
        /// Single-slot semaphore that lets only one queue replay run at a time. A second
        /// ProcessQueueAsync caller waits for the lock rather than skipping its pass.
        /// </summary>
        private static readonly SemaphoreSlim syncLock = new(1, 1);

        /// <summary>
        /// CurrentCount drops to 0 while a replay holds the lock, so this reads true for the whole
        /// duration of ProcessQueueAsync.
        /// </summary>
        public static bool IsSyncing => !syncLock.CurrentCount.Equals(1);

        public static bool IsKnownOffline { get; set; } = false;

        #region Enqueue
        /// <summary>
        /// Captures everything QPark later needs to start the session on the server, plus the
        /// monthly reservation window it uses for the follow-up spot update.
        /// </summary>
        public static void EnqueuePark(Guid spotApiId, string licensePlate, string carModel, string ownerName, string ownerPhone, string ownerEmail, string ownerAddress, bool isMonthly, ParkingManager.DataModel.Enums.PaymentMethod payment, bool isPaid, decimal amountPaid, DateTime? reservedFrom, DateTime? reservedTo, ParkingManager.DataModel.Enums.SpotType spotType, bool isDaily = false)
        {
            // The enums are stored as ints so the JSON holds plain numbers; QPark casts Payment
            // back to PaymentMethod when it replays the row.
            var payload = new ParkPayload { LicensePlate = licensePlate, CarModel = carModel, OwnerName = ownerName, OwnerPhone = ownerPhone, OwnerEmail = ownerEmail, OwnerAddress = ownerAddress, IsMonthly = isMonthly, IsDaily = isDaily, Payment = (int)payment, IsPaid = isPaid, AmountPaid = amountPaid, ReservedFrom = reservedFrom, ReservedTo = reservedTo, SpotType = (int)spotType };
            var json = JsonSerializer.Serialize(payload);
            EnqueueToDb(OfflineQueueOps.Park, spotApiId, json);
        }

        /// <summary>
        /// The stored payload holds only the session id, payment, paid flag and final amount. With
        /// a null sessionId, QRelease skips ending a server session and only frees the spot.
        /// </summary>
        public static void EnqueueRelease(Guid spotApiId, Guid? sessionId, ParkingManager.DataModel.Enums.PaymentMethod payment, bool isPaid, decimal finalAmount, string spotId = "", string licensePlate = "", DateTime? startTime = null, bool isMonthly = false)
        {
            var payload = new ReleasePayload { SessionId = sessionId, Payment = (int)payment, IsPaid = isPaid, FinalAmount = finalAmount };
            var json = JsonSerializer.Serialize(payload);
            EnqueueToDb(OfflineQueueOps.Release, spotApiId, json);
        }

        /// <summary>
        /// The request is stored exactly as given and deserialized back into
        /// UpdateSpotSessionRequest by ExecuteQueueEntryAsync at replay time.
        /// </summary>
        public static void EnqueueUpdateSession(Guid spotApiId, UpdateSpotSessionRequest request)
        {
            EnqueueToDb(OfflineQueueOps.Update, spotApiId, JsonSerializer.Serialize(request));
        }

        /// <summary>
        /// Turn a still pending Park (or Park+Close) entry of the spot into a Park+Close entry,
        /// so the offline park and its pickup reach the server together.
        /// </summary>
        public static bool TryConvertPendingParkToClose(Guid spotApiId, ParkingManager.DataModel.Enums.PaymentMethod payment, bool isPaid, decimal finalAmount, string spotId = "", string licensePlate = "", DateTime? endTime = null, bool isMonthly = false)
        {
            // Any exception returns false, the same result as when no pending park exists for the
            // spot.
            try
            {
                using var db = new LocalDbContext();
                // Takes the newest pending Park or Park+Close row of the spot. SpotApiId is stored
                // as text, so the Guid is compared through ToString.
                var entry = db.OfflineQueue
                    .Where(x => x.Status == OfflineQueueStatus.Pending &&
                                (x.OperationType == OfflineQueueOps.Park || x.OperationType == OfflineQueueOps.ParkAndClose) &&
                                x.SpotApiId == spotApiId.ToString())
                    .OrderByDescending(x => x.CreatedAt)
                    .FirstOrDefault();
                if (entry == null) return false;

                // A row that is already Park+Close keeps its nested park. Converting it again
                // replaces only the close values, so the last pickup's payment and amount win.
                var park = entry.OperationType == OfflineQueueOps.Park
                    ? JsonSerializer.Deserialize<ParkPayload>(entry.Payload, jsonOpt)
                    : JsonSerializer.Deserialize<ParkAndClosePayload>(entry.Payload, jsonOpt)?.Park;
                if (park == null) return false;

                entry.OperationType = OfflineQueueOps.ParkAndClose;
                // EndTime falls back to local DateTime.Now, whereas queue CreatedAt values are
                // written in UTC by EnqueueToDb.
                entry.Payload = JsonSerializer.Serialize(new ParkAndClosePayload
                {
                    Park        = park,
                    Payment     = (int)payment,
                    IsPaid      = isPaid,
                    FinalAmount = finalAmount,
                    EndTime     = endTime ?? DateTime.Now
                }, jsonOpt);
                // If this runs while ProcessQueueInternalAsync is replaying the same row as a
                // Park, the replay loop sees the changed type on reload and turns the row into a
                // Release of the new session.
                db.SaveChanges();
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Save a completed session locally right away (even if the server is offline).
        /// It will be marked IsSynced=true once the server confirms it.
        /// </summary>
        public static void SaveCompletedSession(Guid spotApiId, string spotId, string licensePlate, DateTime startTime, DateTime endTime, bool isMonthly, bool isPaid, decimal amountPaid, string? serverSessionId = null)
        {
            // The row is written without any server call. It counts toward the unconfirmed totals
            // until a server session id is attached.
            try
            {
                // With no tenant the row is saved under an empty string, and only queries run with
                // an empty current tenant will match it.
                var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
                var userId   = SessionContext.Current.UserId ?? string.Empty;
                using var db = new LocalDbContext();
                db.CompletedSessions.Add(new LocalCompletedSession
                {
                    TenantId       = tenantId,
                    SpotApiId      = spotApiId.ToString(),
                    SpotId         = spotId,
                    LicensePlate   = licensePlate,
                    StartTime      = startTime,
                    EndTime        = endTime,
                    IsMonthly      = isMonthly,
                    IsPaid         = isPaid,
                    AmountPaid     = amountPaid,
                    IsSynced       = serverSessionId != null,   // confirmed if the id came from the server
                    ServerSessionId = serverSessionId,
                    UserId         = userId,
                    CreatedAt      = DateTime.Now
                });
                // A failed save loses the local record silently; nothing is enqueued to recreate
                // it.
                db.SaveChanges();
            }
            catch { } // no crash on local-DB error
        }

        /// <summary>
        /// Mark a completed session as server-confirmed (on the next sync, via ServerSessionId).
        /// Called after queue-processing succeeds.
        /// </summary>
        public static void MarkSessionServerConfirmed(Guid spotApiId, Guid serverSessionId)
        {
            // Attaches the id to the latest-ending row of the spot that has no ServerSessionId
            // yet. For example, with unconfirmed rows ending 10:00 and 12:00, the 12:00 row gets
            // the id. IsSynced is left unchanged; MarkSessionsSynced flips it later.
            try
            {
                var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
                var spotIdStr = spotApiId.ToString();
                var sidStr = serverSessionId.ToString();

                using var db = new LocalDbContext();
                var row = db.CompletedSessions
                    .Where(s => s.TenantId == tenantId && s.SpotApiId == spotIdStr && s.ServerSessionId == null)
                    .OrderByDescending(s => s.EndTime)
                    .FirstOrDefault();

                if (row != null)
                {
                    row.ServerSessionId = sidStr;
                    db.SaveChanges();
                }
            }
            catch { }
        }

        /// <summary>Mark the latest pending Update entry of the spot as done.</summary>
        public static void MarkUpdateSessionQueueEntrySynced(Guid spotApiId)
        {
            // Only the newest pending Update row of the spot is closed. Older pending Update rows
            // stay Pending and are still replayed by ProcessQueueAsync.
            try
            {
                var spotIdStr = spotApiId.ToString();
                using var db = new LocalDbContext();
                var entry = db.OfflineQueue
                    .Where(x => x.SpotApiId == spotIdStr && x.Status == OfflineQueueStatus.Pending && x.OperationType == OfflineQueueOps.Update)
                    .OrderByDescending(x => x.CreatedAt)
                    .FirstOrDefault();
                if (entry == null) return;
                entry.Status = OfflineQueueStatus.Done;
                db.SaveChanges();
            }
            catch { }
        }

        /// <summary>Mark the latest pending Release (or Park+Close) entry of the spot as done.</summary>
        public static void MarkReleaseQueueEntrySynced(Guid spotApiId)
        {
            // Matches Release and Park+Close rows, because a pickup of an unsynced park is stored
            // as Park+Close rather than as a separate Release.
            try
            {
                var spotIdStr = spotApiId.ToString();
                using var db = new LocalDbContext();
                var entry = db.OfflineQueue
                    .Where(x => x.SpotApiId == spotIdStr && x.Status == OfflineQueueStatus.Pending &&
                                (x.OperationType == OfflineQueueOps.Release || x.OperationType == OfflineQueueOps.ParkAndClose))
                    .OrderByDescending(x => x.CreatedAt)
                    .FirstOrDefault();
                if (entry == null) return;
                entry.Status = OfflineQueueStatus.Done;
                db.SaveChanges();
            }
            catch { }
        }

        /// <summary>Mark the latest pending Park entry of the spot as done and store the server session id on the spot.</summary>
        public static void MarkParkSynced(Guid spotApiId, Guid sessionId)
        {
            // Matches plain Park rows only. A park that was already merged into Park+Close is not
            // marked here.
            try
            {
                using var db = new LocalDbContext();
                var entry = db.OfflineQueue
                    .Where(x => x.OperationType == OfflineQueueOps.Park && x.SpotApiId == spotApiId.ToString() && x.Status == OfflineQueueStatus.Pending)
                    .OrderByDescending(x => x.CreatedAt)
                    .FirstOrDefault();
                if (entry == null) return;
                entry.Status = OfflineQueueStatus.Done;
                db.SaveChanges();
            }
            catch { }

            // Called outside the try block, so the spot gets the session id even when no queue row
            // was found or the local database failed.
            MarkSpotActiveSessionId(spotApiId, sessionId);
        }
        #endregion

        #region Queue processing
        /// <summary>Process the queue while online.</summary>
        public static async Task<(int Done, int Failed)> ProcessQueueAsync()
        {
            // Concurrent callers queue up here, so two passes never read and update the same
            // Pending rows at the same time.
            await syncLock.WaitAsync();
            try
            {
                return await ProcessQueueInternalAsync();
            }
            finally
            {
                // Released in finally so that an exception in the replay cannot leave IsSyncing
                // stuck at true.
                syncLock.Release();
            }
        }

        private static async Task<(int Done, int Failed)> ProcessQueueInternalAsync()
        {
            List<OfflineQueueEntry> pending;
            // If the initial read fails, the pass reports (0, 0) and does nothing else, not even
            // cleanup or the audit flush.
            try
            {
                // Rows of the current tenant and rows stored under SessionContext.DemoTenantId are
                // both replayed.
                var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
                using var db = new LocalDbContext();
                // Oldest first, so a spot's Park reaches the server before its later Release or
                // Update.
                pending = db.OfflineQueue
                    .Where(x => x.Status == OfflineQueueStatus.Pending && (x.TenantId == tenantId || x.TenantId == SessionContext.DemoTenantId))
                    .OrderBy(x => x.CreatedAt)
                    .ToList();
            }
            catch { return (0, 0); }

            // done counts rows marked Done in this pass. failed counts only rows that reach five
            // retries in this pass. Rows still retrying and Park rows rewritten into Release count
            // as neither.
            int done = 0, failed = 0;

            foreach (var entry in pending)
            {
                // The server call uses the snapshot read before the loop. The database row is
                // reloaded afterwards because it may have changed during the await.
                var (success, error, resultGuid) = await ExecuteQueueEntryAsync(entry);

                try
                {
                    using var db = new LocalDbContext();
                    // A fresh context per entry reads the row's current type and payload, which
                    // TryConvertPendingParkToClose or QParkAndClose may have rewritten.
                    var dbEntry = db.OfflineQueue.Find(entry.Id);
                    // The continue happens inside the try, so its context is disposed and the next
                    // entry is processed normally.
                    if (dbEntry == null) continue;
                    // A pickup during this replay turned the Park row into Park+Close. The park is
                    // on the server now, so the row keeps its close as a Release of the new
                    // session for the next pass instead of being marked Done.
                    if (success && entry.OperationType == OfflineQueueOps.Park &&
                        dbEntry.OperationType == OfflineQueueOps.ParkAndClose && resultGuid.HasValue)
                    {
                        // The row was just read as Park+Close, so its payload has that shape and
                        // the null-forgiving operator assumes deserialization succeeds.
                        var close = JsonSerializer.Deserialize<ParkAndClosePayload>(dbEntry.Payload, jsonOpt)!;
                        // The row stays Pending and is not counted. The next pass ends the session
                        // by its new id and frees the spot.
                        dbEntry.OperationType = OfflineQueueOps.Release;
                        dbEntry.Payload = JsonSerializer.Serialize(new ReleasePayload { SessionId = resultGuid, Payment = close.Payment, IsPaid = close.IsPaid, FinalAmount = close.FinalAmount }, jsonOpt);
                    }
                    else if (success)
                    {
                        // For Park+Close rows the type seen here is the original snapshot, even
                        // though QParkAndClose has already rewritten the stored row as Release.
                        dbEntry.Status = OfflineQueueStatus.Done;
                        done++;

                        // Write back the server sessionId to avoid duplicate sessions on the next open
                        if (entry.OperationType == OfflineQueueOps.Park && resultGuid.HasValue)
                            MarkSpotActiveSessionId(Guid.Parse(entry.SpotApiId), resultGuid.Value);

                        // Release / Park+Close: the server session is ended → point the local completed
                        // session's ServerSessionId at it right away, so it's not re-synced as a new session.
                        if ((entry.OperationType == OfflineQueueOps.Release ||
                             entry.OperationType == OfflineQueueOps.ParkAndClose) && resultGuid.HasValue)
                            MarkSessionServerConfirmed(Guid.Parse(entry.SpotApiId), resultGuid.Value);
                    }
                    else
                    {
                        // Each failed attempt raises the count and keeps the latest error. For
                        // example, the fifth failure brings RetryCount to 5 and the row becomes
                        // Failed, while failures one to four leave it Pending for the next pass.
                        dbEntry.RetryCount++;
                        dbEntry.LastError = error;
                        if (dbEntry.RetryCount >= 5)
                        {
                            dbEntry.Status = OfflineQueueStatus.Failed;
                            failed++;
                        }
                    }
                    // Save errors are swallowed. A server call that succeeded but whose Done
                    // status failed to save is sent again on the next pass.
                    db.SaveChanges();
                }
                catch { }
            }

            // Clean up old Done/Failed entries
            try { CleanupOldQueue(); } catch { }

            // Flush local audit log to server
            await LocalAuditService.SyncPendingAsync();

            return (done, failed);
        }

        /// <summary>Execute a single queue entry (server call).</summary>
        private static async Task<(bool success, string? error, Guid? sessionId)> ExecuteQueueEntryAsync(OfflineQueueEntry entry)
        {
            // Every exception, including a malformed SpotApiId making Guid.Parse throw, becomes an
            // ordinary failed attempt that counts toward the five retries.
            try
            {
                var spotId = Guid.Parse(entry.SpotApiId);
                switch (entry.OperationType)
                {
                    case OfflineQueueOps.Park:
                        return await QPark(spotId, entry.Payload);
                    case OfflineQueueOps.ParkAndClose:
                        return await QParkAndClose(spotId, entry.Payload, entry.Id);
                    case OfflineQueueOps.Release:
                    {
                        // The session id from the payload is handed back so the completed session can be confirmed
                        var releasePayload = JsonSerializer.Deserialize<ReleasePayload>(entry.Payload, jsonOpt);
                        // QRelease reports only success or failure, so the session id for
                        // confirmation is taken from the payload parsed just above.
                        var ok = await QRelease(spotId, entry.Payload);
                        // A release with a null SessionId in its payload succeeds without
                        // returning an id, so no completed session gets confirmed for it.
                        return (ok, ok ? null : SimpleMsgs.LF, ok ? releasePayload?.SessionId : null);
                    }
                    case OfflineQueueOps.Update:
                    {
                        var req = JsonSerializer.Deserialize<UpdateSpotSessionRequest>(entry.Payload, jsonOpt);
                        // A payload that deserializes to null is a failure and is retried until it
                        // reaches Failed.
                        if (req == null) return (false, SimpleMsgs.Lf, null);
                        var ok = await ApiService.Instance.UpdateSpotSessionAsync(spotId, req);
                        return (ok, ok ? null : SimpleMsgs.LG, null);
                    }
                    // Unrecognized operation types report success, so ProcessQueueInternalAsync
                    // marks them Done and they are never retried.
                    default:
                        return (true, null, null);
                }
            }
            catch (Exception ex)
            {
                // The stored error is cut to at most 150 characters. A 400-character message keeps
                // its first 150, and a 40-character message is kept whole.
                return (false, ex.Message[..Math.Min(150, ex.Message.Length)], null);
            }
        }

        /// <summary>
        /// Starts the session on the server and returns its id. Both plain Park rows and the park
        /// half of Park+Close come through here.
        /// </summary>
        private static async Task<(bool, string?, Guid?)> QPark(Guid spotApiId, string payloadJson)
        {
            var p = JsonSerializer.Deserialize<ParkPayload>(payloadJson, jsonOpt);
            if (p == null) return (false, SimpleMsgs.Lf, null);

            // Argument order differs from the payload layout: OwnerEmail, IsDaily and OwnerAddress
            // come after AmountPaid.
            var sessionId = await ApiService.Instance.StartSessionAsync(
                spotApiId,
                p.LicensePlate, p.CarModel, p.OwnerName, p.OwnerPhone,
                p.IsMonthly,
                (ParkingManager.DataModel.Enums.PaymentMethod)p.Payment,
                p.IsPaid, p.AmountPaid, p.OwnerEmail, p.IsDaily, p.OwnerAddress);

            // A null session id from the server is treated as failure, so the row is retried and
            // no follow-up update is made.
            if (sessionId == null) return (false, SimpleMsgs.Lh, null);

            // Monthly parking also stores the owner and reservation data on the spot
            if (p.IsMonthly)
                await ApiService.Instance.UpdateSpotSessionAsync(spotApiId, new UpdateSpotSessionRequest
                {
                    Status    = ParkingManager.DataModel.Enums.SpotStatus.Occupied,
                    LicensePlate = p.LicensePlate, CarModel = p.CarModel, OwnerName = p.OwnerName,
                    OwnerPhone = p.OwnerPhone, OwnerEmail = p.OwnerEmail,
                    ReservedFrom = p.ReservedFrom, ReservedTo = p.ReservedTo,
                    IsPaid = p.IsPaid, IsMonthly = true
                });

            // Success depends only on the session start; the result of the monthly spot update
            // above does not change the returned value.
            return (true, null, sessionId);
        }

        /// <summary>
        /// Two server steps, first ending the session and then freeing the spot. Either one failing
        /// makes the whole release fail and the row is retried.
        /// </summary>
        private static async Task<bool> QRelease(Guid spotApiId, string payloadJson)
        {
            var p = JsonSerializer.Deserialize<ReleasePayload>(payloadJson, jsonOpt);
            if (p == null) return false;

            // End the server session if its id is known; a session the server did not end keeps
            // the entry for the next pass, before the spot is freed
            if (p.SessionId.HasValue)
            {
                try
                {
                    // A false result and a thrown exception are handled alike, and the spot is
                    // then left occupied on the server.
                    if (!await ApiService.Instance.EndSessionAsync(p.SessionId.Value, (ParkingManager.DataModel.Enums.PaymentMethod)p.Payment, p.IsPaid, p.FinalAmount))
                        return false;
                }
                catch { return false; }
            }

            // On retry after this step fails, the session end above is sent again for the same
            // session id before the spot update is repeated.
            return await ApiService.Instance.UpdateSpotSessionAsync(spotApiId, new UpdateSpotSessionRequest
            {
                Status = ParkingManager.DataModel.Enums.SpotStatus.Free
            });
        }

        /// <summary>
        /// Park+Close (offline park and pickup): start the session on the server, then close it right away.
        /// </summary>
        private static async Task<(bool, string?, Guid?)> QParkAndClose(Guid spotApiId, string payloadJson, int queueEntryId)
        {
            // Creates the session and then releases it, returning the new id so the caller can
            // confirm the local completed session.
            var p = JsonSerializer.Deserialize<ParkAndClosePayload>(payloadJson, jsonOpt);
            if (p == null) return (false, SimpleMsgs.Lf, null);

            // Forward to the regular Park queue step (same code), then immediately close the session
            var (parkOk, parkError, sessionId) = await QPark(spotApiId, JsonSerializer.Serialize(p.Park, jsonOpt));
            // When the park half fails without its own message, SimpleMsgs.Lg is reported.
            if (!parkOk || sessionId == null) return (false, parkError ?? SimpleMsgs.Lg, null);

            // Update the queue entry: convert Payload from Park+Close to Release form
            var releaseJson = JsonSerializer.Serialize(new ReleasePayload { SessionId = sessionId, Payment = p.Payment, IsPaid = p.IsPaid, FinalAmount = p.FinalAmount }, jsonOpt);
            try
            {
                // The row is rewritten before the release is tried. If the release fails or the
                // process stops, the retry then releases the existing session instead of starting
                // a second one.
                using var db = new LocalDbContext();
                var dbEntry = db.OfflineQueue.Find(queueEntryId);
                if (dbEntry != null)
                {
                    dbEntry.OperationType = OfflineQueueOps.Release;
                    dbEntry.Payload = releaseJson;
                    db.SaveChanges();
                }
            }
            catch { }

            var releaseOk = await QRelease(spotApiId, releaseJson);
            // The new session id is returned even when the release failed. On failure the caller
            // keeps the rewritten Release row Pending for retry.
            return (releaseOk, releaseOk ? null : SimpleMsgs.LH, sessionId);
        }
        #endregion

        #region Startup recovery (offline→online session recovery)

        /// <summary>
        /// When the app opens fresh and detects sessions the server ended (correct values) but
        /// that are missing from the local DB (e.g. the process was killed while offline),
        /// re-add them as synced without pushing anything back.
        /// </summary>
        public static async Task RecoverFromServerAsync(int days = 10)
        {
            // Fills in local completed sessions from the server without enqueuing anything. Any
            // error ends recovery silently.
            try
            {
                var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
                // Without a tenant nothing is recovered, because rows could not be attributed to
                // any tenant.
                if (string.IsNullOrEmpty(tenantId)) return;

                // The window starts at local midnight `days` days before today; with the default
                // of 10 it covers the last ten calendar days plus today.
                var from = DateTime.Today.AddDays(-days);
                var serverSessions = await ApiService.Instance.GetActiveSessionsAsync(from, DateTime.Now);
                if (serverSessions.Count == 0) return;

                using var db = new LocalDbContext();
                // Local keys are built once before the loop. Sessions added inside the loop are
                // not added to them, so two server sessions for the same spot ending on the same
                // day are both inserted.
                var localKeys = db.CompletedSessions
                    .Where(s => s.TenantId == tenantId && s.EndTime >= from)
                    .Select(s => new { s.SpotApiId, End = s.EndTime })
                    .AsEnumerable()
                    .Select(s => (s.SpotApiId, s.End.Date))
                    .ToList();

                int added = 0;
                foreach (var dto in serverSessions)
                {
                    // Only server sessions that already have an end time count as completed.
                    if (!dto.EndTime.HasValue) continue;
                    var spotApiId = dto.SpotId.ToString();
                    var start = dto.StartTime.FromApiUtc();
                    var end = dto.EndTime.Value.FromApiUtc();

                    // Already in the local DB? (same spot + same finish date)
                    if (localKeys.Any(k => k.SpotApiId == spotApiId && k.Date == end.Date))
                        continue;

                    // Recovered rows are marked IsSynced but get no ServerSessionId or UserId.
                    // GetLocalTodayRevenue excludes them, but GetUnconfirmedTodayRevenue still
                    // counts paid ones, since it filters on a null ServerSessionId.
                    db.CompletedSessions.Add(new LocalCompletedSession
                    {
                        TenantId = tenantId,
                        SpotApiId = spotApiId,
                        SpotId = dto.SpotLabel ?? string.Empty,
                        LicensePlate = dto.LicensePlate,
                        StartTime = start,
                        EndTime = end,
                        IsMonthly = dto.IsMonthly,
                        IsPaid = dto.IsPaid,
                        AmountPaid = dto.AmountPaid,
                        IsSynced = true,
                        CreatedAt = end
                    });
                    added++;
                }
                // Saved once after the loop, so one failed save drops the whole batch.
                if (added > 0) db.SaveChanges();
            }
            catch { }
        }

        /// <summary>
        /// Write the server session id into the spot of the locally stored floors.
        /// </summary>
        internal static void MarkSpotActiveSessionId(Guid spotApiId, Guid sessionId)
        {
            // Updates the locally cached floor layout rather than the queue. The first spot with a
            // matching ApiId gets the id, and all floors are saved back.
            try
            {
                var tenantId = SessionContext.Current.TenantId?.ToString();
                if (tenantId == null) return;
                // Here a missing tenant returns early instead of falling back to an empty string
                // like the other methods.
                var floors = LocalSyncService.LoadFloors(tenantId).floors;
                if (floors == null) return;

                var spot = floors.SelectMany(f => f.Spots).FirstOrDefault(s => s.ApiId == spotApiId);
                if (spot == null) return;
                spot.ActiveSessionApiId = sessionId;
                LocalSyncService.SaveFloors(tenantId, floors);
            }
            catch { }
        }
        #endregion

        #region Queue cleanup (retention jobs)
        /// <summary>Delete Done and Failed entries older than 30 days.</summary>
        private static void CleanupOldQueue()
        {
            // Age is measured from CreatedAt, not from completion. A row created 31 days ago but
            // finished today is removed on the next pass.
            try
            {
                using var db = new LocalDbContext();
                // UtcNow matches the UTC CreatedAt values written by EnqueueToDb.
                var cutoff = DateTime.UtcNow.AddDays(-30);
                var old = db.OfflineQueue
                    .Where(x => (x.Status == OfflineQueueStatus.Done || x.Status == OfflineQueueStatus.Failed) && x.CreatedAt < cutoff)
                    .ToList();
                if (old.Count > 0) { db.OfflineQueue.RemoveRange(old); db.SaveChanges(); }
            }
            catch { }
        }
        #endregion

        #region Enqueue + DB helper

        /// <summary>Saves a Pending entry to the local queue.</summary>
        private static void EnqueueToDb(string op, Guid spotApiId, string payload)
        {
            try
            {
                // The tenant recorded here decides which passes replay the row:
                // ProcessQueueInternalAsync reads only the current tenant and the demo tenant.
                var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
                using var db = new LocalDbContext();
                // RetryCount and LastError keep their defaults; only replay failures change them.
                db.OfflineQueue.Add(new OfflineQueueEntry
                {
                    TenantId      = tenantId,
                    OperationType = op,
                    SpotApiId     = spotApiId.ToString(),
                    Payload       = payload,
                    CreatedAt     = DateTime.UtcNow,
                    Status        = OfflineQueueStatus.Pending
                });
                db.SaveChanges();
            }
            catch { } // no crash on local-DB error
        }
        #endregion

        #region Revenue totals (local same-day total)

        /// <summary>Total of offline sessions completed today (added to the server total while waiting for sync).</summary>
        public static decimal GetUnconfirmedTodayRevenue()
        {
            // Counts today's paid rows that have no server id yet. The range is local midnight
            // inclusive to the next midnight exclusive.
            try
            {
                var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
                var userId   = SessionContext.Current.UserId ?? string.Empty;
                var start    = DateTime.Today;
                var end      = start.AddDays(1);
                using var db = new LocalDbContext();
                // With an empty current user every user's rows count. Rows whose UserId equals
                // SessionContext.DemoTenantId always count.
                return db.CompletedSessions
                    .Where(s => s.TenantId == tenantId
                             && s.ServerSessionId == null
                             && s.IsPaid && s.AmountPaid > 0
                             && s.EndTime >= start && s.EndTime < end
                             && (string.IsNullOrEmpty(userId) || s.UserId == userId || s.UserId == SessionContext.DemoTenantId))
                    .AsEnumerable()
                    .Sum(s => s.AmountPaid);
            }
            catch { return 0; }
        }

        /// <summary>Total of today's paid local sessions that are not yet marked as synced.</summary>
        public static decimal GetLocalTodayRevenue()
        {
            // Filters on IsSynced rather than on ServerSessionId. A row that got its server id but
            // has not yet passed through MarkSessionsSynced counts here but not in
            // GetUnconfirmedTodayRevenue.
            try
            {
                var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
                var userId   = SessionContext.Current.UserId ?? string.Empty;
                var start    = DateTime.Today;
                var end      = start.AddDays(1);
                using var db = new LocalDbContext();
                // Only the tenant and sync filters are applied in the query; the remaining filters
                // and the sum run in memory after AsEnumerable.
                return db.CompletedSessions
                    .Where(s => s.TenantId == tenantId && !s.IsSynced)
                    .AsEnumerable()
                    .Where(s => s.IsPaid && s.AmountPaid > 0
                             && s.EndTime >= start && s.EndTime < end
                             && (string.IsNullOrEmpty(userId) || s.UserId == userId || s.UserId == SessionContext.DemoTenantId))
                    .Sum(s => s.AmountPaid);
            }
            catch { return 0; }
        }

        /// <summary>Total of today's paid local sessions of the current user (synced or not).</summary>
        public static decimal GetUserTodayRevenue()
        {
            // Includes synced and unsynced rows, and returns 0 when no user is set instead of
            // summing everyone.
            try
            {
                var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
                var userId   = SessionContext.Current.UserId ?? string.Empty;
                if (string.IsNullOrEmpty(userId)) return 0;
                var start = DateTime.Today;
                var end   = start.AddDays(1);
                using var db = new LocalDbContext();
                return db.CompletedSessions
                    .Where(s => s.TenantId == tenantId
                             && s.IsPaid && s.AmountPaid > 0
                             && s.EndTime >= start && s.EndTime < end
                             && (s.UserId == userId || s.UserId == SessionContext.DemoTenantId))
                    .AsEnumerable()
                    .Sum(s => s.AmountPaid);
            }
            catch { return 0; }
        }
        #endregion

        #region Local-revenue cutoff for server-synced sessions (to guard against double-count)

        /// <summary>
        /// Marks server-confirmed local completed sessions as synced.
        /// Once IsSynced=true, the sync cutoff for the local totals becomes accurate.
        /// </summary>
        public static void MarkSessionsSynced()
        {
            // Second step of confirmation. Rows that received a ServerSessionId are flipped to
            // IsSynced, which removes them from GetLocalTodayRevenue.
            try
            {
                var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
                using var db = new LocalDbContext();
                var rows = db.CompletedSessions
                    .Where(s => s.TenantId == tenantId && !s.IsSynced && s.ServerSessionId != null)
                    .ToList();
                foreach (var r in rows) r.IsSynced = true;
                if (rows.Count > 0) db.SaveChanges();
            }
            catch { }
        }
        #endregion

        #region Queue status query

        /// <summary>
        /// Spots whose park has not reached the server yet, including parks merged into Park+Close.
        /// </summary>
        public static HashSet<Guid> GetPendingParkSpotIds()
        {
            try
            {
                var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
                using var db = new LocalDbContext();
                return db.OfflineQueue
                    .Where(x => (x.Status == OfflineQueueStatus.Pending) && (x.OperationType == OfflineQueueOps.Park || x.OperationType == OfflineQueueOps.ParkAndClose) && (x.TenantId == tenantId || x.TenantId == SessionContext.DemoTenantId))
                    .Select(x => x.SpotApiId)
                    .AsEnumerable()
                    .Select(s => { Guid.TryParse(s, out var g); return g; })
                    .Where(g => g != Guid.Empty)
                    .ToHashSet();
            }
            catch { return []; }
        }

        /// <summary>
        /// Spots whose Release entry is still waiting in the queue.
        /// Their active session can be cleared when the floors are loaded.
        /// </summary>
        public static HashSet<Guid> GetPendingReleaseSpotIds()
        {
            // Only plain Release rows match; a pending Park+Close row is reported by
            // GetPendingParkSpotIds instead.
            try
            {
                var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
                using var db = new LocalDbContext();
                return db.OfflineQueue
                    .Where(x => x.Status == OfflineQueueStatus.Pending &&
                                x.OperationType == OfflineQueueOps.Release &&
                                (x.TenantId == tenantId || x.TenantId == SessionContext.DemoTenantId))
                    .Select(x => x.SpotApiId)
                    .AsEnumerable()
                    .Select(s => { Guid.TryParse(s, out var g); return g; })
                    .Where(g => g != Guid.Empty)
                    .ToHashSet();
            }
            catch { return []; }
        }

        /// <summary>
        /// Counts Pending rows of the current and demo tenants; Failed rows are not included.
        /// </summary>
        public static int GetPendingCount()
        {
            try
            {
                var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
                using var db = new LocalDbContext();
                return db.OfflineQueue
                    .Count(x => x.Status == OfflineQueueStatus.Pending && (x.TenantId == tenantId || x.TenantId == SessionContext.DemoTenantId));
            }
            catch { return 0; }
        }

        /// <summary>
        /// Returns the offline session revenue for a date range as a local DB sum.
        /// Used to guard the month totals against double counting.
        /// </summary>
        public static Dictionary<DateTime, decimal> GetLocalRevenueByDayRange(DateTime from, DateTime to)
        {
            // Sums paid rows whether synced or not, for all users of the tenant. Keys are local
            // dates from EndTime and `to` is exclusive, so a range from the first of a month to
            // the first of the next covers whole days of that month.
            try
            {
                var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
                using var db = new LocalDbContext();
                return db.CompletedSessions
                    .Where(s => s.TenantId == tenantId
                             && s.IsPaid && s.AmountPaid > 0
                             && s.EndTime >= from && s.EndTime < to)
                    .Select(s => new { s.EndTime, s.AmountPaid })
                    .AsEnumerable()
                    .GroupBy(x => x.EndTime.Date)
                    .ToDictionary(g => g.Key, g => g.Sum(x => x.AmountPaid));
            }
            catch { return []; }
        }
        #endregion

        #region Failed queue entries
        /// <summary>Return the last error of pending queue entries with the most retries (for UI display).</summary>
        public static string? GetLastSyncError()
        {
            // Not filtered by tenant. The row with the highest RetryCount supplies the message;
            // equal counts come back in no set order.
            try
            {
                using var db = new LocalDbContext();
                var entry = db.OfflineQueue
                    .Where(x => x.Status == OfflineQueueStatus.Pending && x.LastError != null)
                    .OrderByDescending(x => x.RetryCount)
                    .Select(x => x.LastError)
                    .FirstOrDefault();
                return entry;
            }
            catch { return null; }
        }

        /// <summary>List Failed-status queue entries (for UI).</summary>
        public static List<OfflineQueueEntry> GetFailedEntries()
        {
            // Newest first, limited to the current and demo tenants.
            try
            {
                var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
                using var db = new LocalDbContext();
                return db.OfflineQueue
                    .Where(x => x.Status == OfflineQueueStatus.Failed && (x.TenantId == tenantId || x.TenantId == SessionContext.DemoTenantId))
                    .OrderByDescending(x => x.CreatedAt)
                    .ToList();
            }
            catch { return []; }
        }

        /// <summary>Reset all failed entries back to Pending (reset retry count). Returns the number reset.</summary>
        public static int RetryAllFailed()
        {
            // Each reset row gets a fresh set of five attempts on the next ProcessQueueAsync pass.
            try
            {
                var tenantId = SessionContext.Current.TenantId?.ToString() ?? string.Empty;
                using var db = new LocalDbContext();
                var failed = db.OfflineQueue
                    .Where(x => x.Status == OfflineQueueStatus.Failed && (x.TenantId == tenantId || x.TenantId == SessionContext.DemoTenantId))
                    .ToList();
                foreach (var f in failed)
                {
                    f.Status     = OfflineQueueStatus.Pending;
                    f.RetryCount = 0;
                    f.LastError  = null;
                }
                if (failed.Count > 0) db.SaveChanges();
                return failed.Count;
            }
            catch { return 0; }
        }

        /// <summary>Reset one failed entry (by Id) back to Pending.</summary>
        public static bool RetryFailed(int entryId)
        {
            // Not filtered by tenant. Returns false when the id is unknown or the row is not
            // Failed, so Pending and Done rows are left unchanged.
            try
            {
                using var db = new LocalDbContext();
                var entry = db.OfflineQueue.Find(entryId);
                if (entry == null || entry.Status != OfflineQueueStatus.Failed) return false;
                entry.Status     = OfflineQueueStatus.Pending;
                entry.RetryCount = 0;
                entry.LastError  = null;
                db.SaveChanges();
                return true;
            }
            catch { return false; }
        }
        #endregion

        #region Queue payloads
        /// <summary>
        /// JSON shape of Park rows, also nested inside Park+Close. Stored rows are read back by
        /// these property names, so renaming one stops already-queued values from being read.
        /// </summary>
        private class ParkPayload
        {
            public string LicensePlate { get; set; } = string.Empty;
            public string? CarModel { get; set; }
            public string? OwnerName { get; set; }
            public string? OwnerPhone { get; set; }
            public string? OwnerEmail { get; set; }
            public string? OwnerAddress { get; set; }
            public bool IsMonthly { get; set; }
            public bool IsDaily { get; set; }
            public int Payment { get; set; }
            public bool IsPaid { get; set; }
            public decimal AmountPaid { get; set; }
            public DateTime? ReservedFrom { get; set; }
            public DateTime? ReservedTo { get; set; }
            public int SpotType { get; set; }
        }

        /// <summary>
        /// JSON shape of Release rows. A null SessionId means only the spot is freed on replay.
        /// </summary>
        private class ReleasePayload
        {
            public Guid? SessionId { get; set; }
            public int Payment { get; set; }
            public bool IsPaid { get; set; }
            public decimal FinalAmount { get; set; }
        }

        /// <summary>
        /// JSON shape of Park+Close rows: the original park plus the close values from the pickup.
        /// </summary>
        private class ParkAndClosePayload
        {
            /// <summary>
            /// Defaults to an empty park, so a payload without a Park property deserializes to an
            /// empty park and not to null.
            /// </summary>
            public ParkPayload Park { get; set; } = new ParkPayload();
            public int Payment { get; set; }
            public bool IsPaid { get; set; }
            public decimal FinalAmount { get; set; }
            public DateTime EndTime { get; set; }
        }
        #endregion
    }
}
