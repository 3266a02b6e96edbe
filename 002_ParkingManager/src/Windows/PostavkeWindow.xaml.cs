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
    private readonly ApiService _api = ApiService.Instance;

    public PostavkeWindow()
    {
        InitializeComponent();
        FillLocal(LocalAppConfig.Instance);
        // The cached settings fill the form until the server's arrive in Loaded.
        FillServer(SessionContext.Current.Settings ?? LocalAppConfig.Instance.SettingsCache ?? new TenantSettingsDto());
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

    private void FillLocal(LocalAppConfig c)
    {
        ChkShowTodayRevenue.IsChecked = c.ShowTodayRevenue;
        ChkAutoRefreshTimer.IsChecked = c.AutoRefreshTimerEnabled;
        TxtAutoRefreshSeconds.Text = c.AutoRefreshIntervalSeconds.ToString();
        TxtLockTimeout.Text = c.LockTimeoutMinutes.ToString();
        ChkQuickParkFromGarage.IsChecked = c.QuickParkFromGarage;
        ChkDisableMonthlyPrintPopup.IsChecked = c.DisableMonthlyPrintPopup;
        ChkToast.IsChecked = c.ToastNotificationsEnabled;
        try { CmbPrinter.ItemsSource = PrinterSettings.InstalledPrinters.Cast<string>().ToList(); }
        catch { /* no print spooler: the name can still be typed */ }
        CmbPrinter.Text = c.ThermalPrinterName;
        ChkPrintEntryTicket.IsChecked = c.PrintEntryTicket;
        ChkBackup.IsChecked = c.BackupEnabled;
        TxtBackupDays.Text = c.BackupRetentionDays.ToString();
        ChkAutoUpdateOnClose.IsChecked = c.AutoUpdateOnClose;
    }

    private void FillServer(TenantSettingsDto s)
    {
        TxtTheme.Text = s.Theme;
        ChkAutoRefresh.IsChecked = s.AutoRefresh;
        ChkFullscreen.IsChecked = s.IsFullscreen;
        ChkWindowCentered.IsChecked = s.WindowCentered;
        ChkDiscount.IsChecked = s.DiscountEnabled;
        TxtFreeMinutes.Text = s.FreeMinutes.ToString();
        ChkNightHours.IsChecked = s.NightHoursEnabled;
        ChkAllowNightHoursEditing.IsChecked = s.AllowNightHoursEditing;
        ChkBlockMonthlyRelease.IsChecked = s.BlockMonthlyRelease;
        TxtExpiryWarnDays.Text = s.ExpiryWarnDays.ToString();
        TxtExpiryAlertDays.Text = s.ExpiryAlertDays.ToString();
        ChkLongParking.IsChecked = s.LongParkingWarningEnabled;
        TxtLongParkingHours.Text = s.LongParkingWarningHours.ToString();
        ChkAllowPermanentDelete.IsChecked = s.AllowTenantAdminPermanentDelete;
        ChkAllowPermanentDeleteParking.IsChecked = s.AllowTenantAdminPermanentDeleteParking;
        TxtTimeZone.Text = s.TimeZoneId;
        TxtShift1Name.Text = s.Shift1Name;
        TxtShift1Hour.Text = s.Shift1StartHour.ToString();
        TxtShift2Name.Text = s.Shift2Name;
        TxtShift2Hour.Text = s.Shift2StartHour.ToString();
        TxtShift3Name.Text = s.Shift3Name;
        TxtShift3Hour.Text = s.Shift3StartHour.ToString();
    }

    private static int Number(TextBox box) => int.Parse(box.Text.Trim());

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
            MessageDialog.ShowWarning(this, Title, "Brojčana polja moraju sadržavati cijele brojeve.");
            return;
        }

        var c = LocalAppConfig.Instance;
        c.ShowTodayRevenue = ChkShowTodayRevenue.IsChecked == true;
        c.AutoRefreshTimerEnabled = ChkAutoRefreshTimer.IsChecked == true;
        c.AutoRefreshIntervalSeconds = refreshSeconds;
        c.LockTimeoutMinutes = lockMinutes;
        c.QuickParkFromGarage = ChkQuickParkFromGarage.IsChecked == true;
        c.DisableMonthlyPrintPopup = ChkDisableMonthlyPrintPopup.IsChecked == true;
        c.ToastNotificationsEnabled = ChkToast.IsChecked == true;
        c.ThermalPrinterName = CmbPrinter.Text.Trim();
        c.PrintEntryTicket = ChkPrintEntryTicket.IsChecked == true;
        c.BackupEnabled = ChkBackup.IsChecked == true;
        c.BackupRetentionDays = backupDays;
        c.AutoUpdateOnClose = ChkAutoUpdateOnClose.IsChecked == true;
        c.Save();

        // Disabled while the request runs so a second click cannot send the update twice.
        BtnSacuvaj.IsEnabled = false;
        try
        {
            if (!await _api.UpdateSettingsAsync(request))
            {
                MessageDialog.ShowWarning(this, Title, "Postavke na serveru nisu sačuvane. Postavke ovog računara jesu.");
                return;
            }
            SessionContext.Current.Settings = await _api.GetSettingsAsync() ?? SessionContext.Current.Settings;
            LocalAuditService.Log(AuditAction.SettingsChanged, "TenantSettings",
                SessionContext.Current.TenantId?.ToString() ?? string.Empty, $"User: {SessionContext.Current.UserName}");
            DialogResult = true;
        }
        finally { BtnSacuvaj.IsEnabled = true; }
    }

    private void ProbnaStampa_Click(object sender, RoutedEventArgs e)
    {
        try { ThermalTicketService.PrintTestPage(CmbPrinter.Text.Trim()); }
        catch (Exception ex) { MessageDialog.ShowError(this, Title, ex.Message); }
    }
}
