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
    /// The short delay lets the window finish loading before the banner is filled.
    /// </summary>
    private async void i(object sender, RoutedEventArgs e)
    {
        await Task.Delay(250);
        p();
    }
    private void I(object sender, RoutedEventArgs e)
    {
        PostavkeWindow dialog = new PostavkeWindow { Owner = this };
        if (dialog.ShowDialog() == true && SessionContext.Current.Settings is { } settings)
        {
            A(settings);
        }
    }
    private void J(object sender, RoutedEventArgs e)
    {
        FaktureWindow dialog = new FaktureWindow { Owner = this };
        dialog.ShowDialog();
    }
    private void j(object sender, RoutedEventArgs e)
    {
        SearchVehicleWindow window = new SearchVehicleWindow(
            xg,
            xh,
            xl, null
        ) { Owner = this, OnNotification = C };
        window.Closed += E;
        window.Show();
    }
    private void K(object sender, RoutedEventArgs e)
    {
        new ReservationsWindow(xh, xg, xl) { Owner = this }.Show();
    }

    private void k(object sender, RoutedEventArgs e)
    {
        new MonthlyClientsWindow { Owner = this }.Show();
    }
    private void L(object sender, RoutedEventArgs e)
    {
        new ReportsWindow(xh, xg, ReportType.Finance) { Owner = this }.Show();
    }

    private void l(object sender, RoutedEventArgs e)
    {
        QrCheckoutDialog dialog = new QrCheckoutDialog { Owner = this };
        if (dialog.ShowDialog() != true)
        {
            return;
        }

        // The message is shown only when the dialog is confirmed. The amount is formatted with the
        // given format string, and the text depends on whether payment was made.
        A($"{lr.sr.Bw()}{dialog.FinalAmount.ToString(lr.sr.Bj())}{lr.sr.BX()}{(dialog.IsPaid ? lr.sr.BY() : lr.sr.Bx())}");
    }
    /// <summary>
    /// The update check runs only after the archive dialog has closed.
    /// </summary>
    private async void M(object sender, RoutedEventArgs e)
    {
        MonthlyClientArchiveDialog dialog = new MonthlyClientArchiveDialog
        {
            Owner = this
        };
        dialog.ShowDialog();
        await o();
    }

    private void m(object sender, RoutedEventArgs e)
    {
        new ReportsWindow(xh, xg, ReportType.Daily) { Owner = this }.Show();
    }
    private void N(object sender, RoutedEventArgs e)
    {
        new ReportsWindow(xh, xg, ReportType.Weekly) { Owner = this }.Show();
    }
    private void n(object sender, RoutedEventArgs e)
    {
        new ReportsWindow(xh, xg, ReportType.Monthly) { Owner = this }.Show();
    }
    private void O(object sender, RoutedEventArgs e)
    {
        new ReportsWindow(xh, xg, ReportType.Yearly) { Owner = this }.Show();
    }
    private void o(object sender, RoutedEventArgs e)
    {
        new ReportsWindow(xh, xg, ReportType.ByFloor) { Owner = this }.Show();
    }
    private void P(object sender, RoutedEventArgs e)
    {
        new ReportsWindow(
            xh,
            xg,
            ReportType.Heatmap
        )
        { Owner = this }.Show();
    }
    private void p(object sender, RoutedEventArgs e)
    {
        new ReportsWindow(xh, xg, ReportType.Finance) { Owner = this }.Show();
    }
    private void Q(object sender, RoutedEventArgs e)
    {
        new ReportsWindow(xh, xg, ReportType.ByShift) { Owner = this }.Show();
    }
    private void q(object sender, RoutedEventArgs e)
    {
        new ReportsWindow(xh, xg, ReportType.ByRange) { Owner = this }.Show();
    }
    private void R(object sender, RoutedEventArgs e)
    {
        // Printing needs at least one floor. With none, an information box is shown instead.
        if (xf.Count == 0)
        {
            MessageBox.Show(lr.sr.By(), lr.sr.BZ(), MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }
        new PrintGarageDialog(xf, yd).ShowDialog();
    }
    private void r(object sender, RoutedEventArgs e)
    {
        new ReportsWindow(
            xh,
            xg,
            ReportType.Statistics
        )
        { Owner = this }.Show();
    }
    /// <summary>
    /// Shows only spots with a vehicle number. The handler below shows only empty spots.
    /// </summary>
    private void S(object sender, RoutedEventArgs e)
    {
        new ReportsWindow(xh, xg.Where(spot => !string.IsNullOrEmpty(spot.OccupiedByVehicleNumber)).ToList(), ReportType.Statistics) { Owner = this, Title = lr.sr.Bz() }.Show();
    }
    private void s(object sender, RoutedEventArgs e)
    {
        new ReportsWindow(xh, xg.Where(spot => string.IsNullOrEmpty(spot.OccupiedByVehicleNumber)).ToList(), ReportType.Statistics) { Owner = this, Title = lr.sr.bA() }.Show();
    }
    private void T(object sender, RoutedEventArgs e)
    {
        new RecycleBinWindow { Owner = this }.Show();
    }

    private void a(object sender, MouseButtonEventArgs e)
    {
        new ReportsWindow(xh, xg, ReportType.Statistics) { Owner = this }.Show();
    }
    private void B(object sender, MouseButtonEventArgs e)
    {
        new ReportsWindow(
            xh,
            xg.Where(spot => !string.IsNullOrEmpty(spot.OccupiedByVehicleNumber)).ToList(),
            ReportType.Statistics
        )
        { Owner = this, Title = lr.sr.ba() }.Show();
    }
    private void b(object sender, MouseButtonEventArgs e)
    {
        // Passes only active sessions. The next handler passes only inactive ones.
        new ReservationsWindow(xh.Where(session => session.IsActive).ToList(), xg, xl) { Owner = this }.Show();
    }
    private void C(object sender, MouseButtonEventArgs e)
    {
        new ReportsWindow(
            xh,
            xg.Where(spot => string.IsNullOrEmpty(spot.OccupiedByVehicleNumber)).ToList(),
            ReportType.Statistics
        )
        { Owner = this, Title = lr.sr.bB() }.Show();
    }
    private void c(object sender, MouseButtonEventArgs e)
    {
        new ReservationsWindow(xh.Where(session => !session.IsActive).ToList(), xg, xl) { Owner = this }.Show();
    }
    /// <summary>
    /// The mouse handlers reuse the button handlers and pass null event args, which those handlers
    /// do not read.
    /// </summary>
    private void D(object sender, MouseButtonEventArgs e)
    {
        s(sender, null);
    }
    private void d(object sender, MouseButtonEventArgs e)
    {
        S(sender, null);
    }
    private void E(object sender, MouseButtonEventArgs e)
    {
        new ReportsWindow(xh, xg, ReportType.ByShift) { Owner = this }.Show();
    }

    private void t(object sender, RoutedEventArgs e)
    {
        if (aaa == null)
        {
            return;
        }
        aaa.Text = zv.IsChecked == true
            ? lr.sr.bC()
            : lr.sr.bb();
    }
    /// <summary>
    /// Enter in the search box. When the toggle is checked, the input starts a shift for an active
    /// session. Otherwise it looks up where the vehicle is parked.
    /// </summary>
    private async void a(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter)
        {
            return;
        }
        e.Handled = true;
        string input = zz.Text.Trim();
        if (input.Length == 0)
        {
            zx.Text = lr.sr.w();
            return;
        }
        if (zv.IsChecked == true)
        {
            // Both sides are normalised and then compared ordinally, so the spelling of the input
            // does not matter.
            string normalized = ParkingSession.NormalizeRegistration(input);
            ParkingSession session = xh.FirstOrDefault((ParkingSession candidate) => candidate.IsActive && string.Equals(ParkingSession.NormalizeRegistration(candidate.Vehicle.RegistrationNumber), normalized, StringComparison.Ordinal));
            if (session == null)
            {
                zx.Text = lr.sr.bi();
                return;
            }
            ParkingManager.Windows.StartShiftWindow shiftWindow = new ParkingManager.Windows.StartShiftWindow(xf, xg, session) { Owner = this };
            if (shiftWindow.ShowDialog() != true)
            {
                return;
            }
            // Each shift floor is selected in turn, with a short pause between them so the view
            // can switch before the print dialog opens.
            foreach (ParkingFloor shiftFloor in shiftWindow.ShiftFloors)
            {
                yd = xf.FindIndex((ParkingFloor floor) => floor.Id == shiftFloor.Id);
                await Task.Delay(120);
            }
            // The shift dialog returned true, and the created shift is assumed to be set in that
            // case.
            new PrintShiftStartDialog(shiftWindow.CreatedShift!, shiftWindow.ShiftFloors) { Owner = this }.ShowDialog();
            zv.IsChecked = false;
            zx.Text = lr.sr.wmh();
            zz.Text = lr.sr.w();
            zz.Focus();
            return;
        }
        string registration = ParkingSession.NormalizeRegistration(input);
        ParkingSession? activeSession = xh.FirstOrDefault((ParkingSession candidate) => string.Equals(
            ParkingSession.NormalizeRegistration(candidate.Vehicle.RegistrationNumber),
            registration,
            StringComparison.Ordinal
        ) && candidate.IsActive);
        // An active session locates its spot by id. Without one, the spot's stored vehicle number
        // is compared with the normalised input.
        ParkingSpot? spot = activeSession == null ? xg.FirstOrDefault((ParkingSpot candidate) => string.Equals(candidate.OccupiedByVehicleNumber, registration, StringComparison.Ordinal)) : xg.FirstOrDefault((ParkingSpot candidate) => candidate.Id == activeSession.SpotId);
        if (spot != null)
        {
            // The session's floor label is preferred, and the floor lookup is used only when there
            // is no session.
            string floorLabel = activeSession?.Floor ?? FindFloorLabel(spot.FloorId);
            yd = xf.FindIndex((ParkingFloor floor) => floor.Id == spot.FloorId);
            // Gives the selected floor time to render before the message is shown.
            await Task.Delay(250);
            A(lr.sr.bJ(input, spot.Code, floorLabel));
            return;
        }
        // When that flag is set and the vehicle is not found, a spot holding it is added to the
        // first floor. The first floor must exist here, or this throws.
        if (xe)
        {
            xf[0].Spots.Add(new ParkingSpot
            {
                Id = Guid.NewGuid().ToString(),
                Code = lr.sr.bK(),
                FloorId = xf[0].Id,
                PositionX = 10,
                PositionY = 10,
                Width = 80,
                Height = 40,
                ShapeType = 0,
                OccupiedByVehicleNumber = registration
            });
            // Every floor is notified, not only the one that changed.
            foreach (ParkingFloor floor in xf)
                floor.OnLayoutChanged?.Invoke(lr.sr.bK());
            yd = 0;
            await Task.Delay(250);
            A(lr.sr.bL(input));
        }
        else
        {
            A(lr.sr.bj(input));
        }
    }
    /// <summary>
    /// The hint is hidden while the box has text, and the status is cleared when it becomes empty.
    /// </summary>
    private void A(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        if (aaa == null)
        {
            return;
        }
        aaa.Visibility = (!string.IsNullOrEmpty(zz.Text))
            ? Visibility.Collapsed
            : Visibility.Visible;
        if (string.IsNullOrEmpty(zz.Text))
        {
            zx.Text = lr.sr.w();
        }
    }
    private void U(object sender, RoutedEventArgs e)
    {
        zz.Text = lr.sr.w();
        zx.Text = lr.sr.w();
    }
    /// <summary>
    /// Reads the license status and may read it a second time. The label counts as active only when
    /// the status and the plan both match, ignoring case. Any exception shows a fixed failure text.
    /// </summary>
    private async Task O()
    {
        try
        {
            await i();
            xj = await xk.Get("/api/license/status");
            if (aaa != null && !ag())
            {
                xj = await xk.Get("/api/license/status");
            }
            string plan = lr.AppInfo.Ze;
            try
            {
                // A missing license or plan falls back to the plan name given here.
                plan = xj?.License?.Plan ?? "LITE_20";
            }
            catch (global::System.Exception ex) { Debug.WriteLine($"[SILENT] {ex.GetType().Name}: {ex.Message}"); }
            bool isActive = xj != null && xj.License != null && string.Equals(xj.License.Status, "ACTIVE", global::System.StringComparison.OrdinalIgnoreCase) && string.Equals(xj.License.Plan, "LITE_20", global::System.StringComparison.OrdinalIgnoreCase);
            aaa!.Text = isActive ? lr.sr.bl() : lr.sr.bM() + (xj?.Reason ?? lr.AppInfo.Ze) + lr.sr.bN();
        }
        catch (global::System.Exception ex)
        {
            Debug.WriteLine($"License check failed: {ex.Message}");
            aaa!.Text = lr.sr.bm();
        }
    }
    private void u(object sender, RoutedEventArgs e)
    {
        new BlacklistWindow { Owner = this }.Show();
    }
    private void V(object sender, RoutedEventArgs e)
    {
        new ShortcutsHelpWindow { Owner = this }.ShowDialog();
    }
    private void v(object sender, RoutedEventArgs e)
    {
        new DashboardWindow(xf, xg, xh) { Owner = this }.Show();
    }

    /// <summary>
    /// The update check counts how many times in a row an update was found. Once the count reaches
    /// the limit, the forced flag is set. If the check finds no update, the count and both flags
    /// are reset.
    /// </summary>
    private async Task o()
    {
        try
        {
            aaf = true;
            // The deadline is set in UTC, 15 minutes ahead, before the check, so it is ready even
            // if the check is cancelled.
            aag = DateTime.UtcNow.AddMinutes(15);

            await aah.CheckAsync(aai);

            if (aah.HasUpdate)
            {
                aaa!.Text = lr.sr.bO() + aah.AvailableVersion;
                aac = true;
                aad += 1;
                if (aad >= aae)
                {
                    aab = true;
                    lC();
                }
                p();
                // The deadline was set 15 minutes ahead, so this branch normally runs and sets the
                // forced flag even below the count limit.
                if (!aag!.Value.ToLocalTime().IsPast())
                {
                    aab = true;
                }
                return;
            }
            aac = false;
            aad = 0;
            aab = false;
            lC();
            p();
        }
        catch (global::System.Threading.Tasks.TaskCanceledException)
        {
            ag("Update " + lr.AppInfo.Ze + ": greљЕѕa deadline check.");
            aab = true;
            lC();
            p();
        }
    }
    private async Task P()
    {
        try
        {
            aaf = true;
            aag = DateTime.UtcNow.AddMinutes(15);

            await au.CheckAsync(av);

            if (au.HasUpdate)
            {
                aaa!.Text = lr.sr.aG() + au.AvailableVersion;
                ax = true;
                eh += 1;
                if (eh >= ew)
                {
                    ay = true;
                    w();
                }
                p();
                if (!aag!.Value.ToLocalTime().IsPast())
                {
                    ay = true;
                }
                return;
            }
            ax = false;
            eh = 0;
            ay = false;
            w();
            p();
        }
        catch (TaskCanceledException)
        {
            D($"Update {AppInfo.Name}: global timeout update check.");
            ay = true;
            w();
            p();
        }
    }

    /// <summary>
    /// Starts the mandatory update countdown only once. Later calls return at once, so no second
    /// timer gets attached.
    /// </summary>
    private void a(string? version)
    {
        if (yj)
        {
            return;
        }
        yj = true;
        // The deadline is taken in local time, 30 minutes from now, and each tick in B compares
        // against it.
        yk = DateTime.Now.AddMinutes(30.0);
        zg!.Visibility = Visibility.Visible;
        yl = new DispatcherTimer
        {
            Interval = TimeSpan.FromSeconds(1.0)
        };
        yl.Tick += delegate
        {
            B(version);
        };
        yl.Start();
        // Called once directly so the label is filled at once rather than one second later.
        B(version);
    }
    /// <summary>
    /// Runs once per second. When the deadline passes, the timers stop, the update dialog is shown
    /// modally and the process exits whatever the dialog returns.
    /// </summary>
    private void B(string? version)
    {
        TimeSpan remaining = yk - DateTime.Now;
        if (remaining <= TimeSpan.Zero)
        {
            yl?.Stop();
            xq.Stop();
            xv.Stop();
            b();
            new MandatoryUpdateDialog(UpdateService.Instance) { Owner = this }.ShowDialog();
            Environment.Exit(0);
        }
        else
        {
            // The minutes part is the truncated total, not the Minutes component. For example,
            // 29:05 left gives 29 and 5.
            zi!.Text = lr.sr.bc() + version + lr.sr.bD() + lr.sr.bd() + ((int)remaining.TotalMinutes).ToString(lr.sr.ag()) + lr.sr.bE() + remaining.Seconds.ToString(lr.sr.ag()) + lr.sr.be() + lr.sr.bF();
        }
    }
    /// <summary>
    /// Skips the rest of the countdown with the same shutdown order as an expired deadline. The
    /// button is disabled first so a second click cannot open another dialog.
    /// </summary>
    private void W(object sender, RoutedEventArgs e)
    {
        yl?.Stop();
        zh!.IsEnabled = false;
        xq.Stop();
        xv.Stop();
        b();
        new MandatoryUpdateDialog(UpdateService.Instance) { Owner = this }.ShowDialog();
        Environment.Exit(0);
    }

    /// <summary>
    /// The banner is hidden when there is no update. Otherwise the text shows download progress as
    /// a percentage (0.42 gives 42), a ready version or an available version, in that order.
    /// </summary>
    private void p()
    {
        UpdateService instance = UpdateService.Instance;
        if (!instance.HasUpdate)
        {
            zb!.Visibility = Visibility.Collapsed;
            return;
        }

        zb!.Visibility = Visibility.Visible;

        string? versionPart = instance.LatestRelease?.Version;

        if (instance.IsDownloading)
        {
            zc!.Text = lr.sr.bf() + (instance.DownloadProgress * 100.0).ToString(lr.sr.aS()) + lr.sr.aZ();
        }
        else if (instance.UpdateReady)
        {
            zc!.Text = lr.sr.bG() + versionPart + lr.sr.bg();
        }
        else
        {
            zc!.Text = lr.sr.bH() + versionPart + lr.sr.bh();
        }
    }
    /// <summary>
    /// The banner is refreshed after the download call returns, so it shows the new state.
    /// </summary>
    private async void w(object sender, RoutedEventArgs e)
    {
        await aah.DownloadAndOpenAsync(aai);
        p();
    }

    /// <summary>
    /// Runs when the window is closing. A ready update is installed only if this close has not
    /// already declined it and no mandatory countdown has started. Otherwise the close goes ahead
    /// untouched.
    /// </summary>
    private void A(object? sender, System.ComponentModel.CancelEventArgs e)
    {
        b();

        var s = ParkingManager.Services.UpdateService.Instance;
        if (!s.UpdateReady || yi || yj)
        {
            return;
        }

        if (!ParkingManager.Services.LocalAppConfig.Instance.AutoUpdateOnClose)
        {
            // The close is cancelled while the dialog is open. If the user declines, the flag is
            // set before calling Close() again, so the second pass returns early instead of asking
            // again.
            e.Cancel = true;
            bool? result = new UpdateReadyDialog(s) { Owner = this }.ShowDialog();
            if (result != true)
            {
                yi = true;
                Close();
                return;
            }
        }

        // This is reached when auto-update on close is enabled, or when the dialog returned true.
        // The process exits right after the installer is launched.
        s.LaunchInstallerAndExit();
        Environment.Exit(0);
    }
}
