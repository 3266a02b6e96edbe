/*
 * Shows the progress of replacing the installed application files. When the window loads, it waits
 * up to 30 seconds for any ParkingManager process to exit. It then copies the new files on a
 * worker thread through FileCopier.CopyAll, restarts the application's exe if it exists, and shuts
 * down the application. Progress callbacks from the worker are passed to the UI thread through the
 * Dispatcher. The user cannot close the window until _allowClose is set on success or failure.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace ParkingManager.Updater;

public partial class MainWindow : Window
{
    private readonly string _installDir;
    private readonly string _newFilesDir;
    private bool _allowClose;

    public MainWindow(string installDir, string newFilesDir)
    {
        InitializeComponent();

        _installDir  = installDir;
        _newFilesDir = newFilesDir;

        // Starting in Loaded means the named controls exist and the window is visible before the
        // status texts change; RunUpdateAsync catches its own exceptions, so this async handler
        // does not let them escape.
        Loaded += async (_, _) => await RunUpdateAsync();
    }

    // ── Main flow ──────────────────────────────────────────────────────────

    private async Task RunUpdateAsync()
    {
        try
        {
            SubtitleText.Text = "Čekam zatvaranje aplikacije...";
            StatusText.Text   = "Priprema...";

            await WaitForAppToExitAsync();

            SubtitleText.Text = "Instaliranje ažuriranja...";
            await CopyFilesAsync();

            var exePath = Path.Combine(_installDir, "ParkingManager.exe");
            if (File.Exists(exePath))
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName        = exePath,
                    UseShellExecute = true
                });
            }

            SubtitleText.Text = "Gotovo!";
            StatusText.Text   = "Ažuriranje uspješno završeno.";
            await Task.Delay(1000);

            // Set before Shutdown so Window_Closing does not cancel the close that the shutdown
            // triggers.
            _allowClose = true;
            System.Windows.Application.Current.Shutdown();
        }
        catch (Exception ex)
        {
            ProgressFill.Background = Brushes.OrangeRed;
            SubtitleText.Text = "Ažuriranje nije uspjelo";
            StatusText.Text   = ex.Message;

            System.Windows.MessageBox.Show(
                $"Ažuriranje nije uspjelo:\n\n{ex.Message}\n\n" +
                "Stara verzija aplikacije je ostala netaknuta.",
                "Greška — Parking Manager Updater",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Error);

            _allowClose = true;
            System.Windows.Application.Current.Shutdown(1);
        }
    }

    // ── Steps ──────────────────────────────────────────────────────────────

    private async Task WaitForAppToExitAsync()
    {
        // With 250 ms between polls, this makes about 120 checks before giving up.
        var deadline = DateTime.UtcNow.AddSeconds(30);
        while (DateTime.UtcNow < deadline)
        {
            var running = Process.GetProcessesByName("ParkingManager");
            // Only the count is needed, so each Process handle is released straight away.
            foreach (var p in running) { try { p.Dispose(); } catch { } }

            if (running.Length == 0)
                return;

            await Task.Delay(250);
        }
        // Timeout reached — proceed anyway; the copy step will surface any lock errors via exception
    }

    private async Task CopyFilesAsync()
    {
        if (!Directory.Exists(_newFilesDir))
            throw new DirectoryNotFoundException($"Folder s novim fajlovima nije pronađen:\n{_newFilesDir}");

        // The copy runs off the UI thread to keep the window responsive; UpdateProgress is
        // therefore called from the worker thread.
        await Task.Run(() => FileCopier.CopyAll(_newFilesDir, _installDir, UpdateProgress));

        // Ensure full progress is shown
        Dispatcher.Invoke(() =>
        {
            StatusText.Text  = "Kopiranje završeno.";
            PercentText.Text = "100%";
            SetProgress(1.0);
        });

        await Task.Delay(600);
    }

    // ── Progress helpers ───────────────────────────────────────────────────

    private void UpdateProgress(int done, int total, string currentFile)
    {
        // For example, 3 of 12 files gives 0.25, shown as "25%"; a total of 0 gives 0 instead of
        // dividing by zero.
        var pct = total > 0 ? (double)done / total : 0;
        Dispatcher.Invoke(() =>
        {
            StatusText.Text  = $"Kopiranje: {currentFile}";
            PercentText.Text = $"{pct * 100:F0}%";
            SetProgress(pct);
        });
    }

    private void SetProgress(double pct)
    {
        // Falls back to 384 when the parent is not a Grid; ActualWidth stays 0 until layout has
        // run.
        var trackWidth = (ProgressFill.Parent as System.Windows.Controls.Grid)?.ActualWidth ?? 384;
        ProgressFill.Width = Math.Max(0, trackWidth * pct);
    }

    // ── Lifecycle ──────────────────────────────────────────────────────────

    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (!_allowClose)
            e.Cancel = true;
    }
}
