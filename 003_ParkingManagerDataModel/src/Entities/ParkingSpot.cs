using ParkingManager.DataModel.Enums;

namespace ParkingManager.DataModel.Entities;

/// <summary>
/// A placed spot on a floor. Canvas fields are in drawing units, and Rotation is applied around the
/// stored position.
/// </summary>
public class ParkingSpot : Common.TenantEntity
{
    public string SpotLabel { get; set; } = string.Empty;   // e.g. "A-01"
    /// <summary>
    /// Spots start out Free.
    /// </summary>
    public SpotStatus Status { get; set; } = SpotStatus.Free;
    public SpotType Type { get; set; } = SpotType.Standard;
    public Guid FloorId { get; set; }

    // Canvas position (for the 3D map)
    public double CanvasX { get; set; }
    public double CanvasY { get; set; }
    /// <summary>
    /// Default footprint is 80 by 50 units.
    /// </summary>
    public double Width { get; set; } = 80;
    public double Height { get; set; } = 50;
    public double Rotation { get; set; }

    // EV charger
    public bool IsEvCharging { get; set; }

    // Notes
    public string? Notes { get; set; }

    // Loyalty program. Earned on each parked session, accumulates against
    // the tenant's LoyaltyPointsThreshold, and is redeemed for free paid time.
    public int LoyaltyPoints { get; set; }

    // DEPRECATED (pre-Customers): current-occupant fields kept only so rows
    // created before the Customers layer remain readable. New parking flows
    // never write them — the live session (ParkingSession) is the sole source
    // of truth for who a vehicle belongs to.
    public string? OwnerName { get; set; }
    public string? OwnerPhone { get; set; }
    public string? OwnerEmail { get; set; }
    public string? LicensePlate { get; set; }
    public string? CarModel { get; set; }

    // Time range for occupied status (set these to show "Occupied until X")
    public DateTime? ReservedFrom { get; set; }
    /// <summary>
    /// Both nullable; the "occupied until" display needs ReservedTo to be set.
    /// </summary>
    public DateTime? ReservedTo { get; set; }

    /// <summary>
    /// Spot-level payment and monthly flags, kept apart from the per-session ones.
    /// </summary>
    public bool IsPaid { get; set; }

    public bool IsMonthly { get; set; }

    // Navigation
    public ParkingFloor Floor { get; set; } = null!;
    public Tenant Tenant { get; set; } = null!;
    /// <summary>
    /// Complete stay history, closed sessions included; filter on EndTime to find the live one.
    /// </summary>
    public ICollection<ParkingSession> Sessions { get; set; } = new List<ParkingSession>();
}
