using ParkingManager.DataModel.Entities;
using ParkingManager.DataModel.Enums;

namespace ParkingManager.DataModel.Interfaces;

/// <summary>
/// Repeating invoice lines per tenant and direction.
/// </summary>
public interface IRecurringInvoiceItemRepository : IRepository<RecurringInvoiceItem>
{
    /// <summary>
    /// direction is required here, so each call reads only one billing side.
    /// </summary>
    Task<IEnumerable<RecurringInvoiceItem>> GetByTenantAsync(Guid tenantId, InvoiceDirection direction, CancellationToken ct = default);

    /// <summary>Active items for a customer — used by the session billing
    /// flow to decide whether to surface the GenerateMonthlyInvoice prompt.</summary>
    Task<IEnumerable<RecurringInvoiceItem>> GetActiveByCustomerAsync(Guid tenantId, Guid customerId, CancellationToken ct = default);

    /// <summary>Active recurring items that reference a specific service.
    /// Used by the service editor to warn the user before editing prices
    /// that would silently diverge from committed recurring lines. Bypasses
    /// the tenant query filter so Super Admin can compute the global impact
    /// of its own Service edit (e.g. price change cascading to many tenants).</summary>
    Task<IEnumerable<RecurringInvoiceItem>> GetActiveConsumersOfServiceAsync(Guid serviceId, CancellationToken ct = default);
}
