/*
 * Handles the main window's menu commands, dashboard tile clicks, vehicle search box, licence
 * banner and update flow. Most menu and tile handlers open an owned window over the window's
 * shared _sessions, _allSpots, _floors and _pricingRule, sometimes filtered by whether a spot
 * holds a plate or a session is active. The search box matches a normalized registration to an
 * active session or a spot, switches to that floor and shows a toast. Update state moves from
 * CheckForUpdatesAsync through RefreshUpdateIndicator into the banner. A mandatory update starts a
 * one-second countdown that ends in MandatoryUpdateDialog and a process exit, and Window_Closing
 * may launch a ready installer instead.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using ParkingManager.Models;
using ParkingManager.Windows;
using System.Diagnostics;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Json;
using System.Windows.Threading;
using System.Windows.Controls;
using ParkingManager.Services;

namespace ParkingManager;

public partial class MainWindow : Window
{
    /// <summary>
    /// Waits 250 ms after the banner loads, then syncs its visibility and text with UpdateService;
    /// as an async void handler, nothing awaits it.
    /// </summary>
    private async void UpdateBanner_Loaded(object sender, RoutedEventArgs e)
    {
        await Task.Delay(250);
        RefreshUpdateIndicator();
    }
    private void MenuSettings_Click(object sender, RoutedEventArgs e)
    {
        PostavkeWindow dialog = new PostavkeWindow { Owner = this };
        // Settings are applied only when the dialog returns true and
        // SessionContext.Current.Settings is non-null; a cancelled dialog or missing settings
        // leaves the current configuration in place.
        if (dialog.ShowDialog() == true && SessionContext.Current.Settings is { } settings)
        {
            ApplySettings(settings);
        }
    }
    private void MenuInvoices_Click(object sender, RoutedEventArgs e)
    {
        FaktureWindow dialog = new FaktureWindow { Owner = this };
        dialog.ShowDialog();
    }
    private void MenuSearch_Click(object sender, RoutedEventArgs e)
    {
        // The search window is handed this window's own collections and a null fourth argument,
        // and its notifications go to this window's toasts; SearchWindow_Closed is subscribed
        // before the modeless Show so it runs when the window closes.
        SearchVehicleWindow window = new SearchVehicleWindow(
            _allSpots,
            _sessions,
            _pricingRule, null
        ) { Owner = this, OnNotification = ShowToast };
        window.Closed += SearchWindow_Closed;
        window.Show();
    }
    /// <summary>
    /// Delegates to QuickReleaseAsync; the menu handler returns at the first await, and nothing
    /// awaits it.
    /// </summary>
    private async void MenuQuickRelease_Click(object sender, RoutedEventArgs e) => await QuickReleaseAsync();
    private void MenuReservations_Click(object sender, RoutedEventArgs e)
    {
        // Modeless, and opened over all sessions, unlike the session tiles below, which pass
        // filtered lists.
        new ReservationsWindow(_sessions, _allSpots, _pricingRule) { Owner = this }.Show();
    }

    private void MenuMonthlyClients_Click(object sender, RoutedEventArgs e)
    {
        new MonthlyClientsWindow { Owner = this }.Show();
    }
    private void MenuReportFinance_Click(object sender, RoutedEventArgs e)
    {
        new ReportsWindow(_sessions, _allSpots, ReportType.Finance) { Owner = this }.Show();
    }

    private void MenuQrCheckout_Click(object sender, RoutedEventArgs e)
    {
        QrCheckoutDialog dialog = new QrCheckoutDialog { Owner = this };
        // Any result other than true, including null when the dialog is closed from its frame,
        // shows no toast.
        if (dialog.ShowDialog() != true)
        {
            return;
        }

        // The toast joins fixed text pieces, FinalAmount formatted with a format string, and one
        // of two suffixes chosen by IsPaid.
        ShowToast($"{lr.sr.Bw()}{dialog.FinalAmount.ToString(lr.sr.Bj())}{lr.sr.BX()}{(dialog.IsPaid ? lr.sr.BY() : lr.sr.Bx())}");
    }
    private async void MenuMonthlyArchive_Click(object sender, RoutedEventArgs e)
    {
        MonthlyClientArchiveDialog dialog = new MonthlyClientArchiveDialog
        {
            Owner = this
        };
        dialog.ShowDialog();
        // Runs an update check after the modal archive dialog closes, so its outcome lands in the
        // update banner state.
        await CheckForUpdatesAsync();
    }

    private void MenuReportDaily_Click(object sender, RoutedEventArgs e)
    {
        new ReportsWindow(_sessions, _allSpots, ReportType.Daily) { Owner = this }.Show();
    }
    private void MenuReportWeekly_Click(object sender, RoutedEventArgs e)
    {
        new ReportsWindow(_sessions, _allSpots, ReportType.Weekly) { Owner = this }.Show();
    }
    private void MenuReportMonthly_Click(object sender, RoutedEventArgs e)
    {
        new ReportsWindow(_sessions, _allSpots, ReportType.Monthly) { Owner = this }.Show();
    }
    private void MenuReportYearly_Click(object sender, RoutedEventArgs e)
    {
        new ReportsWindow(_sessions, _allSpots, ReportType.Yearly) { Owner = this }.Show();
    }
    private void MenuReportByFloor_Click(object sender, RoutedEventArgs e)
    {
        new ReportsWindow(_sessions, _allSpots, ReportType.ByFloor) { Owner = this }.Show();
    }
    private void MenuReportHeatmap_Click(object sender, RoutedEventArgs e)
    {
        new ReportsWindow(
            _sessions,
            _allSpots,
            ReportType.Heatmap
        )
        { Owner = this }.Show();
    }
    private void MenuReportByShift_Click(object sender, RoutedEventArgs e)
    {
        new ReportsWindow(_sessions, _allSpots, ReportType.ByShift) { Owner = this }.Show();
    }
    private void MenuReportByRange_Click(object sender, RoutedEventArgs e)
    {
        new ReportsWindow(_sessions, _allSpots, ReportType.ByRange) { Owner = this }.Show();
    }
    private void MenuPrintGarage_Click(object sender, RoutedEventArgs e)
    {
        // With no floors loaded, an information box replaces the print dialog, which would
        // otherwise receive the floor list and the current floor.
        if (_floors.Count == 0)
        {
            MessageBox.Show(lr.sr.By(), lr.sr.BZ(), MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }
        new PrintGarageDialog(_floors, _currentFloor).ShowDialog();
    }
    private void MenuReportStatistics_Click(object sender, RoutedEventArgs e)
    {
        new ReportsWindow(
            _sessions,
            _allSpots,
            ReportType.Statistics
        )
        { Owner = this }.Show();
    }
    private void MenuReportOccupied_Click(object sender, RoutedEventArgs e)
    {
        // Occupied means the spot's LicensePlate is neither null nor empty; ToList fixes which
        // spots are included at click time, while sessions are passed unfiltered.
        new ReportsWindow(_sessions, _allSpots.Where(spot => !string.IsNullOrEmpty(spot.LicensePlate)).ToList(), ReportType.Statistics) { Owner = this, Title = lr.sr.Bz() }.Show();
    }
    private void MenuReportFree_Click(object sender, RoutedEventArgs e)
    {
        // The complement of the occupied filter: spots whose LicensePlate is null or empty.
        new ReportsWindow(_sessions, _allSpots.Where(spot => string.IsNullOrEmpty(spot.LicensePlate)).ToList(), ReportType.Statistics) { Owner = this, Title = lr.sr.bA() }.Show();
    }
    private void MenuRecycleBin_Click(object sender, RoutedEventArgs e)
    {
        new RecycleBinWindow { Owner = this }.Show();
    }

    private void TileTotal_MouseDown(object sender, MouseButtonEventArgs e)
    {
        new ReportsWindow(_sessions, _allSpots, ReportType.Statistics) { Owner = this }.Show();
    }
    private void TileOccupied_MouseDown(object sender, MouseButtonEventArgs e)
    {
        new ReportsWindow(
            _sessions,
            _allSpots.Where(spot => !string.IsNullOrEmpty(spot.LicensePlate)).ToList(),
            ReportType.Statistics
        )
        { Owner = this, Title = lr.sr.ba() }.Show();
    }
    private void TileActiveSessions_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // The active-session tile reuses ReservationsWindow with only sessions whose IsActive is
        // true; the inactive tile below passes the remaining sessions.
        new ReservationsWindow(_sessions.Where(session => session.IsActive).ToList(), _allSpots, _pricingRule) { Owner = this }.Show();
    }
    private void TileFree_MouseDown(object sender, MouseButtonEventArgs e)
    {
        new ReportsWindow(
            _sessions,
            _allSpots.Where(spot => string.IsNullOrEmpty(spot.LicensePlate)).ToList(),
            ReportType.Statistics
        )
        { Owner = this, Title = lr.sr.bB() }.Show();
    }
    private void TileInactiveSessions_MouseDown(object sender, MouseButtonEventArgs e)
    {
        new ReservationsWindow(_sessions.Where(session => !session.IsActive).ToList(), _allSpots, _pricingRule) { Owner = this }.Show();
    }
    private void TileEmpty_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Reuses the menu handler and passes null as the event args, which works because
        // MenuReportFree_Click never reads e; the full tile below does the same.
        MenuReportFree_Click(sender, null!);
    }
    private void TileFull_MouseDown(object sender, MouseButtonEventArgs e)
    {
        MenuReportOccupied_Click(sender, null!);
    }
    private void TileRevenue_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // The revenue tile opens the by-shift report over all sessions and spots.
        new ReportsWindow(_sessions, _allSpots, ReportType.ByShift) { Owner = this }.Show();
    }

    private void ToggleSearchMode_Changed(object sender, RoutedEventArgs e)
    {
        // Covers the Changed event being raised before TxtSearchHint is assigned, such as during
        // window initialization.
        if (TxtSearchHint == null)
        {
            return;
        }
        TxtSearchHint.Text = ToggleSearchMode.IsChecked == true
            ? lr.sr.bC()
            : lr.sr.bb();
    }
    private async void TxtSearch_KeyDown(object sender, KeyEventArgs e)
    {
        // Only Enter starts a search; other keys are left unhandled so typing continues normally.
        if (e.Key != Key.Enter)
        {
            return;
        }
        // Marked handled so the Enter press goes no further once the search takes it.
        e.Handled = true;
        string input = TxtSearch.Text.Trim();
        // Whitespace-only input trims to empty and only sets the status to the same value used
        // when the search is cleared.
        if (input.Length == 0)
        {
            TxtSearchStatus.Text = lr.sr.w();
            return;
        }
        // With the toggle checked, the input starts the shift flow for a vehicle with an active
        // session instead of a plain lookup.
        if (ToggleSearchMode.IsChecked == true)
        {
            string normalized = ParkingSession.NormalizeRegistration(input);
            // Both sides go through NormalizeRegistration and compare ordinally, so any difference
            // the normalizer removes does not block a match; only active sessions qualify and the
            // first match wins.
            ParkingSession session = _sessions.FirstOrDefault((ParkingSession candidate) => candidate.IsActive && string.Equals(ParkingSession.NormalizeRegistration(candidate.LicensePlate), normalized, StringComparison.Ordinal));
            if (session == null)
            {
                TxtSearchStatus.Text = lr.sr.bi();
                return;
            }
            ParkingManager.Windows.StartShiftWindow shiftWindow = new ParkingManager.Windows.StartShiftWindow(_floors, _allSpots, session) { Owner = this };
            // A cancelled shift window ends here, leaving the toggle checked and the text in the
            // box.
            if (shiftWindow.ShowDialog() != true)
            {
                return;
            }
            // Each shift floor is selected in turn with a 120 ms pause between; FindIndex yields
            // -1 for a floor number absent from _floors, and that value goes to SelectFloor as is.
            foreach (ParkingFloor shiftFloor in shiftWindow.ShiftFloors)
            {
                SelectFloor(_floors.FindIndex((ParkingFloor floor) => floor.FloorNumber == shiftFloor.FloorNumber));
                await Task.Delay(120);
            }
            // The ! on CreatedShift relies on a true dialog result coming with the shift created.
            new PrintShiftStartDialog(shiftWindow.CreatedShift!, shiftWindow.ShiftFloors) { Owner = this }.ShowDialog();
            // Afterwards the box returns to plain mode and takes focus for the next entry.
            ToggleSearchMode.IsChecked = false;
            TxtSearchStatus.Text = lr.sr.wmh();
            TxtSearch.Text = lr.sr.w();
            TxtSearch.Focus();
            return;
        }
        string registration = ParkingSession.NormalizeRegistration(input);
        // Plain mode: the first active session whose normalized plate equals the normalized input
        // is preferred.
        ParkingSession? activeSession = _sessions.FirstOrDefault((ParkingSession candidate) => string.Equals(
            ParkingSession.NormalizeRegistration(candidate.LicensePlate),
            registration,
            StringComparison.Ordinal
        ) && candidate.IsActive);
        // With an active session the spot is found by its SpotId; without one, each spot's
        // LicensePlate is compared as stored, not normalized, against the normalized input.
        ParkingSpot? spot = activeSession == null ? _allSpots.FirstOrDefault((ParkingSpot candidate) => string.Equals(candidate.LicensePlate, registration, StringComparison.Ordinal)) : _allSpots.FirstOrDefault((ParkingSpot candidate) => candidate.SpotId == activeSession.SpotId);
        if (spot != null)
        {
            // The floor label prefers the session's floor and falls back to the spot's, while the
            // floor selected is the spot's.
            string floorLabel = FindFloorLabel(activeSession?.Floor ?? spot.Floor);
            SelectFloor(_floors.FindIndex((ParkingFloor floor) => floor.FloorNumber == spot.Floor));
            await Task.Delay(250);
            ShowToast(lr.sr.bJ(input, spot.SpotId, floorLabel));
            return;
        }
        // When that flag is set and the vehicle is not found, a spot holding it is added to the
        // first floor; with no floors the vehicle is reported as not found.
        if (_createSpotForUnknownPlate && _floors.Count > 0)
        {
            // The new spot gets a fixed 80 by 40 size at canvas position 10,10, and the same
            // lr.sr.bK() value serves as its SpotId and as the argument to every floor's
            // OnLayoutChanged.
            _floors[0].Spots.Add(new ParkingSpot
            {
                SpotId = lr.sr.bK(),
                Floor = _floors[0].FloorNumber,
                CanvasX = 10,
                CanvasY = 10,
                Width = 80,
                Height = 40,
                LicensePlate = registration
            });
            // Every floor's OnLayoutChanged is invoked, not only the first floor's; floors without
            // a subscriber are skipped by ?.Invoke.
            foreach (ParkingFloor floor in _floors)
                floor.OnLayoutChanged?.Invoke(lr.sr.bK());
            SelectFloor(0);
            await Task.Delay(250);
            ShowToast(lr.sr.bL(input));
        }
        else
        {
            ShowToast(lr.sr.bj(input));
        }
    }
    private void TxtSearch_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        if (TxtSearchHint == null)
        {
            return;
        }
        // The hint shows only while the box is empty, and emptying the box also clears the last
        // status.
        TxtSearchHint.Visibility = (!string.IsNullOrEmpty(TxtSearch.Text))
            ? Visibility.Collapsed
            : Visibility.Visible;
        if (string.IsNullOrEmpty(TxtSearch.Text))
        {
            TxtSearchStatus.Text = lr.sr.w();
        }
    }
    private void BtnClearSearch_Click(object sender, RoutedEventArgs e)
    {
        TxtSearch.Text = lr.sr.w();
        TxtSearchStatus.Text = lr.sr.w();
    }
    private async Task RefreshLicenceBannerAsync()
    {
        try
        {
            // The authentication call's result is discarded; it only has to finish before the
            // status request.
            await ApiService.Instance.IsAuthenticateAsync();
            _licenceStatus = await _licenceClient.Get("/api/license/status");
            // When the banner exists and IsLicenceStatusKnown returns false, the status is
            // requested once more and the second response replaces the first.
            if (TxtLicenceBanner != null && !IsLicenceStatusKnown())
            {
                _licenceStatus = await _licenceClient.Get("/api/license/status");
            }
            string plan = lr.AppInfo.Ze;
            try
            {
                // Falls back to "LITE_20" when the status, its License or its Plan is null.
                plan = _licenceStatus?.License?.Plan ?? "LITE_20";
            }
            catch (global::System.Exception ex) { Debug.WriteLine($"[SILENT] {ex.GetType().Name}: {ex.Message}"); }
            // Active requires a status with a License whose Status is "ACTIVE" and whose Plan is
            // "LITE_20", both ignoring case; otherwise the text appends Reason, or lr.AppInfo.Ze
            // when Reason is null.
            bool isActive = _licenceStatus != null && _licenceStatus.License != null && string.Equals(_licenceStatus.License.Status, "ACTIVE", global::System.StringComparison.OrdinalIgnoreCase) && string.Equals(_licenceStatus.License.Plan, "LITE_20", global::System.StringComparison.OrdinalIgnoreCase);
            TxtLicenceBanner!.Text = isActive ? lr.sr.bl() : lr.sr.bM() + (_licenceStatus?.Reason ?? lr.AppInfo.Ze) + lr.sr.bN();
        }
        catch (global::System.Exception ex)
        {
            // Any failure in the requests is written to debug output, and the banner gets a fixed
            // fallback text.
            Debug.WriteLine($"License check failed: {ex.Message}");
            TxtLicenceBanner!.Text = lr.sr.bm();
        }
    }
    private void MenuBlacklist_Click(object sender, RoutedEventArgs e)
    {
        new BlacklistWindow { Owner = this }.Show();
    }
    private void MenuShortcut_Click(object sender, RoutedEventArgs e)
    {
        new ShortcutsHelpWindow { Owner = this }.ShowDialog();
    }
    private void MenuDashboard_Click(object sender, RoutedEventArgs e)
    {
        new DashboardWindow(_floors, _allSpots, _sessions) { Owner = this }.Show();
    }
    private void MenuCompanyProfile_Click(object sender, RoutedEventArgs e)
    {
        new MojaFirmaWindow { Owner = this }.ShowDialog();
    }
    /// <summary>History of the selected spot's vehicle, or of the plate typed in the search box.</summary>
    private void MenuVehicleHistory_Click(object sender, RoutedEventArgs e)
    {
        // Falls back to the trimmed search text when no spot is selected or its plate is null,
        // empty or whitespace; that text may itself be empty.
        string plate = string.IsNullOrWhiteSpace(_selectedSpot?.LicensePlate) ? TxtSearch.Text.Trim() : _selectedSpot.LicensePlate;
        new VehicleHistoryWindow(plate) { Owner = this }.Show();
    }

    private async Task CheckForUpdatesAsync()
    {
        try
        {
            // Sets the running flag and a deadline 15 minutes ahead in UTC before the check, which
            // is given _closingCts.Token; a TaskCanceledException from it is handled below.
            _updateChecking = true;
            _updateDeadline = DateTime.UtcNow.AddMinutes(15);

            await UpdateService.Instance.CheckAsync(_closingCts.Token);

            if (UpdateService.Instance.HasUpdate)
            {
                TxtUpdateBanner!.Text = lr.sr.bO() + UpdateService.Instance.AvailableVersion;
                _updateAvailable = true;
                // Each positive check adds one and any negative check resets the count to zero;
                // with a limit of 3, for example, the third positive check in a row forces the
                // update.
                _updateFoundCount += 1;
                if (_updateFoundCount >= _updateFoundLimit)
                {
                    _updateForced = true;
                    ApplyForcedUpdate();
                }
                RefreshUpdateIndicator();
                if (!_updateDeadline!.Value.ToLocalTime().IsPast())
                {
                    _updateForced = true;
                }
                return;
            }
            // No update: the flags and counter are cleared, then ApplyForcedUpdate and the banner
            // refresh run with the cleared state.
            _updateAvailable = false;
            _updateFoundCount = 0;
            _updateForced = false;
            ApplyForcedUpdate();
            RefreshUpdateIndicator();
        }
        catch (TaskCanceledException)
        {
            DebugWindow.Log("Update " + lr.AppInfo.Ze + ": greљЕѕa deadline check.");
            // A cancelled check is logged and treated as forcing the update.
            _updateForced = true;
            ApplyForcedUpdate();
            RefreshUpdateIndicator();
        }
    }

    private void ShowMandatoryUpdateNotice(string? version)
    {
        // Runs at most once per window: the flag stops a second call from creating another timer
        // and resetting the 30-minute deadline.
        if (_mandatoryCountdownStarted)
        {
            return;
        }
        _mandatoryCountdownStarted = true;
        // The deadline is taken in local time, 30 minutes from now, and each tick compares
        // against it.
        _mandatoryDeadline = DateTime.Now.AddMinutes(30.0);
        MandatoryUpdateBanner!.Visibility = Visibility.Visible;
        _mandatoryTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromSeconds(1.0)
        };
        _mandatoryTimer.Tick += delegate
        {
            // The handler captures version, so the countdown keeps showing the version from the
            // first call.
            MandatoryCountdown_Tick(version);
        };
        _mandatoryTimer.Start();
        // Ticked once right away so the countdown text appears without waiting one second.
        MandatoryCountdown_Tick(version);
    }
    private void MandatoryCountdown_Tick(string? version)
    {
        TimeSpan remaining = _mandatoryDeadline - DateTime.Now;
        // Once the deadline passes, the timers and background work stop before the modal update
        // dialog; after it closes, the process exits with code 0 whatever the dialog returned.
        if (remaining <= TimeSpan.Zero)
        {
            _mandatoryTimer?.Stop();
            _syncTimer.Stop();
            _clockTimer.Stop();
            StopBackgroundWork();
            new MandatoryUpdateDialog(UpdateService.Instance) { Owner = this }.ShowDialog();
            Environment.Exit(0);
        }
        else
        {
            // Minutes are TotalMinutes truncated by the int cast, and seconds the Seconds part; 12
            // minutes 5.7 seconds left gives 12 and 5, both formatted with the same format string.
            TxtMandatoryCountdown!.Text = lr.sr.bc() + version + lr.sr.bD() + lr.sr.bd() + ((int)remaining.TotalMinutes).ToString(lr.sr.ag()) + lr.sr.bE() + remaining.Seconds.ToString(lr.sr.ag()) + lr.sr.be() + lr.sr.bF();
        }
    }
    private void BtnMandatoryUpdateNow_Click(object sender, RoutedEventArgs e)
    {
        _mandatoryTimer?.Stop();
        // Follows the same shutdown path as the countdown's expiry, started by the user, with the
        // button disabled before the modal dialog opens.
        BtnMandatoryUpdateNow!.IsEnabled = false;
        _syncTimer.Stop();
        _clockTimer.Stop();
        StopBackgroundWork();
        new MandatoryUpdateDialog(UpdateService.Instance) { Owner = this }.ShowDialog();
        Environment.Exit(0);
    }

    private void RefreshUpdateIndicator()
    {
        UpdateService instance = UpdateService.Instance;
        if (!instance.HasUpdate)
        {
            // Without an update the banner is collapsed and its text left as it was.
            UpdateBanner!.Visibility = Visibility.Collapsed;
            return;
        }

        UpdateBanner!.Visibility = Visibility.Visible;

        // May be null when LatestRelease is absent; string concatenation then inserts nothing.
        string? versionPart = instance.LatestRelease?.Version;

        // Download progress takes precedence over the ready state; DownloadProgress is multiplied
        // by 100 first, so 0.42 becomes 42 before formatting.
        if (instance.IsDownloading)
        {
            TxtUpdateBanner!.Text = lr.sr.bf() + (instance.DownloadProgress * 100.0).ToString(lr.sr.aS()) + lr.sr.aZ();
        }
        else if (instance.UpdateReady)
        {
            TxtUpdateBanner!.Text = lr.sr.bG() + versionPart + lr.sr.bg();
        }
        else
        {
            TxtUpdateBanner!.Text = lr.sr.bH() + versionPart + lr.sr.bh();
        }
    }
    private async void BtnUpdateBanner_Click(object sender, RoutedEventArgs e)
    {
        await UpdateService.Instance.DownloadAndOpenAsync(_closingCts.Token);
        // Refreshed once the download call completes, so the banner shows the state that call left
        // behind.
        RefreshUpdateIndicator();
    }

    private void Window_Closing(object? sender, System.ComponentModel.CancelEventArgs e)
    {
        // Background work stops on every close attempt, including one cancelled below.
        StopBackgroundWork();

        var updateService = UpdateService.Instance;
        // No prompt when no update is ready, when the user already declined on an earlier close,
        // or while a mandatory countdown, which has its own exit path, is running.
        if (!updateService.UpdateReady || _updateDeclinedOnClose || _mandatoryCountdownStarted)
        {
            return;
        }

        // With AutoUpdateOnClose set, no dialog is shown and the installer is launched directly.
        if (!ParkingManager.Services.LocalAppConfig.Instance.AutoUpdateOnClose)
        {
            // The close is held while the dialog is open. If the user declines, the flag is set
            // and the close goes ahead.
            e.Cancel = true;
            bool? result = new UpdateReadyDialog(updateService) { Owner = this }.ShowDialog();
            if (result != true)
            {
                _updateDeclinedOnClose = true;
                e.Cancel = false;
                return;
            }
        }

        // Reached when auto-update on close is set or the dialog returned true; the process then
        // exits with code 0 instead of finishing the normal close.
        updateService.LaunchInstallerAndExit();
        Environment.Exit(0);
    }
}
