/*
 * Holds the same fields, defaults and validation limits as CreateServiceRequest, so a limit
 * changed in one needs the same change in the other to keep the create and update rules equal.
 */
using ParkingManager.DataModel.Enums;

namespace ParkingManagement.Shared.Requests.Services;

/// <summary>Updates a Service (fields overwritten).</summary>
public class UpdateServiceRequest
{
    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.MaxLength(200)]
    public string Name { get; set; } = string.Empty;

    [System.ComponentModel.DataAnnotations.MaxLength(1000)]
    public string? Note { get; set; }

    [System.ComponentModel.DataAnnotations.Range(0.01, double.MaxValue)]
    public decimal Price { get; set; }

    /// <summary>
    /// IncludesVat starts as true, so a payload that omits it sends true.
    /// </summary>
    public bool IncludesVat { get; set; } = true;

    /// <summary>
    /// The range is inclusive, so 0 and 100 pass while 100.5 fails.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Range(0, 100)]
    public decimal VatPercent { get; set; }

    public DiscountType DiscountType { get; set; }

    [System.ComponentModel.DataAnnotations.Range(0, double.MaxValue)]
    public decimal DiscountValue { get; set; }
}
