namespace ParkingManager.DataModel.Entities;

/// <summary>
/// Root of tenancy. Blocking is tracked separately from subscription expiry, so an expired tenant
/// need not be blocked.
/// </summary>
public class Tenant : Common.BaseEntity
{
    public string Name { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string? PhoneNumber { get; set; }
    public string? Address { get; set; }
    public bool IsBlocked { get; set; }
    public string? BlockedReason { get; set; }
    public DateTime? BlockedAt { get; set; }
    public DateTime? SubscriptionExpiry { get; set; }
    /// <summary>
    /// Null means no amount is set, which is distinct from zero.
    /// </summary>
    public decimal? SubscriptionAmount { get; set; }
    /// <summary>
    /// Days counted after SubscriptionExpiry; zero means no grace period.
    /// </summary>
    public int GracePeriodExtensionDays { get; set; }      // Admin-granted grace (post-expiry); does NOT auto-restore service
    public bool AutoRenewLicense { get; set; }
    public bool AutoSendMonthlyInvoice { get; set; } // When true, the monthly recurring invoice is generated and emailed automatically
    public bool SendInvoiceByEmail { get; set; } // Tenant-level intent: derived at the top of every invoice-send flow (manual, monthly sweep, platform)
    public bool SendInvoiceInAttachment { get; set; } // Delivery choice: true -> PDF attached to the email; false -> downloadable Link embedded in the email body

    // Dedup stamps for the platform subscription-expiry emails — one per trigger,
    // like the monthly-invoice stamps, so the daily sweep never double-sends.
    public DateTime? ExpiryWarnEmailSentAt { get; set; }
    public DateTime? SubscriptionExpiredEmailSentAt { get; set; }
    public string? PrimaryAdminEmail { get; set; }     // Legacy single-admin email — kept for backward compat only; new code reads the UserTenants roster
    /// <summary>
    /// Left unchanged after a partial failure, so the sweep retries on its next run.
    /// </summary>
    public DateTime? LastMonthlyInvoiceSentAt { get; set; } // Date the latest auto-monthly invoice was emailed — stamped only on a fully successful run

    /// <summary>
    /// Default of zero; whether zero means none or unlimited is decided by the enforcing code.
    /// </summary>
    public int AndroidDeviceLimit { get; set; }

    // Navigation
    public ICollection<User> Users { get; set; } = new List<User>();
    public ICollection<UserTenant> UserTenants { get; set; } = new List<UserTenant>();
    public ICollection<ParkingFloor> Floors { get; set; } = new List<ParkingFloor>();
    public ICollection<PricingRule> PricingRules { get; set; } = new List<PricingRule>();
    public ICollection<AuditLog> AuditLogs { get; set; } = new List<AuditLog>();
    public ICollection<AndroidDevice> AndroidDevices { get; set; } = new List<AndroidDevice>();
}
