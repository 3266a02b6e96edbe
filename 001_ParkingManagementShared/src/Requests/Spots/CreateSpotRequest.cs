/*
 * Describes a new spot placed on a floor canvas. Only the label and floor id are required, while
 * position, size and rotation are plain doubles with no range checks.
 */
using ParkingManager.DataModel.Enums;

namespace ParkingManagement.Shared.Requests.Spots;

/// <summary>Creates a spot without a session.</summary>
public class CreateSpotRequest
{
    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.MaxLength(20)]
    public string SpotLabel { get; set; } = string.Empty;

    [System.ComponentModel.DataAnnotations.Required]
    public Guid FloorId { get; set; }

    public SpotType Type { get; set; }
    public double CanvasX { get; set; }
    public double CanvasY { get; set; }
    /// <summary>
    /// When the client leaves them out, Width and Height default to 80 by 50.
    /// </summary>
    public double Width { get; set; } = 80.0;

    public double Height { get; set; } = 50.0;
    public double Rotation { get; set; }
    public bool IsEvCharging { get; set; }

    [System.ComponentModel.DataAnnotations.MaxLength(500)]
    public string? Notes { get; set; }
}
