/*
 * Holds platform-wide settings as init-only properties: login lockout limits, user approval and
 * e-mail notification switches, token cleanup, per-action and per-screen permission flags for two
 * admin roles, and the platform's own company, bank and letterhead details. Any property not set
 * in an initializer keeps the default shown here, so an instance built with only a few values
 * still carries those defaults.
 */
using ParkingManager.DataModel.Enums;

namespace ParkingManagement.Shared.DTOs;

public class SystemSettingsDto
{
    /// <summary>
    /// Defaults of 3 attempts and a 10-minute lockout apply whenever these are not set at
    /// initialization.
    /// </summary>
    public int MaxLoginAttempts { get; init; } = 3;
    public int LockoutDurationMinutes { get; init; } = 10;

    public bool AutoUnlockEnabled { get; init; } = true;

    /// <summary>
    /// Has no initializer, so this is false unless supplied, unlike the e-mail switches below that
    /// default to true.
    /// </summary>
    public bool AutoApproveUsers { get; init; }
    public string? NewUserNotificationEmails { get; init; }
    public bool SendExpiryWarningEmail { get; init; } = true;
    public int SubscriptionExpiryWarningDays { get; init; } = 7;
    public bool SendLicenseExpiredEmail { get; init; } = true;
    public bool SendTenantBlockedEmail { get; init; } = true;
    public int TokenCleanupDaysOlderThan { get; init; } = 30;
    /// <summary>
    /// Has no initializer and so is false by default, which leaves cleanup off even though the
    /// 30-day threshold above is preset.
    /// </summary>
    public bool TokenCleanupEnabled { get; init; }

    /// <summary>
    /// None of the Admin action flags from here through AdminCanResetPassword has an initializer,
    /// so each is false unless set; their WebAdmin counterparts below default to true.
    /// </summary>
    public bool AdminCanManageTenantAccess { get; init; }
    public bool AdminCanExtendLicense { get; init; }
    public bool AdminCanEditInvoice { get; init; }
    public bool AdminCanSetInvoiceInProgress { get; init; }
    public bool AdminCanSetInvoicePaid { get; init; }
    public bool AdminCanDeleteInvoice { get; init; }
    public bool AdminCanAddService { get; init; }
    public bool AdminCanEditService { get; init; }
    public bool AdminCanDeleteService { get; init; }
    public bool AdminCanApproveUser { get; init; }
    public bool AdminCanRejectUser { get; init; }
    public bool AdminCanManageUserRights { get; init; }
    public bool AdminCanRemoveTenantUser { get; init; }
    public bool AdminCanPermanentDelete { get; init; }
    public bool AdminCanEmptyUsers { get; init; }
    public bool AdminCanEmptyTenants { get; init; }
    public bool AdminCanExtendBlacklist { get; init; }
    public bool AdminCanAddBlacklistDays { get; init; }
    public bool AdminCanBlockVehicle { get; init; }
    public bool AdminCanUnblockTenant { get; init; }
    public bool AdminCanRenewTenantLicense { get; init; }
    public bool AdminCanDeleteTenant { get; init; }
    public bool AdminCanResetPassword { get; init; }

    /// <summary>
    /// The platform identity and bank fields are all nullable with no defaults, so null stands for
    /// a value that was not supplied.
    /// </summary>
    public string? PlatformName { get; init; }
    public string? PlatformCity { get; init; }
    public string? PlatformAddress { get; init; }
    public string? PlatformPostalCode { get; init; }
    public string? PlatformCountry { get; init; }
    public string? PlatformPhone { get; init; }
    public string? PlatformEmail { get; init; }
    public string? PlatformWebsite { get; init; }
    public string? PlatformTaxId { get; init; }
    public string? PlatformVatNumber { get; init; }
    public string? PlatformBankName { get; init; }
    public string? PlatformBankAccountNumber { get; init; }
    public string? PlatformDirector { get; init; }
    /// <summary>
    /// Has no initializer, so it holds the enum's default member when unset.
    /// </summary>
    public InvoiceLetterheadMode LetterheadMode { get; init; }
    /// <summary>PNG/JPG kao data URL (sačuvano u bazi).</summary>
    public string? LetterheadImageDataUrl { get; init; }
    public string? FooterImageDataUrl { get; init; }

    /// <summary>
    /// Mirrors the Admin action flags above name for name, except reset password, which sits
    /// further down; each of these defaults to true.
    /// </summary>
    public bool WebAdminCanManageTenantAccess { get; init; } = true;
    public bool WebAdminCanExtendLicense { get; init; } = true;
    public bool WebAdminCanEditInvoice { get; init; } = true;
    public bool WebAdminCanSetInvoiceInProgress { get; init; } = true;
    public bool WebAdminCanSetInvoicePaid { get; init; } = true;
    public bool WebAdminCanDeleteInvoice { get; init; } = true;
    public bool WebAdminCanAddService { get; init; } = true;
    public bool WebAdminCanEditService { get; init; } = true;
    public bool WebAdminCanDeleteService { get; init; } = true;
    public bool WebAdminCanApproveUser { get; init; } = true;
    public bool WebAdminCanRejectUser { get; init; } = true;
    public bool WebAdminCanManageUserRights { get; init; } = true;
    public bool WebAdminCanRemoveTenantUser { get; init; } = true;
    public bool WebAdminCanPermanentDelete { get; init; } = true;
    public bool WebAdminCanEmptyUsers { get; init; } = true;
    public bool WebAdminCanEmptyTenants { get; init; } = true;
    public bool WebAdminCanExtendBlacklist { get; init; } = true;
    public bool WebAdminCanAddBlacklistDays { get; init; } = true;
    public bool WebAdminCanBlockVehicle { get; init; } = true;
    public bool WebAdminCanUnblockTenant { get; init; } = true;
    public bool WebAdminCanRenewTenantLicense { get; init; } = true;
    public bool WebAdminCanDeleteTenant { get; init; } = true;

    /// <summary>
    /// Screen and grid access flags default to true for both roles, unlike the Admin action flags.
    /// </summary>
    public bool WebAdminCanAccessInvoices { get; init; } = true;
    public bool WebAdminCanAccessServices { get; init; } = true;
    public bool WebAdminCanAccessActivityLog { get; init; } = true;
    public bool WebAdminCanAccessBlacklist { get; init; } = true;
    public bool WebAdminCanSeeTenantUsersGrid { get; init; } = true;
    public bool WebAdminCanSeeTenantInvoicesGrid { get; init; } = true;

    /// <summary>
    /// Same six access flags as the WebAdmin set, also defaulting to true.
    /// </summary>
    public bool AdminCanAccessInvoices { get; init; } = true;
    public bool AdminCanAccessServices { get; init; } = true;
    public bool AdminCanAccessActivityLog { get; init; } = true;
    public bool AdminCanAccessBlacklist { get; init; } = true;
    public bool AdminCanSeeTenantUsersGrid { get; init; } = true;
    public bool AdminCanSeeTenantInvoicesGrid { get; init; } = true;

    /// <summary>
    /// The reset-password flags for web admins and tenant admins default to true, while
    /// AdminCanResetPassword above defaults to false.
    /// </summary>
    public bool WebAdminCanResetPassword { get; init; } = true;
    public bool TenantAdminCanResetPassword { get; init; } = true;
}
