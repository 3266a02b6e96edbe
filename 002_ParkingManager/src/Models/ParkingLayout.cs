/*
 * Holds a whole parking layout: its name, floors, sessions, audit entries and pricing rule, with
 * every list starting empty and pricing at defaults.
 */
using System.Collections.Generic;

namespace ParkingManager.Models
{
    public class ParkingLayout
    {
        public string Name { get; set; } = "Novi parking";
        public List<ParkingFloor> Floors { get; set; } = new List<ParkingFloor>();
        public List<ParkingSession> Sessions { get; set; } = new();
        public List<AuditLog> AuditLogs { get; set; } = new();
        public PricingRule Pricing { get; set; } = new PricingRule();
    }
}
