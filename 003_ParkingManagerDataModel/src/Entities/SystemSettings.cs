/*
 * Gathers platform-wide settings in a single entity: account approval and token cleanup switches,
 * per-action permission flags for parking-app Admins and for WebAdmin, tab and grid visibility
 * flags, the platform's own invoice-issuer details and letterhead images, login lockout limits and
 * email notification toggles. A fresh row has every Admin action flag off and every WebAdmin flag,
 * Admin visibility flag and the two trailing password reset flags on.
 */
using ParkingManager.DataModel.Enums;

namespace ParkingManager.DataModel.Entities;

public class SystemSettings : Common.BaseEntity
{
    // --- Account approval ---
    public bool AutoApproveUsers { get; set; } = false;
    public string? NewUserNotificationEmails { get; set; }
    /// <summary>
    /// This switch starts off; its age limit is TokenCleanupDaysOlderThan in the housekeeping
    /// group, default 30 days.
    /// </summary>
    public bool TokenCleanupEnabled { get; set; } = false;
    /// <summary>
    /// This run of AdminCan action gates, down to AdminCanResetPassword, has a WebAdminCan twin for
    /// each one further down.
    /// </summary>
    public bool AdminCanManageTenantAccess { get; set; } = false;
    public bool AdminCanExtendLicense { get; set; } = false;
    public bool AdminCanEditInvoice { get; set; } = false;
    public bool AdminCanSetInvoiceInProgress { get; set; } = false;
    public bool AdminCanSetInvoicePaid { get; set; } = false;
    public bool AdminCanDeleteInvoice { get; set; } = false;
    public bool AdminCanAddService { get; set; } = false;
    public bool AdminCanEditService { get; set; } = false;
    public bool AdminCanDeleteService { get; set; } = false;
    public bool AdminCanApproveUser { get; set; } = false;
    public bool AdminCanRejectUser { get; set; } = false;
    public bool AdminCanManageUserRights { get; set; } = false;
    public bool AdminCanRemoveTenantUser { get; set; } = false;
    public bool AdminCanPermanentDelete { get; set; } = false;
    public bool AdminCanEmptyUsers { get; set; } = false;
    public bool AdminCanEmptyTenants { get; set; } = false;
    public bool AdminCanExtendBlacklist { get; set; } = false;
    public bool AdminCanAddBlacklistDays { get; set; } = false;
    public bool AdminCanBlockVehicle { get; set; } = false;
    public bool AdminCanUnblockTenant { get; set; } = false;
    public bool AdminCanRenewTenantLicense { get; set; } = false;
    public bool AdminCanDeleteTenant { get; set; } = false;
    public bool AdminCanResetPassword { get; set; } = false;

    // --- Platform invoice issuer (every tenant's invoices cite this) ---
    public string? PlatformName { get; set; }
    /// <summary>
    /// All issuer fields are nullable strings, so a new row carries no issuer identity until they
    /// are filled in.
    /// </summary>
    public string? PlatformCity { get; set; }
    public string? PlatformAddress { get; set; }
    public string? PlatformPostalCode { get; set; }
    public string? PlatformCountry { get; set; }
    public string? PlatformPhone { get; set; }
    public string? PlatformEmail { get; set; }
    public string? PlatformWebsite { get; set; }
    public string? PlatformTaxId { get; set; }
    public string? PlatformVatNumber { get; set; }
    public string? PlatformBankName { get; set; }
    public string? PlatformBankAccountNumber { get; set; }
    public string? PlatformDirector { get; set; }
    /// <summary>
    /// Defaults to Predefined; the letterhead and footer images below are nullable, so a new row
    /// stores neither.
    /// </summary>
    public InvoiceLetterheadMode LetterheadMode { get; set; } = InvoiceLetterheadMode.Predefined;
    /// <summary>
    /// Image bytes and their content type live in separate properties; write them together so the
    /// stored type describes the stored bytes.
    /// </summary>
    public byte[]? LetterheadImage { get; set; }
    public string? LetterheadImageContentType { get; set; }
    /// <summary>
    /// Same pairing as the letterhead: footer bytes with FooterImageContentType.
    /// </summary>
    public byte[]? FooterImage { get; set; }
    public string? FooterImageContentType { get; set; }

    // --- Login security (how many password tries before an account locks) ---
    public int MaxLoginAttempts { get; set; } = 3;
    /// <summary>
    /// Works with MaxLoginAttempts above: with the defaults, three failed tries lead to a
    /// ten-minute lock.
    /// </summary>
    public int LockoutDurationMinutes { get; set; } = 10;
    public bool AutoUnlockEnabled { get; set; } = true;

    // --- Notification toggles (the master on/off for each platform email) ---
    public bool SendExpiryWarningEmail { get; set; } = true;
    /// <summary>
    /// Warning lead time in days for the expiry email, default 7; separate from
    /// TenantSettings.ExpiryWarnDays and ExpiryAlertDays, which default to 5 and 10.
    /// </summary>
    public int SubscriptionExpiryWarningDays { get; set; } = 7;
    public bool SendLicenseExpiredEmail { get; set; } = true;
    public bool SendTenantBlockedEmail { get; set; } = true;

    // --- Token housekeeping ---
    /// <summary>Expired/revoked session rows older than this are deleted by the daily sweep.</summary>
    public int TokenCleanupDaysOlderThan { get; set; } = 30;

    // --- WebAdmin permission flags ---
    public bool WebAdminCanManageTenantAccess { get; set; } = true;
    public bool WebAdminCanExtendLicense { get; set; } = true;
    public bool WebAdminCanEditInvoice { get; set; } = true;
    public bool WebAdminCanSetInvoiceInProgress { get; set; } = true;
    public bool WebAdminCanSetInvoicePaid { get; set; } = true;
    public bool WebAdminCanDeleteInvoice { get; set; } = true;
    public bool WebAdminCanAddService { get; set; } = true;
    public bool WebAdminCanEditService { get; set; } = true;
    public bool WebAdminCanDeleteService { get; set; } = true;
    public bool WebAdminCanApproveUser { get; set; } = true;
    public bool WebAdminCanRejectUser { get; set; } = true;
    public bool WebAdminCanManageUserRights { get; set; } = true;
    public bool WebAdminCanRemoveTenantUser { get; set; } = true;
    public bool WebAdminCanPermanentDelete { get; set; } = true;
    public bool WebAdminCanEmptyUsers { get; set; } = true;
    public bool WebAdminCanEmptyTenants { get; set; } = true;
    public bool WebAdminCanExtendBlacklist { get; set; } = true;
    public bool WebAdminCanAddBlacklistDays { get; set; } = true;
    public bool WebAdminCanBlockVehicle { get; set; } = true;
    public bool WebAdminCanUnblockTenant { get; set; } = true;
    public bool WebAdminCanRenewTenantLicense { get; set; } = true;
    public bool WebAdminCanDeleteTenant { get; set; } = true;

    // --- Tenant-Admin page/data visibility (these 6 aren't action gates — they control whole tabs/grids) ---
    public bool WebAdminCanAccessInvoices { get; set; } = true;
    public bool WebAdminCanAccessServices { get; set; } = true;
    public bool WebAdminCanAccessActivityLog { get; set; } = true;
    public bool WebAdminCanAccessBlacklist { get; set; } = true;
    public bool WebAdminCanSeeTenantUsersGrid { get; set; } = true;
    public bool WebAdminCanSeeTenantInvoicesGrid { get; set; } = true;

    // --- Parking-app Admins (a user with UserRights.IsAdmin) ---
    public bool AdminCanAccessInvoices { get; set; } = true;
    public bool AdminCanAccessServices { get; set; } = true;
    public bool AdminCanAccessActivityLog { get; set; } = true;
    public bool AdminCanAccessBlacklist { get; set; } = true;
    public bool AdminCanSeeTenantUsersGrid { get; set; } = true;
    public bool AdminCanSeeTenantInvoicesGrid { get; set; } = true;

    // --- Password reset ---
    public bool WebAdminCanResetPassword { get; set; } = true;
    /// <summary>
    /// Tenant admins get their own reset flag, apart from AdminCanResetPassword near the top, which
    /// starts false.
    /// </summary>
    public bool TenantAdminCanResetPassword { get; set; } = true;
}
