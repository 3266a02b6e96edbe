using ParkingManager.DataModel.Enums;

namespace ParkingManager.DataModel.Entities;

/// <summary>
/// 1:1 with Tenant (keyed by TenantId, not synced — same pattern as TenantSettings).
/// The tenant's own business-identity data — the seller half of every invoice.
/// Phone/Email/Address also serve as the single shared contact/address pair
/// across the whole parking operation until a UI change introduces a second one.
/// </summary>
public class TenantProfile : Common.TenantEntity
{
    public string? City { get; set; }
    public string? Address { get; set; }
    public string? Website { get; set; }
    public string? TaxId { get; set; }
    public string? VatNumber { get; set; }
    public string? CourtAndNumber { get; set; }

    // Currency used for all amounts on this tenant's invoices.
    // Defaults to KM (Konvertibilna Marka).
    public string Currency { get; set; } = "KM";
    public string? Country { get; set; }
    public string? PostalCode { get; set; }
    public string? Phone { get; set; }
    public string? Email { get; set; }
    public string? Director { get; set; }
    public string? BankName { get; set; }
    public string? BankAccountNumber { get; set; }
    public string? Notes { get; set; }
    public bool UsesVat { get; set; } = true;
    /// <summary>
    /// Used only when UsesVat is true; default is 17 percent.
    /// </summary>
    public decimal DefaultVatPercent { get; set; } = 17m;
    public bool ShowSellerBoxOnInvoice { get; set; } = true;
    public InvoiceLetterheadMode LetterheadMode { get; set; } = InvoiceLetterheadMode.Predefined;
    public byte[]? LetterheadImage { get; set; }
    public string? LetterheadImageContentType { get; set; }
    public byte[]? FooterImage { get; set; }
    public string? FooterImageContentType { get; set; }

    // Navigation
    public Tenant Tenant { get; set; } = null!;
}
