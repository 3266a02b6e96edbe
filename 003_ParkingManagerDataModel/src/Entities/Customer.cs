/*
 * Models a tenant's customer with contact details, a monthly start date and invoicing switches,
 * owning invoices and vehicles; each CustomerVehicle ties one plate and optional model to its
 * customer.
 */
namespace ParkingManager.DataModel.Entities;

public class Customer : Common.TenantEntity
{
    public string FullName { get; set; } = string.Empty;
    public string? Phone { get; set; }
    public string? Email { get; set; }
    public string? Notes { get; set; }
    public DateTime? MonthlyStartDate { get; set; }
    public string? Address { get; set; }
    public bool AutoInvoice { get; set; }
    public bool SendInvoiceByEmail { get; set; }

    // Navigation
    public Tenant Tenant { get; set; } = null!;
    public ICollection<Invoice> Invoices { get; set; } = new List<Invoice>();
    public ICollection<CustomerVehicle> Vehicles { get; set; } = new List<CustomerVehicle>();
}

/// <summary>
/// Based on BaseEntity, not TenantEntity, so a vehicle reaches its tenant only through Customer.
/// </summary>
public class CustomerVehicle : Common.BaseEntity
{
    public Guid CustomerId { get; set; }
    public string LicensePlate { get; set; } = string.Empty;
    public string? CarModel { get; set; }

    // Navigation
    public Customer Customer { get; set; } = null!;
}
