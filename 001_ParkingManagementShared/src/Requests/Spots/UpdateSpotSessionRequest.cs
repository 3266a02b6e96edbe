/*
 * Carries only the session part of UpdateSpotRequest, with the same owner, plate and reservation
 * fields and limits. It has no label, layout or notes, so a session can change without resending
 * the spot's geometry.
 */
using ParkingManager.DataModel.Enums;

namespace ParkingManagement.Shared.Requests.Spots;

/// <summary>
/// Partial session update for a spot. Only the session fields are carried.
/// </summary>
public class UpdateSpotSessionRequest
{
    /// <summary>
    /// A payload that omits Status deserializes it to the enum's zero value.
    /// </summary>
    public SpotStatus Status { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength(200)]
    public string? OwnerName { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength(30)]
    public string? OwnerPhone { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength(200)]
    public string? OwnerEmail { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength(20)]
    public string? LicensePlate { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength(100)]
    public string? CarModel { get; set; }

    public DateTime? ReservedFrom { get; set; }
    public DateTime? ReservedTo { get; set; }

    public bool IsPaid { get; set; }

    public bool IsMonthly { get; set; }
}
