/*
 * Carries a tenant's contact, block and subscription state, and derives expiry and remaining grace
 * days from the current UTC time each time they are read.
 */
namespace ParkingManagement.Shared.DTOs;

public record TenantDto
{
    public Guid Id { get; init; }
    public string Name { get; init; } = string.Empty;
    public string Email { get; init; } = string.Empty;
    public string? PhoneNumber { get; init; }
    public string? Address { get; init; }
    public bool IsBlocked { get; init; }
    public string? BlockedReason { get; init; }
    public DateTime? BlockedAt { get; init; }
    public DateTime? SubscriptionExpiry { get; init; }
    public decimal? SubscriptionAmount { get; init; }
    public int GracePeriodExtensionDays { get; init; }
    public bool AutoRenewLicense { get; init; }

    public bool AutoSendMonthlyInvoice { get; init; }

    public bool SendInvoiceByEmail { get; init; }

    public bool SendInvoiceInAttachment { get; init; }

    public bool IsSubscriptionExpired => SubscriptionExpiry.HasValue && SubscriptionExpiry.Value < DateTime.UtcNow;
    public int? LicenseDaysRemaining
    {
        get
        {
            if (!SubscriptionExpiry.HasValue || IsBlocked) return null;
            var exp = SubscriptionExpiry.Value.Date;
            var graceEnd = exp.AddDays(10 + GracePeriodExtensionDays);
            // Returns null while the expiry date is still after today. From the expiry day on, it
            // counts down to expiry plus 10 plus the extension: expired 3 days ago with 2 extra
            // days gives 9, and the count turns negative once that point passes.
            if (exp > DateTime.UtcNow.Date) return null;
            return (int)(graceEnd - DateTime.UtcNow.Date).TotalDays;
        }
    }

    public DateTime CreatedAt { get; init; }
}
