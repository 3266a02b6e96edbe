/*
 * An immutable record holding everything about one parking spot: its layout geometry, status,
 * owner and vehicle details, reservation window, and any active session. Because it is a record
 * with init-only properties, instances compare by value and changes are made by copying with a
 * with-expression.
 */
using ParkingManager.DataModel.Enums;

namespace ParkingManagement.Shared.DTOs;

/// <summary>All fields needed to draw a spot and handle all actions.</summary>
public record ParkingSpotDto
{
    public Guid Id { get; init; }
    public Guid TenantId { get; init; }
    public Guid FloorId { get; init; }
    /// <summary>
    /// Starts as an empty string rather than null, so callers can read it without a null check.
    /// </summary>
    public string SpotLabel { get; init; } = string.Empty;
    public SpotStatus Status { get; init; }
    public SpotType Type { get; init; }
    public double CanvasX { get; init; }
    public double CanvasY { get; init; }
    public double Width { get; init; }
    public double Height { get; init; }
    public double Rotation { get; init; }
    public bool IsEvCharging { get; init; }
    public string? Notes { get; init; }
    public int LoyaltyPoints { get; init; }
    public string? OwnerName { get; init; }
    public string? OwnerPhone { get; init; }
    public string? OwnerEmail { get; init; }
    public string? LicensePlate { get; init; }
    public string? CarModel { get; init; }
    public DateTime? ReservedFrom { get; init; }
    public DateTime? ReservedTo { get; init; }
    public bool IsPaid { get; init; }
    public bool IsMonthly { get; init; }
    public ParkingSessionDto? ActiveSession { get; init; }

    // ── Admin extras ──────────────────────────────────────────────────────
    public string? TenantName { get; init; }
    public DateTime? DeletedAt { get; init; }
    /// <summary>
    /// Like SpotLabel, this starts as an empty string even when the other admin extras are left
    /// null.
    /// </summary>
    public string FloorName { get; init; } = string.Empty;
    public int FloorNumber { get; init; }
}
