namespace ParkingManager.DataModel.Enums;

/// <summary>
/// Direction decides who issues the invoice and who receives it; the explicit numbers keep stored
/// rows stable.
/// </summary>
public enum InvoiceDirection
{
    /// <summary>Super Admin → Tenant. Owed amounts come from auto-renewal.
    /// Recipient is a Tenant.</summary>
    PlatformToTenant = 0,

    /// <summary>Tenant → Customer. Owed amounts are configurable per service.
    /// Recipient is a Customer.</summary>
    TenantToCustomer = 1
}
