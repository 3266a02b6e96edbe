using ParkingManager.DataModel.Enums;

namespace ParkingManager.DataModel.Entities;

/// <summary>
/// A TenantId of null marks a platform-wide service rather than one tenant's own.
/// </summary>
public class Service : Common.BaseEntity
{
    public Guid? TenantId { get; set; }
    public Tenant? Tenant { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Note { get; set; }
    public decimal Price { get; set; }
    public bool IncludesVat { get; set; } = true;
    public decimal VatPercent { get; set; }
    /// <summary>
    /// Stored rather than derived, so it must be rewritten whenever Price, IncludesVat or
    /// VatPercent change.
    /// </summary>
    public decimal BaseAmount { get; set; } // price without VAT

    public DiscountType DiscountType { get; set; } = DiscountType.None;
    public decimal DiscountValue { get; set; } = 0;

    /// <summary>
    /// Set when the service matches a pricing rule (hourly/daily/monthly).
    /// Changes to the synced rule field mirror here, and version bumps keep
    /// every tenant in sync. None = plain service.
    /// </summary>
    public PricingSyncField SyncedPricingField { get; set; } = PricingSyncField.None;

    /// <summary>
    /// Percent discounts round to 2 places and floor at 0. Example: 10 at 15% gives 8.50; a fixed
    /// 12 off 10 gives 0. Fixed discounts are not rounded.
    /// </summary>
    public decimal EffectivePrice
    {
        get
        {
            return DiscountType switch
            {
                DiscountType.Percent => Math.Max(0, Math.Round(Price - Price * DiscountValue / 100, 2)),
                DiscountType.Fixed => Math.Max(0, Price - DiscountValue),
                _ => Price,
            };
        }
    }
    public ICollection<Invoice> Invoices { get; set; } = new List<Invoice>();
}
