/*
 * Carries what is needed to open a session on a spot. The spot id and plate are required, and the
 * vehicle and owner details are optional and length-limited. IsMonthly, IsDaily and the payment
 * fields are plain values with no validation attributes.
 */
using ParkingManager.DataModel.Enums;

namespace ParkingManagement.Shared.Requests.Sessions;

/// <summary>
/// Starts a session for a spot.
/// </summary>
public class StartSessionRequest
{
    [System.ComponentModel.DataAnnotations.Required]
    public Guid SpotId { get; set; }

    /// <summary>
    /// The plate must be non-empty and at most 20 characters, since Required rejects an empty
    /// string by default.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.MaxLength(20)]
    public string LicensePlate { get; set; } = string.Empty;

    [System.ComponentModel.DataAnnotations.MaxLength(100)]
    public string? CarModel { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength(200)]
    public string? OwnerName { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength(50)]
    public string? OwnerPhone { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength(200)]
    public string? OwnerEmail { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength(300)]
    public string? OwnerAddress { get; set; }

    public bool IsMonthly { get; set; }

    /// <summary>
    /// Daily session flag.
    /// </summary>
    public bool IsDaily { get; set; }

    /// <summary>
    /// None of the three payment fields has a required or range check, so any decimal AmountPaid,
    /// including zero, passes validation here.
    /// </summary>
    public bool IsPaid { get; set; }
    public decimal AmountPaid { get; set; }
    public PaymentMethod PaymentMethod { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength(500)]
    public string? Notes { get; set; }
}
