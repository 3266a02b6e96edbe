/*
 * Fills the form from two sources and saves it to two places. The constructor fills the machine
 * options from LocalAppConfig and the server options from the session's settings, the config's
 * cache or defaults. On Loaded, a fresh GetSettingsAsync result replaces the server options and is
 * stored in SessionContext. Saving parses every numeric field, then writes and saves the local
 * config, then sends an UpdateSettingsRequest. Only when the server accepts it does the window
 * reload the settings into the session, log SettingsChanged and return true, so a refused update
 * still leaves the local changes saved.
 */
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using ParkingManagement.Shared.DTOs;
using ParkingManagement.Shared.Requests.Settings;
using ParkingManager.DataModel.Enums;
using ParkingManager.Services;

namespace ParkingManager.Windows;

/// <summary>
/// Settings: this computer's own (LocalAppConfig) and the tenant's on the server. On save the
/// fresh server settings are put in the session, where the main window reads them.
/// </summary>
public partial class PostavkeWindow : Window
{
    /// <summary>
    /// The one shared ApiService, used both to read the tenant settings on Loaded and after a save,
    /// and to send the update.
    /// </summary>
    private readonly ApiService _api = ApiService.Instance;

    public PostavkeWindow()
    {
        InitializeComponent();
        FillLocal(LocalAppConfig.Instance);
        // The cached settings fill the form until the server's arrive in Loaded.
        FillServer(SessionContext.Current.Settings ?? LocalAppConfig.Instance.SettingsCache ?? new TenantSettingsDto());
        // When GetSettingsAsync gives null, the form keeps the cached values and the session keeps
        // its settings. When it gives settings, FillServer rewrites every server field, including
        // any the user already edited before the reply arrived.
        Loaded += async (_, _) =>
        {
            var settings = await _api.GetSettingsAsync();
            if (settings is not null)
            {
                SessionContext.Current.Settings = settings;
                FillServer(settings);
            }
        };
    }

    /// <summary>
    /// Only the options kept on this computer. Numbers are written with plain ToString, which
    /// Number parses back on save.
    /// </summary>
    private void FillLocal(LocalAppConfig config)
    {
        ChkShowTodayRevenue.IsChecked = config.ShowTodayRevenue;
        ChkAutoRefreshTimer.IsChecked = config.AutoRefreshTimerEnabled;
        TxtAutoRefreshSeconds.Text = config.AutoRefreshIntervalSeconds.ToString();
        TxtLockTimeout.Text = config.LockTimeoutMinutes.ToString();
        ChkQuickParkFromGarage.IsChecked = config.QuickParkFromGarage;
        ChkDisableMonthlyPrintPopup.IsChecked = config.DisableMonthlyPrintPopup;
        ChkToast.IsChecked = config.ToastNotificationsEnabled;
        try { CmbPrinter.ItemsSource = PrinterSettings.InstalledPrinters.Cast<string>().ToList(); }
        catch { /* no print spooler: the name can still be typed */ }
        // The saved name is set after the printer list, so it still shows when the list could not
        // be filled.
        CmbPrinter.Text = config.ThermalPrinterName;
        ChkPrintEntryTicket.IsChecked = config.PrintEntryTicket;
        ChkBackup.IsChecked = config.BackupEnabled;
        TxtBackupDays.Text = config.BackupRetentionDays.ToString();
        ChkAutoUpdateOnClose.IsChecked = config.AutoUpdateOnClose;
    }

    /// <summary>
    /// Mirrors the request built in Sacuvaj_Click field for field, so a setting added here must be
    /// added there too or it will show but never be saved.
    /// </summary>
    private void FillServer(TenantSettingsDto settings)
    {
        TxtTheme.Text = settings.Theme;
        ChkAutoRefresh.IsChecked = settings.AutoRefresh;
        ChkFullscreen.IsChecked = settings.IsFullscreen;
        ChkWindowCentered.IsChecked = settings.WindowCentered;
        ChkDiscount.IsChecked = settings.DiscountEnabled;
        TxtFreeMinutes.Text = settings.FreeMinutes.ToString();
        ChkNightHours.IsChecked = settings.NightHoursEnabled;
        ChkAllowNightHoursEditing.IsChecked = settings.AllowNightHoursEditing;
        ChkBlockMonthlyRelease.IsChecked = settings.BlockMonthlyRelease;
        TxtExpiryWarnDays.Text = settings.ExpiryWarnDays.ToString();
        TxtExpiryAlertDays.Text = settings.ExpiryAlertDays.ToString();
        ChkLongParking.IsChecked = settings.LongParkingWarningEnabled;
        TxtLongParkingHours.Text = settings.LongParkingWarningHours.ToString();
        ChkAllowPermanentDelete.IsChecked = settings.AllowTenantAdminPermanentDelete;
        ChkAllowPermanentDeleteParking.IsChecked = settings.AllowTenantAdminPermanentDeleteParking;
        TxtTimeZone.Text = settings.TimeZoneId;
        TxtShift1Name.Text = settings.Shift1Name;
        TxtShift1Hour.Text = settings.Shift1StartHour.ToString();
        TxtShift2Name.Text = settings.Shift2Name;
        TxtShift2Hour.Text = settings.Shift2StartHour.ToString();
        TxtShift3Name.Text = settings.Shift3Name;
        TxtShift3Hour.Text = settings.Shift3StartHour.ToString();
    }

    /// <summary>
    /// int.Parse after trimming: " 15 " gives 15, while "", "1.5" or "abc" throw FormatException,
    /// and a value past int's range throws OverflowException. Sacuvaj_Click catches both. No range
    /// is checked, so "-3" passes as -3.
    /// </summary>
    private static int Number(TextBox box) => int.Parse(box.Text.Trim());

    /// <summary>
    /// The order matters: all parsing first, then the local config, then the server. A failed
    /// server update therefore never undoes the local save.
    /// </summary>
    private async void Sacuvaj_Click(object sender, RoutedEventArgs e)
    {
        // Every number is read before anything is changed, so a bad field saves nothing.
        int refreshSeconds, lockMinutes, backupDays;
        UpdateSettingsRequest request;
        try
        {
            refreshSeconds = Number(TxtAutoRefreshSeconds);
            lockMinutes = Number(TxtLockTimeout);
            backupDays = Number(TxtBackupDays);
            // The request is built inside the try as well, so its eight numeric fields are checked
            // before anything is written. A blank time zone is sent as null; all other texts are
            // sent trimmed.
            request = new UpdateSettingsRequest
            {
                Theme = TxtTheme.Text.Trim(),
                AutoRefresh = ChkAutoRefresh.IsChecked == true,
                IsFullscreen = ChkFullscreen.IsChecked == true,
                WindowCentered = ChkWindowCentered.IsChecked == true,
                DiscountEnabled = ChkDiscount.IsChecked == true,
                FreeMinutes = Number(TxtFreeMinutes),
                NightHoursEnabled = ChkNightHours.IsChecked == true,
                AllowNightHoursEditing = ChkAllowNightHoursEditing.IsChecked == true,
                BlockMonthlyRelease = ChkBlockMonthlyRelease.IsChecked == true,
                ExpiryWarnDays = Number(TxtExpiryWarnDays),
                ExpiryAlertDays = Number(TxtExpiryAlertDays),
                LongParkingWarningEnabled = ChkLongParking.IsChecked == true,
                LongParkingWarningHours = Number(TxtLongParkingHours),
                AllowTenantAdminPermanentDelete = ChkAllowPermanentDelete.IsChecked == true,
                AllowTenantAdminPermanentDeleteParking = ChkAllowPermanentDeleteParking.IsChecked == true,
                TimeZoneId = string.IsNullOrWhiteSpace(TxtTimeZone.Text) ? null : TxtTimeZone.Text.Trim(),
                Shift1Name = TxtShift1Name.Text.Trim(),
                Shift1StartHour = Number(TxtShift1Hour),
                Shift2Name = TxtShift2Name.Text.Trim(),
                Shift2StartHour = Number(TxtShift2Hour),
                Shift3Name = TxtShift3Name.Text.Trim(),
                Shift3StartHour = Number(TxtShift3Hour)
            };
        }
        catch (Exception ex) when (ex is FormatException or OverflowException)
        {
            // Returning here leaves both LocalAppConfig and the server untouched and keeps the
            // window open with the user's input.
            MessageDialog.ShowWarning(this, Title, "Brojčana polja moraju sadržavati cijele brojeve.");
            return;
        }

        // The shared config instance is changed in place and only written out by Save. It is saved
        // before the server call, which the warning on a failed server save relies on.
        var config = LocalAppConfig.Instance;
        config.ShowTodayRevenue = ChkShowTodayRevenue.IsChecked == true;
        config.AutoRefreshTimerEnabled = ChkAutoRefreshTimer.IsChecked == true;
        config.AutoRefreshIntervalSeconds = refreshSeconds;
        config.LockTimeoutMinutes = lockMinutes;
        config.QuickParkFromGarage = ChkQuickParkFromGarage.IsChecked == true;
        config.DisableMonthlyPrintPopup = ChkDisableMonthlyPrintPopup.IsChecked == true;
        config.ToastNotificationsEnabled = ChkToast.IsChecked == true;
        config.ThermalPrinterName = CmbPrinter.Text.Trim();
        config.PrintEntryTicket = ChkPrintEntryTicket.IsChecked == true;
        config.BackupEnabled = ChkBackup.IsChecked == true;
        config.BackupRetentionDays = backupDays;
        config.AutoUpdateOnClose = ChkAutoUpdateOnClose.IsChecked == true;
        config.Save();

        // Disabled while the request runs so a second click cannot send the update twice.
        BtnSacuvaj.IsEnabled = false;
        // The finally turns the button back on whether the update succeeds, is refused or throws.
        try
        {
            // A false result keeps the window open so the user can try again. The local settings
            // stay saved.
            if (!await _api.UpdateSettingsAsync(request))
            {
                MessageDialog.ShowWarning(this, Title, "Postavke na serveru nisu sačuvane. Postavke ovog računara jesu.");
                return;
            }
            // Settings are read back so the session holds what the server stored. If that read
            // gives null, the session keeps the settings it had before.
            SessionContext.Current.Settings = await _api.GetSettingsAsync() ?? SessionContext.Current.Settings;
            // The entity id is the tenant id, or an empty string when the session has no tenant.
            LocalAuditService.Log(AuditAction.SettingsChanged, "TenantSettings",
                SessionContext.Current.TenantId?.ToString() ?? string.Empty, $"User: {SessionContext.Current.UserName}");
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }
        finally { BtnSacuvaj.IsEnabled = true; }
    }

    private void ProbnaStampa_Click(object sender, RoutedEventArgs e)
    {
        // Prints to the name currently in the box, even if it is not saved yet. Any exception from
        // printing is shown as a message rather than passed on.
        try { ThermalTicketService.PrintTestPage(CmbPrinter.Text.Trim()); }
        catch (Exception ex) { MessageDialog.ShowError(this, Title, ex.Message); }
    }
}
