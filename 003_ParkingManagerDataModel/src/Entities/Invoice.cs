using ParkingManager.DataModel.Enums;

namespace ParkingManager.DataModel.Entities;

/// <summary>
/// Amounts are stored, not computed: Price, VatAmount and BaseAmount must be kept consistent by
/// whoever writes them.
/// </summary>
public class Invoice : Common.BaseEntity
{
    public InvoiceDirection Direction { get; set; } = InvoiceDirection.TenantToCustomer;
    public string InvoiceNumber { get; set; } = string.Empty;
    public Guid TenantId { get; set; }
    public Tenant Tenant { get; set; } = null!;
    public Guid? CustomerId { get; set; }
    public Customer? Customer { get; set; }
    public Guid? ServiceId { get; set; }
    public Service? Service { get; set; }
    public string ServiceName { get; set; } = string.Empty;
    /// <summary>
    /// True means Price is gross and VAT is backed out of it; false means VAT is added on top of
    /// the base.
    /// </summary>
    public bool IncludesVat { get; set; } = true;
    public decimal Price { get; set; }
    public decimal VatPercent { get; set; }
    public decimal VatAmount { get; set; }
    /// <summary>
    /// Example with VAT included: Price 117, VatPercent 17 gives BaseAmount 100 and VatAmount 17.
    /// </summary>
    public decimal BaseAmount { get; set; }
    public DateTime IssuedAt { get; set; }
    public DateTime? DueDate { get; set; }
    /// <summary>
    /// New invoices start as Unpaid.
    /// </summary>
    public InvoiceStatus Status { get; set; } = InvoiceStatus.Unpaid;
    public DateTime? PaidAt { get; set; }
    public string? Notes { get; set; }
    public string? FiscalNumber { get; set; }

    // Who created the invoice — denormalized so the name survives any future
    // naming format.
    public string? CreatedByName { get; set; }

    // Stamped the first time the invoice is mailed successfully. Set on
    // demand and by the monthly auto-send sweep. Shown on the invoice PDF.
    public DateTime? SentAt { get; set; }

    // Edit-audit fields, shown on the invoice PDF. Populated by the manual
    // edit endpoint; cleared whenever the invoice is reset to draft.
    public DateTime? LastEditedAt { get; set; }
    public string? LastEditedByName { get; set; }
    public string? LastEditSummary { get; set; }

    /// <summary>
    /// A per-item breakdown of the invoice total. Always populated on write:
    /// an invoice created without an explicit breakdown gets a single item
    /// mirroring its service. Line totals sum to Price once VAT is backed out.
    /// </summary>
    public ICollection<InvoiceItem> Items { get; set; } = new List<InvoiceItem>();

    /// <summary>
    /// Only the Paid status counts; PaidAt being set alone does not make this true.
    /// </summary>
    public bool IsPaid => Status == InvoiceStatus.Paid;
}
