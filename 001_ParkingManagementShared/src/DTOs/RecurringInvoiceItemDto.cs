/*
 * Init-only data record for one recurring invoice line: direction, tenant, an optional customer, a
 * service with its price and VAT settings copied in, a quantity and an active flag.
 */
using ParkingManager.DataModel.Enums;

namespace ParkingManagement.Shared.DTOs;

public record RecurringInvoiceItemDto
{
    public Guid Id { get; init; }
    public InvoiceDirection Direction { get; init; }
    public Guid TenantId { get; init; }
    public Guid? CustomerId { get; init; }
    public string? CustomerName { get; init; }
    public Guid ServiceId { get; init; }
    /// <summary>
    /// Defaults to an empty string, so it is non-null unless set to null.
    /// </summary>
    public string ServiceName { get; init; } = string.Empty;
    public decimal ServicePrice { get; init; }
    public bool ServiceIncludesVat { get; init; }
    public decimal ServiceVatPercent { get; init; }
    public bool IsActive { get; init; }
    public decimal Quantity { get; init; }
}
