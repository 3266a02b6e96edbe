/*
 * Builds the local SQLite schema as an EF Core migration bound to LocalDbContext. Up creates nine
 * tables, each keyed by an int Id, and only then adds their indexes, because each index names a
 * table that must already exist. Down drops the same nine tables. Below the migration sit three
 * generic, read-only classes, one per table, that hold one value per column in constructor order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ParkingManager.LocalDb.Migrations
{
    [DbContext(typeof(LocalDbContext))]
    [Migration("20260717232306_InitialLocalSchema")]
    public partial class InitialLocalSchema : Migration
    {
        /// <summary>
        /// Creates every table LocalDbContext maps, each from plain columns. InitialSchemaTables'
        /// column sets take their SQL types from hidden strings, and SQLite does not number a key
        /// column of such a type, so they don't fit these tables.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Column<T>() without a nullable argument creates a NOT NULL column, so every column
            // here must be given a value on insert. Across all nine tables only PrevHash,
            // ServerSessionId and LastError are created nullable.
            migrationBuilder.CreateTable("DailyRevenues", table => new
            {
                Id = table.Column<int>(),
                TenantId = table.Column<string>(maxLength: 64),
                Date = table.Column<DateTime>(),
                Amount = table.Column<decimal>(),
                UpdatedAt = table.Column<DateTime>()
            }, constraints: table => table.PrimaryKey("PK_DailyRevenues", x => x.Id));

            // FloorsJson has no maxLength and holds the whole payload as one text value. The
            // unique TenantId index below allows one snapshot per tenant, so saving again must
            // update that row, since a second insert fails.
            migrationBuilder.CreateTable("FloorSnapshots", table => new
            {
                Id = table.Column<int>(),
                TenantId = table.Column<string>(maxLength: 64),
                FloorsJson = table.Column<string>(),
                SavedAt = table.Column<DateTime>()
            }, constraints: table => table.PrimaryKey("PK_FloorSnapshots", x => x.Id));

            // EntryTime and IssuedAt are strings of up to 30 characters, not DateTime like the
            // times in the other tables. Whatever text the writer produces is stored as is, and
            // sorting on these columns compares text.
            migrationBuilder.CreateTable("IssuedTickets", table => new
            {
                Id = table.Column<int>(),
                Token = table.Column<string>(maxLength: 64),
                SpotId = table.Column<string>(maxLength: 32),
                EntryTime = table.Column<string>(maxLength: 30),
                IssuedAt = table.Column<string>(maxLength: 30),
                Synced = table.Column<bool>()
            }, constraints: table => table.PrimaryKey("PK_IssuedTickets", x => x.Id));

            // SQLite stores every string column as TEXT and does not enforce maxLength, so limits
            // such as 256 for Email shape the model rather than reject longer values.
            migrationBuilder.CreateTable("Users", table => new
            {
                Id = table.Column<int>(),
                Email = table.Column<string>(maxLength: 256),
                UserId = table.Column<string>(maxLength: 64),
                DisplayName = table.Column<string>(maxLength: 128),
                Role = table.Column<string>(maxLength: 32),
                TenantId = table.Column<string>(maxLength: 64),
                TenantName = table.Column<string>(maxLength: 128),
                LastLoginAt = table.Column<DateTime>()
            }, constraints: table => table.PrimaryKey("PK_Users", x => x.Id));

            // Action is stored as an int, so any enum mapped to it must keep its numeric values
            // once rows exist. PrevHash is the one nullable column here, so a row may carry no
            // previous hash, while Hash is required.
            migrationBuilder.CreateTable("AuditLogs", table => new
            {
                Id = table.Column<int>(),
                ClientGuid = table.Column<string>(maxLength: 64),
                TenantId = table.Column<string>(maxLength: 64),
                UserId = table.Column<string>(),
                UserEmail = table.Column<string>(),
                Action = table.Column<int>(),
                EntityType = table.Column<string>(maxLength: 64),
                EntityId = table.Column<string>(maxLength: 64),
                Details = table.Column<string>(),
                OccurredAt = table.Column<DateTime>(),
                PrevHash = table.Column<string>(maxLength: 128, nullable: true),
                Hash = table.Column<string>(maxLength: 128),
                WasOffline = table.Column<bool>(),
                IsSynced = table.Column<bool>()
            }, constraints: table => table.PrimaryKey("PK_AuditLogs", x => x.Id));

            // CreatedAt and SyncedAt are required strings, so a row cannot be inserted without
            // text for both. The unique index below allows each plate once per tenant.
            migrationBuilder.CreateTable("Blacklist", table => new
            {
                Id = table.Column<int>(),
                TenantId = table.Column<string>(maxLength: 64),
                ServerId = table.Column<string>(maxLength: 64),
                LicensePlate = table.Column<string>(maxLength: 20),
                Reason = table.Column<string>(maxLength: 512),
                AddedByEmail = table.Column<string>(maxLength: 256),
                CreatedAt = table.Column<string>(),
                SyncedAt = table.Column<string>()
            }, constraints: table => table.PrimaryKey("PK_Blacklist", x => x.Id));

            // ServerSessionId is nullable, so a row can be stored before it has a value.
            // AmountPaid, IsPaid and IsMonthly are all required.
            migrationBuilder.CreateTable("CompletedSessions", table => new
            {
                Id = table.Column<int>(),
                TenantId = table.Column<string>(maxLength: 64),
                SpotApiId = table.Column<string>(maxLength: 64),
                SpotId = table.Column<string>(maxLength: 32),
                LicensePlate = table.Column<string>(maxLength: 20),
                StartTime = table.Column<DateTime>(),
                EndTime = table.Column<DateTime>(),
                IsMonthly = table.Column<bool>(),
                IsPaid = table.Column<bool>(),
                AmountPaid = table.Column<decimal>(),
                IsSynced = table.Column<bool>(),
                ServerSessionId = table.Column<string>(maxLength: 64, nullable: true),
                UserId = table.Column<string>(maxLength: 64),
                CreatedAt = table.Column<DateTime>()
            }, constraints: table => table.PrimaryKey("PK_CompletedSessions", x => x.Id));

            // The unique (TenantId, SpotApiId) index below lets a spot appear once per tenant. A
            // second insert for the same pair fails rather than adding a duplicate.
            migrationBuilder.CreateTable("ReleasedSpots", table => new
            {
                Id = table.Column<int>(),
                TenantId = table.Column<string>(maxLength: 64),
                SpotApiId = table.Column<string>(maxLength: 64),
                AddedAt = table.Column<DateTime>()
            }, constraints: table => table.PrimaryKey("PK_ReleasedSpots", x => x.Id));

            // RetryCount is a required int, so new rows must supply it, for example 0. LastError
            // alone is nullable, so a row can leave it empty.
            migrationBuilder.CreateTable("OfflineQueue", table => new
            {
                Id = table.Column<int>(),
                TenantId = table.Column<string>(maxLength: 64),
                OperationType = table.Column<string>(maxLength: 32),
                SpotApiId = table.Column<string>(maxLength: 64),
                Payload = table.Column<string>(),
                CreatedAt = table.Column<DateTime>(),
                Status = table.Column<string>(maxLength: 16),
                RetryCount = table.Column<int>(),
                LastError = table.Column<string>(nullable: true)
            }, constraints: table => table.PrimaryKey("PK_OfflineQueue", x => x.Id));

            // A composite unique index rejects a second row with the same pair. For example,
            // tenant A can hold one row for a given date, and tenant B can still hold its own row
            // for that same date.
            migrationBuilder.CreateIndex("IX_DailyRevenues_TenantId_Date", "DailyRevenues", ["TenantId", "Date"], unique: true);
            migrationBuilder.CreateIndex("IX_FloorSnapshots_TenantId", "FloorSnapshots", "TenantId", unique: true);
            migrationBuilder.CreateIndex("IX_IssuedTickets_Token", "IssuedTickets", "Token", unique: true);
            // Email leads this index, so a lookup by Email alone can use it but a lookup by
            // TenantId alone cannot. The same email may exist under two different tenants.
            migrationBuilder.CreateIndex("IX_Users_Email_TenantId", "Users", ["Email", "TenantId"], unique: true);
            // These two indexes and the CompletedSessions one are not unique. They only speed up
            // filtering by tenant together with the sync flag or the time.
            migrationBuilder.CreateIndex("IX_AuditLogs_TenantId_IsSynced", "AuditLogs", ["TenantId", "IsSynced"]);
            migrationBuilder.CreateIndex("IX_AuditLogs_TenantId_OccurredAt", "AuditLogs", ["TenantId", "OccurredAt"]);
            migrationBuilder.CreateIndex("IX_Blacklist_TenantId_LicensePlate", "Blacklist", ["TenantId", "LicensePlate"], unique: true);
            migrationBuilder.CreateIndex("IX_CompletedSessions_TenantId_IsSynced", "CompletedSessions", ["TenantId", "IsSynced"]);
            migrationBuilder.CreateIndex("IX_ReleasedSpots_TenantId_SpotApiId", "ReleasedSpots", ["TenantId", "SpotApiId"], unique: true);
            // OfflineQueue gets two separate single-column, non-unique indexes rather than one
            // index on the pair.
            migrationBuilder.CreateIndex("IX_OfflineQueue_Status", "OfflineQueue", "Status");
            migrationBuilder.CreateIndex("IX_OfflineQueue_TenantId", "OfflineQueue", "TenantId");
        }

        /// <summary>
        /// Reverses Up by dropping all nine tables. Dropping a table in SQLite also removes its
        /// indexes, so no DropIndex calls are needed.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // No foreign keys link these tables, so the drop order does not matter. A table left
            // out of this array would remain after Down runs.
            foreach (var table in new[] { "DailyRevenues", "FloorSnapshots", "IssuedTickets", "Users", "AuditLogs",
                         "Blacklist", "CompletedSessions", "ReleasedSpots", "OfflineQueue" })
                migrationBuilder.DropTable(table);
        }
    }

    /// <summary>
    /// Column sets of InitialSchemaTables. CreateTable names each column after the property that
    /// holds it, so the properties carry the column names, in constructor order.
    /// </summary>
    internal sealed class DailyRevenueColumns<T1, T2, T3, T4, T5>(T1 id, T2 tenantId, T3 date, T4 amount, T5 updatedAt)
    {
        /// <summary>
        /// Each property is set once from its primary-constructor parameter and has no setter, so a
        /// column set is fixed after construction. The type parameters let each slot hold whatever
        /// a column builder call returns.
        /// </summary>
        public T1 ID { get; } = id;
        public T2 TenantId { get; } = tenantId;
        public T3 Date { get; } = date;
        public T4 Amount { get; } = amount;
        public T5 UpdatedAt { get; } = updatedAt;
    }

    /// <summary>
    /// Same pattern with four slots, taken in the order id, tenantId, floorsJson, savedAt, which
    /// follows the FloorSnapshots columns in Up.
    /// </summary>
    internal sealed class FloorSnapshotColumns<T1, T2, T3, T4>(T1 id, T2 tenantId, T3 floorsJson, T4 savedAt)
    {
        public T1 ID { get; } = id;
        public T2 TenantId { get; } = tenantId;
        public T3 FloorsJson { get; } = floorsJson;
        public T4 SavedAt { get; } = savedAt;
    }

    /// <summary>
    /// Six slots, following the IssuedTickets column order in Up.
    /// </summary>
    internal sealed class IssuedTicketColumns<T1, T2, T3, T4, T5, T6>(T1 id, T2 token, T3 spotId, T4 entryTime, T5 issuedAt, T6 synced)
    {
        public T1 ID { get; } = id;
        public T2 Token { get; } = token;
        public T3 SpotId { get; } = spotId;
        public T4 EntryTime { get; } = entryTime;
        public T5 IssuedAt { get; } = issuedAt;
        public T6 Synced { get; } = synced;
    }
}
