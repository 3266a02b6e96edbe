/*
 * Reconnects to the server and drains the offline operation queue. The reconnect timer tick pings
 * the server with a five-second limit, then checks the licence, processes the queue, reloads data
 * and marks sessions synced. The automatic recovery path and the manual sync path both process the
 * queue, then push pending audit history, and mark sessions synced only if that push succeeded.
 * The refresh helpers swallow exceptions because they are async void and an escaped exception
 * would not reach a caller.
 */
using System;
using System.Threading;
using System.Windows;
using ParkingManager.Services;
using ParkingManager.Windows;

namespace ParkingManager
{
    public partial class MainWindow : Window
    {
        // ── Ponowne połączenie z serwerem ─────────────────────────────────────
        private async void ReconnectTimer_Tick(object? sender, EventArgs e)
        {
            bool reachable;
            try
            {
                // The five-second token keeps the ping from waiting indefinitely; a timeout
                // surfaces as an exception and counts as unreachable.
                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(5));
                await ApiService.Instance.PingAsync(cts.Token);
                reachable = true;
            }
            catch
            {
                reachable = false;
            }

            // While unreachable the timer keeps running, so the check repeats on the next tick.
            if (!reachable) return;

            // Stopping before the following awaits keeps further ticks from starting while the
            // licence check and sync are in progress.
            _reconnectTimer.Stop();

            bool? licenced = await ApiService.Instance.CheckLicenceAsync();
            // Only an explicit false shuts down; a null result is treated like a valid licence and
            // the reconnect continues.
            if (licenced == false)
            {
                // The session is cleared before the dialog and shutdown.
                SessionContext.Current.Clear();
                MessageDialog.ShowError(this,
                    "Brak aktywnej licencji na stanowisko sprzedaży.",
                    "Wymagane odpowiednie uprawnienia.");
                Application.Current.Shutdown();
                return;
            }

            SetSyncIndicator(true);
            var (synced, failed) = await OfflineSyncService.ProcessQueueAsync();

            if (synced > 0)
                ShowToast($"✓ Zsynchronizowano {synced} operacji z kolejki offline");

            if (failed > 0)
            {
                ShowToast($"⚠ Nie udało się zsynchronizować {failed} operacji z kolejki");
                // The last error is shown as an extra toast only when the service recorded one.
                var lastError = OfflineSyncService.GetLastSyncError();
                if (lastError != null)
                    ShowToast($"⚠ Synchronizacja przerwana: {lastError}");
            }

            SetSyncIndicator(false);

            bool reloaded = false;
            // A reload failure is swallowed and only recorded in reloaded.
            try { await LoadDataAsync(); reloaded = true; }
            catch { }

            // Sessions are marked synced only when the queue sent something and the reload
            // succeeded, so a failed reload leaves them to be retried.
            if (synced > 0 && reloaded)
                OfflineSyncService.MarkSessionsSynced();
        }

        // ── Odzyskiwanie zaległej synchronizacji ──────────────────────────────
        private async void RecoverPendingSync()
        {
            // Recovery runs only when online, with a non-empty queue and no sync already running.
            if (_isOfflineMode) return;
            if (OfflineSyncService.GetPendingCount() == 0) return;
            if (OfflineSyncService.IsSyncing) return;

            var (synced, failed) = await OfflineSyncService.ProcessQueueAsync();

            if (synced > 0)
            {
                bool historySynced = false;
                try { await LocalAuditService.SyncPendingAsync(); historySynced = true; }
                catch { }

                if (historySynced)
                    OfflineSyncService.MarkSessionsSynced();
            }

            SetSyncIndicator(false);

            // The offline flag is read again because it may have changed during the awaited queue
            // processing.
            if (failed > 0 && !_isOfflineMode)
            {
                var lastError = OfflineSyncService.GetLastSyncError();
                if (lastError != null)
                    ShowToast($"⚠ Synchronizacja przerwana: {lastError}");
            }
        }

        // ── Odświeżanie ───────────────────────────────────────────────────────
        private async void ReloadFromApi()
        {
            try { await LoadDataAsync(); }
            catch { }
        }

        private async void RefreshTick()
        {
            // Skips the tick while a refresh is still running, so refreshes do not overlap.
            if (_isRefreshing) return;

            try { await Refresh(); }
            catch { }
        }

        // ── Ręczna synchronizacja kolejki offline ─────────────────────────────
        private async void SyncNow()
        {
            SetSyncIndicator(true);
            var (synced, failed) = await OfflineSyncService.ProcessQueueAsync();

            if (synced > 0)
            {
                bool historySynced = false;
                try { await LocalAuditService.SyncPendingAsync(); historySynced = true; }
                catch { }

                // Sessions stay unmarked if the audit history push threw, so they are retried
                // later.
                if (historySynced)
                    OfflineSyncService.MarkSessionsSynced();

                ShowToast($"✓ Wysłano {synced} operacji offline na serwer");
            }

            if (failed > 0)
            {
                var lastError = OfflineSyncService.GetLastSyncError();
                if (lastError != null)
                    ShowToast($"⚠ Synchronizacja przerwana: {lastError}");
            }

            SetSyncIndicator(false);
        }
    }
}
