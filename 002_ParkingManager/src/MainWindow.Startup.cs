/*
 * Startup sequence and timer handlers for the main window. On load it refreshes, starts the
 * heartbeat and awaits the price-list cache, then starts recovery and sync work. Some of that work
 * is awaited and some runs in the background. Both heartbeat handlers check the shared
 * _heartbeatStopped flag before contacting the server.
 */
using ParkingManager.LocalDb;
using ParkingManager.Services;
using ParkingManagement.Shared;
using ParkingManager.DataModel;
using System;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ParkingManager
{
    public partial class MainWindow : Window
    {
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            await Refresh();

            StartHeartbeat();

            // The task is discarded, so loading goes on without waiting for the backup.
            _ = Task.Run(LocalBackupService.RunIfEnabled);

            await LoadPriceListsCache();

            // After the first load: the update check and its banner, the licence banner, the
            // sessions the server ended while this station was away, the blacklist copy for the
            // offline plate check, and any queue left unsent.
            _ = InitializeUpdatesAsync();
            _ = RefreshLicenceBannerAsync();
            // Awaited, so this finishes before the blacklist sync and RecoverPendingSync start.
            await OfflineSyncService.RecoverFromServerAsync();
            _ = LocalBlacklistService.SyncFromServerAsync();
            RecoverPendingSync();
        }

        private async void Heartbeat(object sender, EventArgs e)
        {
            if (_heartbeatStopped)
                return;

            await ApiService.Instance.SendHeartbeatAsync();
        }

        private async void WsHeartbeat(object? sender, EventArgs e)
        {
            if (_heartbeatStopped)
            {
                // Stopping the timer ends further ticks instead of returning on each one.
                _wsHeartbeatTimer.Stop();
                return;
            }
            try
            {
                // The token cancels after 3 seconds, so a slow ping ends in the catch block like a
                // failed one.
                using var ctsP = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(3));
                await ApiService.Instance.PingAsync(ctsP.Token);
            }
            catch
            {
                // Ping falhou → perdeu ligação
                _wsHeartbeatTimer.Stop();
                SetConnectionState(false);
                // Each call is wrapped so that a failure in one still lets the sync message be
                // cleared.
                try { await RefreshSyncInfoAsync(); } catch { }
                try { UpdateStatusBar(); } catch { }
                ShowSyncMessage("");
            }
        }

        private void Clock_Tick(object? sender, EventArgs e)
        {
            TxtClock.Text = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
        }

        internal static SolidColorBrush BrushFromHex(string hex)
        {
            try
            {
                // For example, "#FF0000" gives red; any string the converter rejects gives
                // Transparent.
                return new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
            }
            catch
            {
                return Brushes.Transparent;
            }
        }

        private void Panel_Click(object? sender, EventArgs e)
        {
            TogglePanel();
        }

        private void RefreshOnUiThread()
        {
            // Invoke blocks the calling thread until RefreshTick has run on the UI thread.
            Dispatcher.Invoke(new Action(RefreshTick));
        }
    }
}
