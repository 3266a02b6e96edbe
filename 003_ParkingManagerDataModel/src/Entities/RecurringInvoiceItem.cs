using ParkingManager.DataModel.Enums;

namespace ParkingManager.DataModel.Entities;

/// <summary>
/// A (customer, service) line on the monthly recurring charge. Each monthly run
/// (manual or auto-invoice) rolls these lines up into one invoice per customer.
/// Only rows with IsActive = true are billed each month.
/// </summary>
public class RecurringInvoiceItem : Common.BaseEntity
{
    /// <summary>
    /// Defaults to tenant-to-customer, matching Invoice.
    /// </summary>
    public InvoiceDirection Direction { get; set; } = InvoiceDirection.TenantToCustomer;
    public Guid TenantId { get; set; }
    public Tenant Tenant { get; set; } = null!;
    /// <summary>
    /// Nullable, so a line can exist without a customer.
    /// </summary>
    public Guid? CustomerId { get; set; }
    public Customer? Customer { get; set; }
    /// <summary>
    /// Unlike the invoice link, the service is required here, because the monthly price comes from
    /// it.
    /// </summary>
    public Guid ServiceId { get; set; }
    public Service Service { get; set; } = null!;
    public bool IsActive { get; set; } = true;

    // How many of the service are billed each month. Factored directly into
    // the monthly line cost (Price × Quantity feeds the VAT breakdown and
    // the recurring invoice's total), so changes propagate to the next run.
    public decimal Quantity { get; set; } = 1;
}
