/*
 * Shows the state of a pending update from the shared UpdateService and lets the user start its
 * download or close the dialog. On Loaded, Refresh fills the version and release-note fields once.
 * After that, StateChanged from the service and the end of a click-started download both lead to
 * UpdateButtons, which picks one of four status layouts from the service's flags. Both the action
 * button and closing write the auto-update check-box into a new LocalAppConfig built from the
 * current Instance, so the other listed settings are carried over unchanged.
 */
using System;
using System.Windows;
using System.Windows.Media;
using ParkingManager.Services;

namespace ParkingManager.Windows;

/// <summary>
/// 업데이트 상태 확인 다이얼로그.
/// UpdateService의 StateChanged 이벤트를 구독해 UI 갱신.
/// </summary>
public partial class UpdateDialog : Window
{
    /// <summary>
    /// Shared service instance; this dialog only reads its state and starts downloads, and
    /// listens to StateChanged until it is closed.
    /// </summary>
    private readonly UpdateService _svc;

    public UpdateDialog(UpdateService svc)
    {
        InitializeComponent();
        _svc = svc;

        // Subscribed here and removed on Closed; without the removal the service would keep a
        // reference to the closed window and go on invoking its handler.
        _svc.StateChanged += OnStateChanged;
        Closed += (_, _) => _svc.StateChanged -= OnStateChanged;
        // Refresh is deferred to Loaded, so the one-time fill happens as the window is shown.
        Loaded += OnLoaded;
    }

    private void Refresh()
    {
        // LatestRelease may be null; the ?. operators then yield null, which string concatenation
        // renders as nothing after the arrow, while LatestVersionText falls back to a dash.
        var rel = _svc.LatestRelease;
        VersionText.Text = "현재 " + _svc.CurrentVersionString + "  →  새 " + rel?.Version;

        CurrentVersionText.Text = _svc.CurrentVersionString;
        LatestVersionText.Text  = rel?.Version ?? "—";

        AutoUpdateBox.IsChecked = Services.LocalAppConfig.Instance.AutoUpdateOnClose;

        // Refresh only ever shows the notes controls; it does not hide them when the notes are
        // blank.
        if (!string.IsNullOrWhiteSpace(rel?.ReleaseNotes))
        {
            ReleaseNotesLabel.Visibility = Visibility.Visible;
            NotesBorder.Visibility       = Visibility.Visible;
            NotesText.Text               = rel.ReleaseNotes;
        }

        UpdateButtons();
    }

    private void UpdateButtons()
    {
        // The order of the checks matters: a finished download wins over the downloading flag and
        // over any stored LastError, and an error is only shown when no download is running. The
        // downloading branch leaves ActionButton.Content as it was.
        if (_svc.UpdateReady)
        {
            StatusText.Text       = "다운로드 완료. 지금 설치할 수 있습니다.";
            StatusText.Foreground = Brushes.LightGreen;
            ProgressBarCtrl.Visibility = Visibility.Collapsed;
            ActionButton.IsEnabled     = false;
            ActionButton.Content       = "설치됨 ✓";
        }
        else if (_svc.IsDownloading)
        {
            // DownloadProgress is a fraction scaled for display: 0.4567 * 100 with F1 gives 45.7%,
            // while the bar itself receives the raw fraction.
            StatusText.Text       = $"다운로드 중... {_svc.DownloadProgress * 100:F1}%";
            StatusText.Foreground = (Brush)FindResource("TextSecondaryBrush");
            ProgressBarCtrl.Visibility = Visibility.Visible;
            ProgressBarCtrl.Value      = _svc.DownloadProgress;
            ActionButton.IsEnabled     = false;
        }
        else if (!string.IsNullOrEmpty(_svc.LastError))
        {
            StatusText.Text       = "오류: " + _svc.LastError;
            StatusText.Foreground = Brushes.OrangeRed;
            ProgressBarCtrl.Visibility = Visibility.Collapsed;
            ActionButton.IsEnabled     = true;
            ActionButton.Content       = "다시 시도";
        }
        else
        {
            StatusText.Text       = "새 버전을 다운로드할 수 있습니다.";
            StatusText.Foreground = (Brush)FindResource("TextSecondaryBrush");
            ProgressBarCtrl.Visibility = Visibility.Collapsed;
            ActionButton.IsEnabled     = true;
            ActionButton.Content       = "업데이트";
        }
    }

    private async void OnActionClick(object sender, RoutedEventArgs e)
    {
        // Disabled before the await so a second click cannot start another download meanwhile;
        // UpdateButtons re-enables it afterwards only in the error or idle states.
        ActionButton.IsEnabled = false;

        // 다운로드 시작 시 체크박스 값을 즉시 저장 (창 닫히기 전)
        var cfg = Services.LocalAppConfig.Instance;
        // The check-box is saved now because closing the window other than through OnCloseClick
        // saves nothing; every other listed field is copied from the current Instance, so among
        // them only AutoUpdateOnClose changes.
        new Services.LocalAppConfig
        {
            AutoUpdateOnClose           = AutoUpdateBox.IsChecked == true,
            WindowLeft                  = cfg.WindowLeft,
            WindowTop                   = cfg.WindowTop,
            WindowWidth                 = cfg.WindowWidth,
            WindowHeight                = cfg.WindowHeight,
            WindowState                 = cfg.WindowState,
            UiScale                     = cfg.UiScale,
            LastFloor                   = cfg.LastFloor,
            ShowTodayRevenue            = cfg.ShowTodayRevenue,
            DisableMonthlyPrintPopup    = cfg.DisableMonthlyPrintPopup,
            QuickParkFromGarage         = cfg.QuickParkFromGarage,
            AutoRefreshTimerEnabled     = cfg.AutoRefreshTimerEnabled,
            AutoRefreshIntervalSeconds  = cfg.AutoRefreshIntervalSeconds,
            LockTimeoutMinutes          = cfg.LockTimeoutMinutes,
            LockParkingZoom             = cfg.LockParkingZoom,
            ParkingZoom                 = cfg.ParkingZoom,
            ParkingScrollX              = cfg.ParkingScrollX,
            ParkingScrollY              = cfg.ParkingScrollY,
            ThermalPrinterName          = cfg.ThermalPrinterName,
            PrintEntryTicket            = cfg.PrintEntryTicket,
            TicketSecret                = cfg.TicketSecret,
            ToastNotificationsEnabled   = cfg.ToastNotificationsEnabled,
            BackupEnabled               = cfg.BackupEnabled,
            BackupRetentionDays         = cfg.BackupRetentionDays,
            SettingsCache               = cfg.SettingsCache,
            PricingCache                = cfg.PricingCache,
            Tenants                     = cfg.Tenants,
            LastAppliedHotfixVersion    = cfg.LastAppliedHotfixVersion
        }.Save();

        // Each progress report is written straight to the bar; the status text changes only when
        // UpdateButtons runs.
        var progress = new Progress<double>(v => Dispatcher.Invoke(() => ProgressBarCtrl.Value = v));
        await _svc.DownloadAsync(progress);
        // Runs after DownloadAsync returns to show its outcome, ready or error, even if no
        // StateChanged arrived for it.
        UpdateButtons();
    }

    private void OnCloseClick(object sender, RoutedEventArgs e)
    {
        var cfg = Services.LocalAppConfig.Instance;
        var isChecked = AutoUpdateBox.IsChecked == true;
        // Saves only when the check-box differs from the stored value, so closing without touching
        // it writes nothing.
        if (cfg.AutoUpdateOnClose != isChecked)
        {
            new Services.LocalAppConfig
            {
                AutoUpdateOnClose           = isChecked,
                WindowLeft                  = cfg.WindowLeft,
                WindowTop                   = cfg.WindowTop,
                WindowWidth                 = cfg.WindowWidth,
                WindowHeight                = cfg.WindowHeight,
                WindowState                 = cfg.WindowState,
                UiScale                     = cfg.UiScale,
                LastFloor                   = cfg.LastFloor,
                ShowTodayRevenue            = cfg.ShowTodayRevenue,
                DisableMonthlyPrintPopup    = cfg.DisableMonthlyPrintPopup,
                QuickParkFromGarage         = cfg.QuickParkFromGarage,
                AutoRefreshTimerEnabled     = cfg.AutoRefreshTimerEnabled,
                AutoRefreshIntervalSeconds  = cfg.AutoRefreshIntervalSeconds,
                LockTimeoutMinutes          = cfg.LockTimeoutMinutes,
                LockParkingZoom             = cfg.LockParkingZoom,
                ParkingZoom                 = cfg.ParkingZoom,
                ParkingScrollX              = cfg.ParkingScrollX,
                ParkingScrollY              = cfg.ParkingScrollY,
                ThermalPrinterName          = cfg.ThermalPrinterName,
                PrintEntryTicket            = cfg.PrintEntryTicket,
                TicketSecret                = cfg.TicketSecret,
                ToastNotificationsEnabled   = cfg.ToastNotificationsEnabled,
                BackupEnabled               = cfg.BackupEnabled,
                BackupRetentionDays         = cfg.BackupRetentionDays,
                SettingsCache               = cfg.SettingsCache,
                PricingCache                = cfg.PricingCache,
                Tenants                     = cfg.Tenants,
                LastAppliedHotfixVersion    = cfg.LastAppliedHotfixVersion
            }.Save();
        }

        // Setting DialogResult closes the window when it was opened with ShowDialog and makes that
        // call return false.
        DialogResult = false;
    }

    private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        // Escape goes through OnCloseClick so the check-box is saved the same way as with the
        // close button.
        if (e.Key == System.Windows.Input.Key.Escape) OnCloseClick(sender, e);
    }

    // 이벤트 핸들러 (구독은 생성자에서)
    private void OnStateChanged()  => Dispatcher.Invoke(UpdateButtons);
    private void OnLoaded(object s, RoutedEventArgs e) => Refresh();
}
