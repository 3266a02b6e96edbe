/*
 * Stores each tenant's floor list as a single JSON snapshot row in the local database and reads it
 * back, and merges server floor payloads into an in-memory floor list. SaveFloors upserts the
 * tenant's row with a UTC timestamp and raises Changed only after SaveChanges succeeds. LoadFloors
 * returns (null, null) when there is no row or anything throws. Both directions share one set of
 * serializer options, so enums round-trip as strings. PullAndMergeFloors never touches the
 * database; it mutates the list it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.EntityFrameworkCore;
using ParkingManager.LocalDb;
using ParkingManager.LocalDb.Entities;
using ParkingManager.Models;

namespace ParkingManager.Services
{
    public static class LocalSyncService
    {
        /// <summary>
        /// Property names match case-insensitively, enums are written as names, and reference
        /// cycles are written as null instead of throwing.
        /// </summary>
        private static readonly JsonSerializerOptions _jsonOpts = new()
        {
            PropertyNameCaseInsensitive = true,
            Converters = { new JsonStringEnumConverter() },
            ReferenceHandler = ReferenceHandler.IgnoreCycles
        };

        /// <summary>Raised after a floor snapshot is saved, on the thread that saved it.</summary>
        public static event Action? Changed;

        // ── Floor snapshot ────────────────────────────
        public static Task SaveFloorsAsync(string tenantId, List<ParkingFloor> floors) => Task.Run(() => SaveFloors(tenantId, floors));

        /// <summary>
        /// Any failure, in serializing or saving, is swallowed and Changed is not raised.
        /// </summary>
        public static void SaveFloors(string tenantId, List<ParkingFloor> floors)
        {
            try
            {
                using var db = new LocalDbContext();
                var json = JsonSerializer.Serialize(floors, _jsonOpts);
                // One snapshot per tenant is expected; if several exist, only the first is
                // updated.
                var existing = db.FloorSnapshots.FirstOrDefault(f => f.TenantId == tenantId);
                if (existing != null)
                {
                    // The entity is tracked, so setting its properties is enough for SaveChanges
                    // to write an update.
                    existing.FloorsJson = json;
                    existing.SavedAt    = DateTime.UtcNow;
                }
                else
                {
                    db.FloorSnapshots.Add(new LocalFloorSnapshot
                    {
                        TenantId   = tenantId,
                        FloorsJson = json,
                        SavedAt    = DateTime.UtcNow
                    });
                }
                db.SaveChanges();
                // Through SaveFloorsAsync this runs on a thread-pool thread, so handlers that
                // touch UI must marshal themselves.
                Changed?.Invoke();
            }
            catch { }
        }

        public static (List<ParkingFloor>? floors, DateTime? savedAt) LoadFloors(string tenantId)
        {
            try
            {
                using var db = new LocalDbContext();
                var snapshot = db.FloorSnapshots.FirstOrDefault(f => f.TenantId == tenantId);
                if (snapshot == null) return (null, null);
                // A stored value of "null" yields null floors but still returns the saved time.
                var floors = JsonSerializer.Deserialize<List<ParkingFloor>>(snapshot.FloorsJson, _jsonOpts);
                return (floors, snapshot.SavedAt);
            }
            catch { return (null, null); }
        }

        /// <summary>
        /// Merges a floor payload into the live floors: each payload floor names the live floor of
        /// the same number (added when missing), and its spots replace the live spots of the same id.
        /// </summary>
        public static void PullAndMergeFloors(List<ParkingFloor> floors, ParkingManager.DataModel.Dtos.FloorPayloadDto payload)
        {
            foreach (var item in payload.FloorPayload)
            {
                // Floors match by FloorNumber; a missing one is created with only its number
                // before the name is set.
                var floor = floors.FirstOrDefault(f => f.FloorNumber == item.FloorNumber);
                if (floor == null) floors.Add(floor = new ParkingFloor { FloorNumber = item.FloorNumber });
                // The live name is always overwritten by the payload's name, even when that is
                // null.
                floor.CustomName = item.Name;
                foreach (var spot in item.Spots)
                {
                    var live = floor.Spots.FirstOrDefault(s => s.SpotId == spot.SpotId);
                    // A replaced spot keeps its position, and live spots absent from the payload
                    // stay: live [A, B] merged with payload [B', C] gives [A, B', C].
                    if (live != null) floor.Spots[floor.Spots.IndexOf(live)] = spot; else floor.Spots.Add(spot);
                }
            }
        }
    }
}
