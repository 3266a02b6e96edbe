/*
 * Records one audit entry; each new instance gets a fresh Guid and the local creation time, with
 * spot, action and details beside server-side tenant, user, entity, key and JSON change fields.
 */
using System;

namespace ParkingManager.Models
{
    public class AuditLog
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public DateTime Time { get; set; } = DateTime.Now;
        public string SpotId { get; set; } = string.Empty;
        public DataModel.Enums.AuditAction Action { get; set; } 
        public string Details { get; set; } = string.Empty;
        public string User { get; set; } = "Admin"; 

        // Server-side fields, kept as the API returns them.
        public Guid? TenantId { get; set; }
        public Guid? UserId { get; set; }
        public string EntityName { get; set; } = string.Empty;
        public string? PrimaryKey { get; set; }
        public string? ChangesJson { get; set; }
    }
}
