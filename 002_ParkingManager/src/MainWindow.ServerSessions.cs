/*
 * Keeps the window's spots, sessions and pricing in step with the server while the operator can
 * keep working offline. Parking is applied locally first and queued in OfflineSyncService, and the
 * server call follows; queue entries are marked synced only after the server accepts them.
 * LoadDataAsync is the shared refresh that rebuilds _floors, _sessions and _allSpots and redraws
 * the view; the sync button and session end call it after success, and session start calls it when
 * auto refresh is on. Sessions are marked synced only when that refresh also succeeds.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ParkingManagement.Shared.Requests.Spots;
using ParkingManager.DataModel.Enums;
using ParkingManager.Models;
using ParkingManager.Services;
using ParkingManager.Windows;

namespace ParkingManager
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Queued offline work is pushed before the reload, so the refreshed data already contains
        /// what was just sent; with nothing pending only the reload runs.
        /// </summary>
        private async void SyncNowButton_Click(object sender, RoutedEventArgs e)
        {
            // The button stays disabled for the whole sync; the end of the handler re-enables it only
            // while _isOfflineMode is false.
            BtnSyncNow.IsEnabled = false;
            SetSyncIndicator(true);
            int pendingCount = OfflineSyncService.GetPendingCount();
            int syncedCount = 0;
            if (pendingCount > 0)
            {
                // For example, 5 pending with 3 accepted and 2 rejected shows two toasts, and the
                // second is followed by the last recorded error if there is one.
                var (synced, failed) = await OfflineSyncService.ProcessQueueAsync();
                syncedCount = synced;
                if (syncedCount > 0)
                    ShowToast(lr.sr.ha() + syncedCount + lr.sr.hB());
                if (failed > 0)
                {
                    ShowToast(lr.sr.Bk() + failed + lr.sr.hb());
                    string lastError = OfflineSyncService.GetLastSyncError();
                    if (lastError != null)
                        ShowToast(lr.sr.hC() + lastError);
                }
            }
            bool refreshed = false;
            // A failed reload is swallowed so that the button and the indicator are still restored
            // below.
            try
            {
                await LoadDataAsync();
                refreshed = true;
            }
            catch { }
            // Sessions are marked synced only if something was pushed and the reload worked, so
            // after a failed refresh they wait for a later run.
            if (syncedCount > 0 && refreshed)
                OfflineSyncService.MarkSessionsSynced();
            BtnSyncNow.IsEnabled = !_isOfflineMode;
            SetSyncIndicator(false);
        }

        /// <summary>
        /// Floors, sessions, pricing and revenue are requested together. If any request throws,
        /// Task.WhenAll rethrows, so none of the results below are applied.
        /// </summary>
        private async Task LoadDataAsync()
        {
            // All four requests start before any await, so they run concurrently.
            var floorsTask = ApiService.Instance.GetAllFloorsAsync();
            var sessionsTask = ApiService.Instance.GetRecentSessionsAsync();
            var pricingTask = ApiService.Instance.GetPricingRulesAsync();
            var revenueTask = ApiService.Instance.GetTodayRevenueAsync();
            await Task.WhenAll(floorsTask, sessionsTask, pricingTask, revenueTask);

            var floors = floorsTask.Result;
            if (floors != null)
            {
                // Local releases are applied to the fresh floors before those floors replace the
                // local ones.
                ApplyLocalReleases(floors);
                // The list is refilled in place: the section map's renderer holds it.
                _floors.Clear();
                _floors.AddRange(floors);
                // The sessions call answers an empty list when it fails, so they are taken only
                // with floors from the server.
                _sessions = sessionsTask.Result;
                // _allSpots is a flattened copy of every floor's spots and has to be rebuilt
                // whenever _floors changes.
                _allSpots = _floors.SelectMany(floor => floor.Spots).ToList();
                _lastLoadTime = DateTime.Now;
                string tenantId = SessionContext.Current.TenantId?.ToString();
                // Realtime start is handed to the thread pool without being awaited, so the load
                // does not wait on it; it is called on every load that returns floors.
                if (tenantId != null)
                    Task.Run(() => StartRealtime(tenantId));
                // Floors arriving while _isOfflineMode is set report the connection as up again.
                if (_isOfflineMode)
                    SetConnectionState(true);
            }

            var pricing = pricingTask.Result;
            if (pricing != null)
            {
                // _pricingLoaded is false until the first pricing arrives, so the first load never raises the
                // pricing-change message.
                if (_pricingLoaded && HasPricingChanged(_pricingRule, pricing))
                    ShowToast(lr.sr.hn());
                _pricingRule = pricing;
                _pricingLoaded = true;
            }
            // Rendering and stats run even when floors or pricing came back null, and the previous
            // values are kept.
            RenderLayout();
            RefreshStats(revenueTask.Result);
        }

        private async Task ParkVehicleAsync(ParkingSpot spot, string licensePlate, string carModel, string notes, SpotType spotType, bool isMonthly, string ownerName, string ownerPhone, string ownerEmail, DateTime? reservedFrom, DateTime? reservedTo, string sessionNote, PaymentMethod paymentMethod, bool isPaid, decimal amount, bool isSpecial)
        {
            // A spot without a server id can't be queued or started on the server, so it is left
            // unchanged.
            if (!spot.ApiId.HasValue) return;

            spot.LicensePlate = licensePlate;
            spot.CarModel = carModel;
            spot.Notes = notes;
            spot.Type = spotType;
            spot.Status = SpotStatus.Occupied;
            spot.IsHourly = !isMonthly;
            spot.OwnerName = ownerName;
            spot.OwnerPhone = ownerPhone;
            spot.OwnerEmail = ownerEmail;
            // Monthly parking starts on the given date, or today at midnight, and keeps the chosen
            // end; hourly parking starts now and has no end.
            spot.ReservedFrom = isMonthly ? (reservedFrom ?? DateTime.Today) : DateTime.Now;
            spot.ReservedTo = isMonthly ? reservedTo : null;

            // An amount is sent only when the spot is both paid and monthly; for example, paid
            // hourly parking with 20 sends 0.
            OfflineSyncService.EnqueuePark(spot.ApiId.Value, licensePlate, carModel, ownerName, ownerPhone, ownerEmail, sessionNote, isMonthly, paymentMethod, isPaid, isPaid && isMonthly ? amount : 0m, spot.ReservedFrom, spot.ReservedTo, spotType, isSpecial);
            SetSyncIndicator(false);

            if (LocalAppConfig.Instance.PrintEntryTicket)
                ThermalTicketService.PrintEntryTicket(spot.SpotId, licensePlate, DateTime.Now);

            // The view switches to the floor holding the spot; an index of -1 (not found) leaves
            // the current floor as it is.
            int floorIndex = _floors.FindIndex(floor => floor.Spots.Contains(spot));
            if (floorIndex >= 0)
                _currentFloor = floorIndex;
            _selectedSpot = null;
            RefreshFloorTabs();
            _allSpots = _floors.SelectMany(floor => floor.Spots).ToList();
            RenderLayout();
            RefreshStats(null);
            UpdateStatusBar();
            ShowToast(lr.sr.hz() + spot.SpotId + lr.sr.W() + licensePlate + (string.IsNullOrEmpty(carModel) ? lr.sr.w() : lr.sr.an() + carModel + lr.sr.Cj()));

            // This question blocks the handler, so the server start below waits until it is
            // answered.
            if (isMonthly && !LocalAppConfig.Instance.DisableMonthlyPrintPopup && MessageDialog.ShowQuestion(this, lr.sr.IA(), lr.sr.Ia()))
                OpenReservationPdf(spot);

            // The task is discarded, so server errors never reach this method; the queued park
            // stays in the queue for the sync button.
            _ = StartSessionOnServerAsync(spot, licensePlate, carModel, ownerName, ownerPhone, ownerEmail, sessionNote, isMonthly, paymentMethod, isPaid, isPaid && isMonthly ? amount : 0m, spotType, isSpecial);
        }

        private async Task StartSessionOnServerAsync(ParkingSpot spot, string licensePlate, string carModel, string ownerName, string ownerPhone, string ownerEmail, string sessionNote, bool isMonthly, PaymentMethod paymentMethod, bool isPaid, decimal amount, SpotType spotType, bool isSpecial)
        {
            // The call is skipped while offline or while the queue is being processed, which
            // leaves the queued park to the sync.
            if (!spot.ApiId.HasValue || _isOfflineMode || OfflineSyncService.IsSyncing) return;

            bool started = false;
            try
            {
                Guid? sessionId = await ApiService.Instance.StartSessionAsync(spot.ApiId.Value, licensePlate, carModel, ownerName, ownerPhone, isMonthly, paymentMethod, isPaid, amount, ownerEmail, isSpecial, sessionNote);
                if (sessionId.HasValue)
                {
                    // The server's session id is stored on the spot so the session can be referred
                    // to later.
                    spot.ActiveSessionApiId = sessionId.Value;
                    // The queued park is marked synced as soon as the start succeeds, before the
                    // monthly update is sent.
                    OfflineSyncService.MarkParkSynced(spot.ApiId.Value, sessionId.Value);
                    started = true;
                    if (isMonthly)
                    {
                        // A monthly session gets a second call that stores the owner, the dates
                        // and the paid flag on the spot.
                        await ApiService.Instance.UpdateSpotSessionAsync(spot.ApiId.Value, new UpdateSpotSessionRequest
                        {
                            Status = SpotStatus.Occupied,
                            OwnerName = ownerName,
                            OwnerPhone = ownerPhone,
                            OwnerEmail = ownerEmail,
                            LicensePlate = licensePlate,
                            CarModel = carModel,
                            ReservedFrom = spot.ReservedFrom,
                            ReservedTo = spot.ReservedTo,
                            IsPaid = isPaid,
                            IsMonthly = true
                        });
                    }
                    LocalAuditService.Log(AuditAction.SessionStarted, lr.sr.hH(), spot.SpotId, lr.sr.IB() + spot.SpotId + lr.sr.cq() + licensePlate + (isMonthly ? lr.sr.IC() : lr.sr.Ib()) + lr.sr.cq() + SessionContext.Current.UserName, false);
                }
            }
            catch { }

            SetSyncIndicator(false);
            // The refresh runs only after a successful start and only with AutoRefresh on; null
            // Settings counts as off.
            if (started && (SessionContext.Current.Settings?.AutoRefresh ?? false))
                await LoadDataAsync();
        }

        private async Task EndSessionOnServerAsync(Guid? spotApiId, Guid? sessionApiId, PaymentMethod paymentMethod, bool isPaid, decimal amount)
        {
            if (!spotApiId.HasValue || _isOfflineMode) return;
            // Without a session id there is no server session to end.
            if (!sessionApiId.HasValue) return;

            bool confirmed = false;
            try
            {
                await ApiService.Instance.EndSessionAsync(sessionApiId.Value, paymentMethod, isPaid, amount);
                // If the server refuses to free the spot, the method returns without marking the
                // queue, so the release stays queued.
                if (!await ApiService.Instance.UpdateSpotSessionAsync(spotApiId.Value, new UpdateSpotSessionRequest { Status = SpotStatus.Free }))
                    return;
                // Queue entries are marked only once both the end call and the free call have
                // succeeded.
                OfflineSyncService.MarkSessionServerConfirmed(spotApiId.Value, sessionApiId.Value);
                OfflineSyncService.MarkReleaseQueueEntrySynced(spotApiId.Value);
                confirmed = true;
            }
            catch { }
            if (!confirmed) return;

            // A confirmed release drops any CCTV pickup still pending for that spot.
            if (spotApiId.HasValue)
                _cctvPendingPickup.Remove(spotApiId.Value);

            bool refreshed = false;
            try
            {
                await LoadDataAsync();
                refreshed = true;
            }
            catch { }
            // As in the sync button, sessions count as synced only after the refresh has
            // succeeded.
            if (refreshed)
                OfflineSyncService.MarkSessionsSynced();
            SetSyncIndicator(false);
        }

        private async Task UpdateSpotSessionOnServerAsync(Guid spotApiId, UpdateSpotSessionRequest request)
        {
            if (_isOfflineMode) return;
            try
            {
                // The queued update is marked synced only when the server returns true; a false
                // result or an exception leaves it for the sync.
                if (await ApiService.Instance.UpdateSpotSessionAsync(spotApiId, request))
                    OfflineSyncService.MarkUpdateSessionQueueEntrySynced(spotApiId);
            }
            catch { }
            SetSyncIndicator(false);
        }

        private async void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            new UpdateDialog(UpdateService.Instance) { Owner = this }.ShowDialog();
            RefreshUpdateIndicator();
            // After the dialog closes, a download starts only if an update exists, isn't ready yet
            // and isn't already downloading.
            if (!UpdateService.Instance.HasUpdate || UpdateService.Instance.UpdateReady || UpdateService.Instance.IsDownloading)
                return;
            await UpdateService.Instance.DownloadAsync(null);
            // The indicator is refreshed again so it shows the state after the download.
            RefreshUpdateIndicator();
        }
    }
}
