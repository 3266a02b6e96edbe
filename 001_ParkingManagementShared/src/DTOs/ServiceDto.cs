/*
 * Describes one service, optionally tied to a tenant, with its price, VAT and discount settings,
 * and computes the discounted price each time it is read.
 */
using ParkingManager.DataModel.Enums;

namespace ParkingManagement.Shared.DTOs;

public record ServiceDto
{
    public Guid Id { get; init; }
    public Guid? TenantId { get; init; }
    public string Name { get; init; } = string.Empty;
    public string? Note { get; init; }
    public bool IncludesVat { get; init; }
    public decimal Price { get; init; }
    public decimal VatPercent { get; init; }
    public decimal BaseAmount { get; init; }
    public DiscountType DiscountType { get; init; } = DiscountType.None;
    /// <summary>
    /// Read as a percent when DiscountType is Percent: 10.00 at 15 gives 8.50, rounded to two
    /// places with ties to even; any other non-None type subtracts it as an amount, floored at 0.
    /// </summary>
    public decimal DiscountValue { get; init; }
    public PricingSyncField SyncedPricingField { get; init; } = PricingSyncField.None;
    public DateTime CreatedAt { get; init; }

    /// <summary>Cijena nakon popusta (ne ide ispod 0).</summary>
    public decimal EffectivePrice => DiscountType == DiscountType.None
        ? Price
        : DiscountType == DiscountType.Percent
            ? Math.Max(0m, Math.Round(Price - (Price * DiscountValue / 100m), 2, MidpointRounding.ToEven))
            : Math.Max(0m, Price - DiscountValue);
}
