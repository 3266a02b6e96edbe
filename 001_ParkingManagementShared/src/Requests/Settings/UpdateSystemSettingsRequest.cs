using ParkingManager.DataModel.Enums;

namespace ParkingManagement.Shared.Requests.Settings;

/// <summary>
/// Flat payload for the system settings page (system settings, function visibility per role and
/// platform/company data).
/// </summary>
public class UpdateSystemSettingsRequest
{
    // ── Sistemske postavke — Prijava (Login) ──
    public int MaxLoginAttempts { get; set; } = 3;
    /// <summary>
    /// Lockout settings only take effect together with MaxLoginAttempts; e.g. 3 failures lock the
    /// account for 10 minutes by default.
    /// </summary>
    public int LockoutDurationMinutes { get; set; } = 10;
    public bool AutoUnlockEnabled { get; set; } = true;

    // ── Sistemske postavke — Registracija korisnika ──
    public bool AutoApproveUsers { get; set; }
    /// <summary>
    /// Kept as one free-form string, so any list separator is interpreted by whoever consumes it.
    /// </summary>
    public string? NewUserNotificationEmails { get; set; }

    // ── Sistemske postavke — Upozorenja prije isteka ──
    public bool SendExpiryWarningEmail { get; set; } = true;
    /// <summary>
    /// Number of days before expiry at which the warning email is sent when SendExpiryWarningEmail
    /// is true.
    /// </summary>
    public int SubscriptionExpiryWarningDays { get; set; } = 7;
    public bool SendLicenseExpiredEmail { get; set; } = true;
    public bool SendTenantBlockedEmail { get; set; } = true;

    // ── Sistemske postavke — Baza podataka (održavanje) ──
    public bool TokenCleanupEnabled { get; set; }
    /// <summary>
    /// Only meaningful when TokenCleanupEnabled is true; default age threshold is 30 days.
    /// </summary>
    public int TokenCleanupDaysOlderThan { get; set; } = 30;

    // ══ Vidljivost funkcija — uloga Web Admin ══
    public bool WebAdminCanManageTenantAccess { get; set; }
    /// <summary>
    /// All Web Admin flags default to false except WebAdminCanResetPassword, so an absent field in
    /// the payload disables that function.
    /// </summary>
    public bool WebAdminCanExtendLicense { get; set; }
    public bool WebAdminCanEditInvoice { get; set; }
    public bool WebAdminCanSetInvoiceInProgress { get; set; }
    public bool WebAdminCanSetInvoicePaid { get; set; }
    public bool WebAdminCanDeleteInvoice { get; set; }
    public bool WebAdminCanAddService { get; set; }
    public bool WebAdminCanEditService { get; set; }
    public bool WebAdminCanDeleteService { get; set; }
    public bool WebAdminCanApproveUser { get; set; }
    public bool WebAdminCanRejectUser { get; set; }
    public bool WebAdminCanManageUserRights { get; set; }
    public bool WebAdminCanRemoveTenantUser { get; set; }
    public bool WebAdminCanPermanentDelete { get; set; }
    /// <summary>
    /// The only Web Admin flag defaulting to true; omitting it from the payload keeps password
    /// reset enabled.
    /// </summary>
    public bool WebAdminCanResetPassword { get; set; } = true;
    public bool WebAdminCanEmptyUsers { get; set; }
    public bool WebAdminCanEmptyTenants { get; set; }
    public bool WebAdminCanExtendBlacklist { get; set; }
    public bool WebAdminCanAddBlacklistDays { get; set; }
    public bool WebAdminCanBlockVehicle { get; set; }

    /// <summary>Web Admin: odblokiranje tenanta.</summary>
    public bool WebAdminCanUnblockTenant { get; set; }

    /// <summary>Web Admin: obnova licence tenanta.</summary>
    public bool WebAdminCanRenewTenantLicense { get; set; }

    /// <summary>Web Admin: obrisati tenanta.</summary>
    public bool WebAdminCanDeleteTenant { get; set; }

    /// <summary>Web Admin: pristup stranici Računi.</summary>
    public bool WebAdminCanAccessInvoices { get; set; }

    /// <summary>Web Admin: pristup stranici Usluge.</summary>
    public bool WebAdminCanAccessServices { get; set; }

    /// <summary>Web Admin: pristup stranici Dnevnik aktivnosti.</summary>
    public bool WebAdminCanAccessActivityLog { get; set; }

    /// <summary>Web Admin: pristup stranici Blacklist.</summary>
    public bool WebAdminCanAccessBlacklist { get; set; }

    /// <summary>Web Admin: vidi grid korisnika tenanta.</summary>
    public bool WebAdminCanSeeTenantUsersGrid { get; set; }

    /// <summary>Web Admin: vidi grid računa tenanta.</summary>
    public bool WebAdminCanSeeTenantInvoicesGrid { get; set; }

    // ══ Vidljivost funkcija — uloga Tenant Administrator ══
    public bool AdminCanManageTenantAccess { get; set; }
    /// <summary>
    /// Tenant Administrator flags mirror the Web Admin set one to one; keep both blocks aligned
    /// when adding a function.
    /// </summary>
    public bool AdminCanExtendLicense { get; set; }
    public bool AdminCanEditInvoice { get; set; }
    public bool AdminCanSetInvoiceInProgress { get; set; }
    public bool AdminCanSetInvoicePaid { get; set; }
    public bool AdminCanDeleteInvoice { get; set; }
    public bool AdminCanAddService { get; set; }
    public bool AdminCanEditService { get; set; }
    public bool AdminCanDeleteService { get; set; }
    public bool AdminCanApproveUser { get; set; }
    public bool AdminCanRejectUser { get; set; }
    public bool AdminCanManageUserRights { get; set; }
    public bool AdminCanRemoveTenantUser { get; set; }
    public bool AdminCanPermanentDelete { get; set; }
    public bool AdminCanResetPassword { get; set; }
    /// <summary>
    /// Exists alongside AdminCanResetPassword with a different default (true vs false); both are
    /// sent, so changing one does not change the other.
    /// </summary>
    public bool TenantAdminCanResetPassword { get; set; } = true;
    public bool AdminCanEmptyUsers { get; set; }
    public bool AdminCanEmptyTenants { get; set; }
    public bool AdminCanExtendBlacklist { get; set; }
    public bool AdminCanAddBlacklistDays { get; set; }
    public bool AdminCanBlockVehicle { get; set; }

    /// <summary>Tenant Admin: odblokiranje tenanta.</summary>
    public bool AdminCanUnblockTenant { get; set; }

    /// <summary>Tenant Admin: obnova licence tenanta.</summary>
    public bool AdminCanRenewTenantLicense { get; set; }

    /// <summary>Tenant Admin: obrisati tenanta.</summary>
    public bool AdminCanDeleteTenant { get; set; }

    /// <summary>Tenant Admin: pristup stranici Računi.</summary>
    public bool AdminCanAccessInvoices { get; set; }

    /// <summary>Tenant Admin: pristup stranici Usluge.</summary>
    public bool AdminCanAccessServices { get; set; }

    /// <summary>Tenant Admin: pristup stranici Dnevnik aktivnosti.</summary>
    public bool AdminCanAccessActivityLog { get; set; }

    /// <summary>Tenant Admin: pristup stranici Blacklist.</summary>
    public bool AdminCanAccessBlacklist { get; set; }

    /// <summary>Tenant Admin: vidi grid korisnika tenanta.</summary>
    public bool AdminCanSeeTenantUsersGrid { get; set; }

    /// <summary>Tenant Admin: vidi grid računa tenanta.</summary>
    public bool AdminCanSeeTenantInvoicesGrid { get; set; }

    // ══ Podaci platforme/firme ══
    public string? PlatformName { get; set; }
    /// <summary>
    /// Platform fields are all optional; null means no value was supplied.
    /// </summary>
    public string? PlatformCountry { get; set; }
    public string? PlatformCity { get; set; }
    public string? PlatformAddress { get; set; }
    public string? PlatformPostalCode { get; set; }
    public string? PlatformPhone { get; set; }
    public string? PlatformEmail { get; set; }
    public string? PlatformWebsite { get; set; }
    public string? PlatformTaxId { get; set; }
    public string? PlatformVatNumber { get; set; }
    public string? PlatformBankName { get; set; }
    public string? PlatformBankAccountNumber { get; set; }
    public string? PlatformDirector { get; set; }

    // ══ Zaglavlje ══
    public InvoiceLetterheadMode LetterheadMode { get; set; }

    /// <summary>Slika zaglavlja (base64).</summary>
    public string? LetterheadImageBase64 { get; set; }
    /// <summary>MIME content-type slike zaglavlja.</summary>
    public string? LetterheadImageContentType { get; set; }
    /// <summary>Remove-flag za sliku zaglavlja.</summary>
    public bool RemoveLetterheadImage { get; set; }

    // ══ Footer ══
    /// <summary>Slika footera (base64).</summary>
    public string? FooterImageBase64 { get; set; }
    /// <summary>MIME content-type footer slike.</summary>
    public string? FooterImageContentType { get; set; }
    /// <summary>Remove-flag za footer sliku.</summary>
    public bool RemoveFooterImage { get; set; }
}
