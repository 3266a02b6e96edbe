using ParkingManager.DataModel.Enums;

namespace ParkingManager.DataModel.Entities;

/// <summary>
/// One stay on a spot. A null EndTime marks the session as still open.
/// </summary>
public class ParkingSession : Common.TenantEntity
{
    public Guid SpotId { get; set; }
    public string LicensePlate { get; set; } = string.Empty;
    public string? CarModel { get; set; }
    public string? OwnerName { get; set; }
    public string? OwnerPhone { get; set; }
    public DateTime StartTime { get; set; }
    public DateTime? EndTime { get; set; }
    /// <summary>
    /// Kept in the schema, but its meaning is not settled.
    /// </summary>
    public bool IsMonthly { get; set; }   // reserved

    // daily
    public bool IsDaily { get; set; }
    /// <summary>
    /// Only meaningful for monthly or daily stays; null otherwise.
    /// </summary>
    public DateTime? MonthlyPaidUntil { get; set; }

    // Payment
    public decimal AmountPaid { get; set; }
    public PaymentMethod PaymentMethod { get; set; }
    /// <summary>
    /// Kept separately from AmountPaid, so a zero amount can still be marked paid.
    /// </summary>
    public bool IsPaid { get; set; }

    // Loyalty points earned for this stay (per-session snapshot).
    public int LoyaltyPointsEarned { get; set; }

    // Notes
    public string? Notes { get; set; }

    // User name (denormalized for display). Still named CreatedByEmail for schema compatibility; stores the person name now.
    public string? CreatedByEmail { get; set; }

    // Linked customer
    public Guid? CustomerId { get; set; }
    /// <summary>
    /// Optional link; OwnerName and OwnerPhone hold the free-text fallback when no customer is
    /// attached.
    /// </summary>
    public Customer? Customer { get; set; }

    // Computed
    /// <summary>
    /// Null while the session is open, because EndTime is null.
    /// </summary>
    public TimeSpan? Duration => EndTime - StartTime;

    // Navigation
    public ParkingSpot Spot { get; set; } = null!;
    public Tenant Tenant { get; set; } = null!;
}
