namespace ParkingManager.DataModel.Entities;

/// <summary>
/// One line of an invoice — a named slice of the total, with its own price and
/// VAT handling. Each item mirrors a <see cref="Service"/>, but the values are
/// stored snapshot-style: editing the service afterwards never rewrites history.
/// </summary>
public class InvoiceItem : Common.BaseEntity
{
    public Guid InvoiceId { get; set; }
    public Invoice Invoice { get; set; } = null!;

    // The service this item mirrors, when known. Denormalized name is the
    // source of truth for display and survives the service being deleted.
    public Guid? ServiceId { get; set; }
    public Service? Service { get; set; }

    public string Name { get; set; } = string.Empty;
    public decimal UnitPrice { get; set; }
    /// <summary>
    /// Fractional quantities are allowed because the type is decimal; the default is one unit.
    /// </summary>
    public decimal Quantity { get; set; } = 1;
    public bool IncludesVat { get; set; } = true;
    public decimal VatPercent { get; set; }

    // Backed-out figures — same semantics as the invoice-level fields.
    public decimal VatAmount { get; set; }
    /// <summary>
    /// Example with VAT not included: UnitPrice 50, Quantity 2, VatPercent 17 gives BaseAmount 100,
    /// VatAmount 17 and LineTotal 117.
    /// </summary>
    public decimal BaseAmount { get; set; }

    /// <summary>
    /// The line's contribution to the invoice Price: the gross amount when the
    /// item includes VAT, otherwise the pre-VAT amount with VAT added on top.
    /// </summary>
    public decimal LineTotal { get; set; }
}
