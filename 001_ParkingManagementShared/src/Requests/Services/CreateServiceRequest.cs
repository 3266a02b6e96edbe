/*
 * Carries the fields for a new service. The data-annotation limits below take effect only when
 * validation runs on the request, and UpdateServiceRequest repeats the same fields and limits.
 */
using ParkingManager.DataModel.Enums;

namespace ParkingManagement.Shared.Requests.Services;

/// <summary>Creates a Service.</summary>
public class CreateServiceRequest
{
    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.MaxLength(200)]
    public string Name { get; set; } = string.Empty;

    [System.ComponentModel.DataAnnotations.MaxLength(1000)]
    public string? Note { get; set; }

    /// <summary>
    /// A zero price fails validation; the smallest accepted price is 0.01.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Range(0.01, double.MaxValue)]
    public decimal Price { get; set; }

    public bool IncludesVat { get; set; } = true;

    [System.ComponentModel.DataAnnotations.Range(0, 100)]
    public decimal VatPercent { get; set; }

    public DiscountType DiscountType { get; set; }

    [System.ComponentModel.DataAnnotations.Range(0, double.MaxValue)]
    public decimal DiscountValue { get; set; }
}
