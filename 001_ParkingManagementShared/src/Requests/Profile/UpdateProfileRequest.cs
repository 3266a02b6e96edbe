/*
 * Carries the company's contact, legal, tax and bank details, each of which may be null, plus a
 * currency code.
 */
namespace ParkingManagement.Shared.Requests.Profile;

/// <summary>The tenant's company profile as the client edits it.</summary>
public record UpdateProfileRequest
{
    public string? Address { get; init; }
    public string? City { get; init; }
    public string? PostalCode { get; init; }
    public string? Country { get; init; }
    public string? Phone { get; init; }
    public string? Email { get; init; }
    public string? Website { get; init; }
    public string? Director { get; init; }
    public string? TaxId { get; init; }
    public string? VatNumber { get; init; }
    public string? CourtAndNumber { get; init; }
    /// <summary>
    /// The only member with a default, so a request that leaves Currency unset sends "EUR" rather
    /// than null.
    /// </summary>
    public string Currency { get; init; } = "EUR";
    public string? BankName { get; init; }
    public string? BankAccountNumber { get; init; }
    public string? Notes { get; init; }
}
