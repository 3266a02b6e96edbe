using ParkingManager.DataModel.Entities;

namespace ParkingManager.DataModel.Interfaces;

/// <summary>
/// Customer data per tenant, with soft delete, restore and permanent delete.
/// </summary>
public interface ICustomerRepository : IRepository<Customer>
{
    /// <summary>Find a customer by normalised phone OR email within a tenant — used for dedup on save.</summary>
    Task<Customer?> GetByContactAsync(Guid tenantId, string? phone, string? email, CancellationToken ct = default);

    /// <summary>List soft-deleted customers for the recovery UI under Setări.</summary>
    Task<IEnumerable<Customer>> GetDeletedAsync(Guid tenantId, CancellationToken ct = default);

    /// <summary>Bring a soft-deleted customer back. Caller must have tenant context.</summary>
    Task RestoreAsync(Guid id, CancellationToken ct = default);

    /// <summary>Remove a soft-deleted customer permanently. Used by the
    /// "delete permanently" action in Setări → Date Clienți → Clienți
    /// Ştersi. Fails if the customer has historical sessions.</summary>
    Task PermanentDeleteAsync(Guid id, CancellationToken ct = default);
}
