/*
 * Holds a tenant's company, contact and bank details plus invoicing and letterhead preferences,
 * with letterhead fields shaped like those in SystemSettingsDto.
 */
using ParkingManager.DataModel.Enums;

namespace ParkingManagement.Shared.DTOs;

public class TenantProfileDto
{
    public string TenantName { get; init; } = string.Empty;
    public string? City { get; init; }
    public string? Address { get; init; }
    public string? Website { get; init; }
    public string? TaxId { get; init; }
    public string? VatNumber { get; init; }
    public string? CourtAndNumber { get; init; }
    public string? Country { get; init; }
    public string? PostalCode { get; init; }
    public string? Phone { get; init; }
    public string? Email { get; init; }
    public string? Director { get; init; }
    public string? BankName { get; init; }
    public string? BankAccountNumber { get; init; }
    /// <summary>
    /// An instance without these values falls back to currency "KM", VAT enabled at 17 percent and
    /// the seller box shown; the other optional text fields stay null.
    /// </summary>
    public string Currency { get; init; } = "KM";
    public bool UsesVat { get; init; } = true;
    public decimal DefaultVatPercent { get; init; } = 17m;
    public bool ShowSellerBoxOnInvoice { get; init; } = true;
    public string? Notes { get; init; }
    public InvoiceLetterheadMode LetterheadMode { get; init; }
    public string? LetterheadImageDataUrl { get; init; }
    public string? FooterImageDataUrl { get; init; }
}
