using ParkingManager.DataModel.Entities;
using ParkingManager.DataModel.Enums;

namespace ParkingManager.DataModel.Interfaces;

/// <summary>
/// Invoices for both directions; the direction decides the numbering space and which counters
/// include a row.
/// </summary>
public interface IInvoiceRepository : IRepository<Invoice>
{
    /// <summary>All invoices with their details loaded.</summary>
    Task<IEnumerable<Invoice>> GetAllWithDetailsAsync(CancellationToken ct = default);

    /// <summary>Full invoice with Items and Payments, plus a narrowed Tenant
    /// (Name, TaxId, Address only) so the preview / print path can build
    /// both the letterhead and the issuer block from one query.</summary>
    Task<Invoice?> GetWithDetailsAsync(Guid id, CancellationToken ct = default);

    /// <summary>
    /// Invoices for a tenant. When <paramref name="direction"/> is set,
    /// only that direction is returned — Super Admin views fetch
    /// PlatformToTenant for billing Tenants and per-tenant TenantToCustomer
    /// rows for the read-only invoice archive; the regular tenant-admin view
    /// fetches TenantToCustomer so issued customer invoices are displayed.
    /// Pass null for "both" (rare — used by the consolidated dashboards).
    /// </summary>
    Task<IEnumerable<Invoice>> GetByTenantAsync(
        Guid tenantId,
        InvoiceDirection? direction = null,
        CancellationToken ct = default);

    /// <summary>Allocate the next INV-NNNNNN in the per-(tenantId, direction)
    /// number space. tenantId is null for PlatformToTenant (Super Admin's own
    /// numbering); set for TenantToCustomer (the issuing tenant's numbering).
    /// NNNNNN is 6-digit zero-padded and reset per year in the current
    /// CultureInfo (Romanian), e.g. "INV-000001/01.2026".</summary>
    Task<string> GenerateInvoiceNumberAsync(Guid? tenantId, InvoiceDirection direction, CancellationToken ct = default);

    /// <summary>Count of invoices (PlatformToTenant direction — i.e. invoices
    /// the SuperAdmin issued to this tenant) with Status = Unpaid.
    /// </summary>
    Task<int> GetUnpaidCountForTenantAsync(Guid tenantId, CancellationToken ct = default);

    /// <summary>Count of invoices (TenantToCustomer direction — i.e. invoices
    /// this tenant issued to its customers) with Status = Unpaid.
    /// </summary>
    Task<int> GetUnpaidCountOwedToTenantAsync(Guid tenantId, CancellationToken ct = default);

    /// <summary>Super Admin's global counter: count of all Unpaid invoices on
    /// the PlatformToTenant direction (one platform invoice per tenant per
    /// cycle, so count of pending platform invoices = "tenants owing").
    /// </summary>
    Task<int> GetUnpaidCountAllTenantsAsync(CancellationToken ct = default);

    /// <summary>True if <paramref name="customerId"/> already has an invoice
    /// of <paramref name="direction"/> (tenant scope) issued inside the
    /// given month. Used by AutoRenewalService to skip double-issuing the
    /// monthly auto-renew invoice the same customer would otherwise
    /// receive twice when its plate appears in two tenant rows. Cancelled
    /// invoices are NOT counted (they shouldn't block a legitimate
    /// re-issue) — Unpaid / Paid both block.</summary>
    Task<bool> HasInvoiceInMonthAsync(
        Guid tenantId,
        Guid customerId,
        InvoiceDirection direction,
        int year,
        int month,
        CancellationToken ct = default);

    /// <summary>Trash + global-sweep helpers. Same pattern as Customer / Floor /
    /// Service repositories.</summary>
    Task<IEnumerable<Invoice>> GetDeletedAsync(CancellationToken ct = default);
    /// <summary>
    /// Restore and permanent delete work on soft-deleted invoices.
    /// </summary>
    Task RestoreAsync(Guid id, CancellationToken ct = default);
    Task PermanentDeleteAsync(Guid id, CancellationToken ct = default);
}
