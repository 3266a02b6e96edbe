/*
 * Replaces a spot's layout and session data in one payload. Unlike CreateSpotRequest, it carries
 * Status and the owner and vehicle fields, and Width and Height have no defaults, so omitted
 * values arrive as 0.
 */
using ParkingManager.DataModel.Enums;

namespace ParkingManagement.Shared.Requests.Spots;

/// <summary>
/// Full spot update (layout plus session fields).
/// </summary>
public class UpdateSpotRequest
{
    // Required core
    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.MaxLength(20)]
    public string SpotLabel { get; set; } = string.Empty;
    public SpotType Type { get; set; }
    public SpotStatus Status { get; set; }
    public double CanvasX { get; set; }
    public double CanvasY { get; set; }
    public double Width { get; set; }
    public double Height { get; set; }
    public double Rotation { get; set; }
    public bool IsEvCharging { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength(500)]
    public string? Notes { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength(200)]
    public string? OwnerName { get; set; }

    /// <summary>
    /// OwnerPhone is capped at 30 characters here, while StartSessionRequest allows 50 for the same
    /// field.
    /// </summary>
    [System.ComponentModel.DataAnnotations.MaxLength(30)]
    public string? OwnerPhone { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength(200)]
    public string? OwnerEmail { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength(20)]
    public string? LicensePlate { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength(100)]
    public string? CarModel { get; set; }

    /// <summary>
    /// ReservedFrom and ReservedTo are independent nullable values: either may be null, and no
    /// attribute ties their order.
    /// </summary>
    public DateTime? ReservedFrom { get; set; }
    public DateTime? ReservedTo { get; set; }

    public bool IsPaid { get; set; }
    public bool IsMonthly { get; set; }
}
