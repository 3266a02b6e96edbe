/*
 * Handles parking a car on a spot and releasing it again from the main window, reached through the
 * park button, the quick park and quick release commands, and an Enter search by license plate.
 * Every path ends in OpenSpotAsync or in the quick park dialog followed by ParkVehicleAsync. A
 * release clears the spot in memory, records it in the local released and offline sync stores, and
 * refreshes the layout. It then writes an audit entry and hands the values it captured beforehand
 * to ReleaseVehicleAsync. All paths share _selectedSpot, _allSpots, _floors and _pricingRule.
 */
using Microsoft.AspNetCore.SignalR.Client;
using ParkingManager.DataModel.Enums;
using ParkingManager.Models;
using ParkingManager.Services;
using ParkingManager.Windows;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace ParkingManager
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Opens the release dialog for an occupied or reserved spot, and the quick park dialog for
        /// a free one. On release, the spot's data is read first and only then wiped, because the
        /// offline queue, audit and server release calls below need the old plate, session id and
        /// start time.
        /// </summary>
        private async Task OpenSpotAsync(ParkingSpot spot, UIElement? sourceElement = null)
        {
            if (spot.Status != SpotStatus.Free)
            {
                ReleaseSpotDialog dialog = new(spot, this._pricingRule)
                {
                    Owner = this
                };

                bool? result = dialog.ShowDialog();
                // A null result (closed window) counts the same as a cancel. A blocked dialog also
                // leaves the spot untouched.
                if (result != true || dialog.IsBlocked) return;

                // These copies outlive the reset below. A spot with no ReservedFrom gets a start
                // time of now, so its session length is close to zero.
                var licensePlate = spot.LicensePlate;
                var sessionApiId = spot.ActiveSessionApiId;
                var reservedFrom = spot.ReservedFrom ?? DateTime.Now;

                // Zapisz completed session offline (przed czyszczeniem miejsca).
                if (spot.ApiId is { } completedApiId && dialog.IsPaid && dialog.FinalAmount > 0)
                {
                    // The condition is the same one used for the pending pickup entry, so an
                    // unpaid or zero-amount release stores no completed session here. It is still
                    // queued or released further down.
                    OfflineSyncService.SaveCompletedSession(
                        spotApiId: completedApiId,
                        spotId: spot.SpotId,
                        licensePlate: licensePlate,
                        startTime: reservedFrom,
                        endTime: DateTime.Now,
                        isMonthly: !spot.IsHourly,
                        isPaid: dialog.IsPaid,
                        amountPaid: dialog.FinalAmount);
                }

                // This resets the spot to an empty free state. IsHourly and ApiId are deliberately
                // left alone, so the later !spot.IsHourly and ApiId checks still describe the
                // session that just ended.
                spot.Status = SpotStatus.Free;
                // The session id was captured in sessionApiId before this, and that copy is what
                // EnqueueRelease and ReleaseVehicleAsync receive.
                spot.ActiveSessionApiId = null;
                spot.LicensePlate = string.Empty;
                spot.CarModel = string.Empty;
                spot.OwnerName = string.Empty;
                spot.OwnerLastName = string.Empty;
                spot.OwnerPhone = spot.OwnerEmail = string.Empty;
                spot.ReservedFrom = spot.ReservedTo = null;
                spot.IsPaid = false;

                // A spot without ApiId is cleared on screen only, and is not added to the
                // in-memory or persisted released list.
                if (spot.ApiId is { } releasedApiId)
                {
                    this._releasedSpotIds.Add(releasedApiId);
                    LocalReleasedSpotsService.Add(releasedApiId);
                }

                // Only a paid release with a positive amount is recorded in _cctvPendingPickup. A free or unpaid
                // release leaves no entry, and releasing the same spot again overwrites its
                // earlier amount.
                if (spot.ApiId is { } paidApiId && dialog.IsPaid && dialog.FinalAmount > 0)
                    this._cctvPendingPickup[paidApiId] = dialog.FinalAmount;

                // Uses the captured licensePlate because spot.LicensePlate is already empty. The
                // amount is printed with two decimals, so 12.5 shows as 12.50.
                this.ShowToast($"Kierowco, zwolniono miejsce {spot.SpotId} - {licensePlate} - {dialog.FinalAmount:F2} PLN");
                // With the selection cleared, the next park button click searches for a free spot
                // instead of reusing this one.
                this._selectedSpot = null;
                this.RefreshFloorTabs();
                // _allSpots is rebuilt as the flat list of all spots on all floors. The searches and
                // quick park below read _allSpots, not _floors.
                this._allSpots = this._floors.SelectMany(floor => floor.Spots).ToList();
                // Rendering comes after _allSpots is rebuilt so the layout, stats and status bar
                // all see the freed spot.
                this.RenderLayout();
                this.RefreshStats(null);
                this.UpdateStatusBar();

                if (spot.ApiId is { } apiId)
                {
                    // Only when no pending park could be turned into a close is a separate release
                    // queued. That release carries the session id and start time from before the
                    // reset.
                    if (!OfflineSyncService.TryConvertPendingParkToClose(
                            apiId, dialog.SelectedPayment, dialog.IsPaid, dialog.FinalAmount,
                            spot.SpotId, licensePlate, DateTime.Now, !spot.IsHourly))
                    {
                        OfflineSyncService.EnqueueRelease(apiId, sessionApiId, dialog.SelectedPayment, dialog.IsPaid,
                            dialog.FinalAmount, spot.SpotId, licensePlate, reservedFrom, !spot.IsHourly);
                    }

                    // The entry records the paid or unpaid state, the amount, the current user and
                    // whether the app is in offline mode.
                    LocalAuditService.Log(AuditAction.SessionEnded, "Wymeldowanie",
                        spot.SpotId,
                        $"{spot.SpotId} - {licensePlate} - {(dialog.IsPaid ? "Opłacono" : "Nieopłacono")} - {dialog.FinalAmount:F2} PLN - wg: {SessionContext.Current.UserName}",
                        this._isOfflineMode);
                    this.SetSyncIndicator(false);
                }

                // Runs for every confirmed release, including a spot without ApiId that skipped
                // the queue and audit above. All its arguments come from the captured values or
                // from the dialog.
                this.ReleaseVehicleAsync(spot.ApiId, sessionApiId, spot.SpotId, licensePlate, reservedFrom, !spot.IsHourly, dialog.SelectedPayment, dialog.IsPaid, dialog.FinalAmount);
            }
            else
            {
                // The floor name is that of the first floor whose spot list holds this spot. It is
                // null if no floor holds it.
                var dialog = new ParkingManager.Windows.QuickParkDialog(spot, this._pricingRule, this._floors.FirstOrDefault(f => f.Spots.Contains(spot))?.Name)
                {
                    Owner = this
                };

                // Parking happens only on an explicit true result. Every field the dialog
                // collected is passed on unchanged.
                if (dialog.ShowDialog() is true)
                    await this.ParkVehicleAsync(spot, dialog.LicensePlate, dialog.CarModel, dialog.SelectedPayment, dialog.SelectedType, dialog.IsMonthly, dialog.IsPaid, dialog.OwnerName, dialog.OwnerPhone, dialog.OwnerEmail, dialog.OwnerAddress, dialog.DateFrom, dialog.DateTo, dialog.Notes, dialog.CalculatedAmount, dialog.IsDaily);
            }
        }

        /// <summary>
        /// Lets the user edit prices, then pushes them to the server. On failure the local values
        /// stay in effect and the user is warned.
        /// </summary>
        private async void MenuPricing_Click(object? sender, RoutedEventArgs routedEventArgs)
        {
            // The dialog is told about offline mode, which it can use to change its own behaviour.
            var dialog = new PricingDialog(this._pricingRule, this._isOfflineMode);
            if (dialog.ShowDialog() == true)
            {
                // The server update sends _pricingRule, which the pricing dialog has worked on.
                var result = await ApiService.Instance.UpdatePricingRuleAsync(this._pricingRule);
                if (result.Success)
                {
                    // After a successful update the prices are reloaded from the server. If the
                    // reload returns null, the local _pricingRule is kept.
                    var updated = await ApiService.Instance.GetPricingRulesAsync();
                    if (updated != null)
                        this._pricingRule = updated;

                    LocalAuditService.Log(AuditAction.PricingChanged, "Aktualizacja cen", "", "Zmieniono ceny za godzinę i miesiąc - wg: " + SessionContext.Current.UserName, false);
                    this.ShowToast("Ceny zostały zaktualizowane na serwerze.");
                }
                else
                {
                    // The failure path keeps the locally edited _pricingRule. The message includes
                    // the server error, or a fallback text when none is given.
                    MessageBox.Show(
                        "Ceny zostały zapisane lokalnie, ale nie udało się je wysłać na serwer:\n\n" +
                        (result.Error ?? "Nieznany błąd") +
                        "\n\nPodawany rachunek drukuje się na cenach ze swojej lokalnej bazy. Najbezpieczniej sprawdzić, co dokładnie widnieje w tabeli 'Pricing' tej bazy — SQL Express tutaj zawsze, PostgreSQL na serwerze admina (jeśli tam uruchomiona kopia).",
                        "Ceny nie wysłane na serwer",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    // Only the text before the first colon of the error is shown. When Error is
                    // null, the toast ends right after the prefix.
                    this.ShowToast("Ceny zapisane lokalnie — serwer nie potwierdził zmiany: " + result.Error?.Split(':')[0]);
                }
            }
        }

        /// <summary>
        /// Picks a spot and opens the quick park dialog for it, with no release branch.
        /// </summary>
        private async Task QuickParkOnFreeSpotAsync()
        {
            ParkingSpot? spot;
            // A selected free spot is taken as it is. The future-reservation filter below applies
            // only to spots found by searching.
            if (this._selectedSpot?.Status == SpotStatus.Free)
            {
                spot = this._selectedSpot;
            }
            else
            {
                // Prefer free spot on currently selected floor
                var currentFloor = this._floors.ElementAtOrDefault(this._currentFloor)?.FloorNumber ?? 0;
                // Example: current floor index 1 with FloorNumber 2 picks the free spot on floor 2
                // with the lowest SpotId. An index past the end of _floors falls back to floor
                // number 0.
                spot = this._allSpots
                    .Where(g => g.Status == SpotStatus.Free && g.Floor == currentFloor && !IsFutureReservation(g))
                    .OrderBy(g => g.SpotId)
                    .FirstOrDefault();

                // Fallback: from whole garage
                if (spot == null && LocalAppConfig.Instance.QuickParkFromGarage)
                    spot = this._allSpots
                        .Where(g => g.Status == SpotStatus.Free && !IsFutureReservation(g))
                        .OrderBy(g => g.Floor)
                        .ThenBy(g => g.SpotId)
                        .FirstOrDefault();
            }

            // Reached when the floor search and, if enabled, the garage-wide search both find
            // nothing.
            if (spot == null)
            {
                MessageBox.Show("Brak wolnych miejsc parkingowych.",
                                "Informacja", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            var dialog = new ParkingManager.Windows.QuickParkDialog(spot, this._pricingRule, this._floors.FirstOrDefault(f => f.Spots.Contains(spot))?.Name)
            {
                Owner = this
            };

            if (dialog.ShowDialog() is true)
                await this.ParkVehicleAsync(spot, dialog.LicensePlate, dialog.CarModel, dialog.SelectedPayment, dialog.SelectedType, dialog.IsMonthly, dialog.IsPaid, dialog.OwnerName, dialog.OwnerPhone, dialog.OwnerEmail, dialog.OwnerAddress, dialog.DateFrom, dialog.DateTo, dialog.Notes, dialog.CalculatedAmount, dialog.IsDaily);
        }

        /// <summary>
        /// Acts on the selection: an occupied selected spot goes to the release flow, otherwise it
        /// runs the same spot search as QuickParkOnFreeSpotAsync.
        /// </summary>
        private async void BtnPark_Click(object? sender, RoutedEventArgs routedEventArgs)
        {
            // Any non-free status, such as reserved, counts as occupied here and opens the release
            // dialog.
            if (this._selectedSpot != null && this._selectedSpot.Status != SpotStatus.Free)
            {
                await this.OpenSpotAsync(this._selectedSpot, null);
                return;
            }

            ParkingSpot? spot;
            if (this._selectedSpot?.Status == SpotStatus.Free)
            {
                spot = this._selectedSpot;
            }
            else
            {
                // Prefer free spot on currently selected floor
                var currentFloor = this._floors.ElementAtOrDefault(this._currentFloor)?.FloorNumber ?? 0;
                spot = this._allSpots
                    .Where(g => g.Status == SpotStatus.Free && g.Floor == currentFloor && !IsFutureReservation(g))
                    .OrderBy(g => g.SpotId)
                    .FirstOrDefault();

                // Fallback: from whole garage
                if (spot == null && LocalAppConfig.Instance.QuickParkFromGarage)
                    spot = this._allSpots
                        .Where(g => g.Status == SpotStatus.Free && !IsFutureReservation(g))
                        .OrderBy(g => g.Floor)
                        .ThenBy(g => g.SpotId)
                        .FirstOrDefault();
            }

            if (spot == null)
            {
                MessageBox.Show("Brak wolnych miejsc parkingowych dostępnych do rezerwacji.",
                                "Informacja", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            var dialog = new ParkingManager.Windows.QuickParkDialog(spot, this._pricingRule, this._floors.FirstOrDefault(f => f.Spots.Contains(spot))?.Name)
            {
                Owner = this
            };

            if (dialog.ShowDialog() is true)
                await this.ParkVehicleAsync(spot, dialog.LicensePlate, dialog.CarModel, dialog.SelectedPayment, dialog.SelectedType, dialog.IsMonthly, dialog.IsPaid, dialog.OwnerName, dialog.OwnerPhone, dialog.OwnerEmail, dialog.OwnerAddress, dialog.DateFrom, dialog.DateTo, dialog.Notes, dialog.CalculatedAmount, dialog.IsDaily);
        }

        /// <summary>
        /// Lets the user search all spots for one to release, then runs the normal release flow on
        /// it.
        /// </summary>
        private async Task QuickReleaseAsync()
        {
            var dialog = new QuickReleaseSearchDialog(this._allSpots, this._floors) { Owner = this };
            // Both checks are needed, because the dialog can close with true without a spot
            // chosen.
            if (dialog.ShowDialog() == true && dialog.SelectedSpot != null)
                await this.OpenSpotAsync(dialog.SelectedSpot, null);
        }

        /// <summary>
        /// On Enter, searches occupied spots by license plate, then opens the single match directly
        /// or shows the list window for several.
        /// </summary>
        private async void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter) return;
            var licensePlate = this.TxtSearch.Text?.Trim();
            if (string.IsNullOrEmpty(licensePlate)) return;

            bool serverOnly = this.ToggleSearchMode.IsChecked == true;
            // The match is a case-insensitive substring test. For example, "wa1" matches
            // "WA12345". Free spots and spots with a blank plate never match.
            string lowered = licensePlate.ToLower();
            var results = serverOnly
                ? this._allSpots.Where(s => s.Status != SpotStatus.Free
                                     && !string.IsNullOrWhiteSpace(s.LicensePlate)
                                     && s.LicensePlate.ToLower().Contains(lowered)).ToList()
                : this._allSpots.Where(s => s.Status != SpotStatus.Free
                                     && !string.IsNullOrWhiteSpace(s.LicensePlate)
                                     && s.LicensePlate.ToLower().Contains(lowered)).ToList();

            // No match turns the status text red and keeps the search text so the user can correct
            // it.
            if (results.Count == 0)
            {
                this.TxtSearchStatus.Text = $"[!] Brak wyników: {licensePlate}";
                this.TxtSearchStatus.Foreground = new SolidColorBrush(Color.FromRgb(220, 80, 80));
                return;
            }

            this.TxtSearchStatus.Text = $"[+] Znaleziono wyników: {results.Count}";
            this.TxtSearchStatus.Foreground = new SolidColorBrush(Color.FromRgb(80, 200, 80));

            // A single match skips the list and goes straight to OpenSpotAsync, which chooses
            // release or park by the spot's status.
            if (results.Count == 1)
            {
                await this.OpenSpotAsync(results[0], null);
                // The reload starts without being awaited, so the search box is cleared right away
                // while data still loads.
                _ = this.LoadDataAsync();
                this.TxtSearch.Text = "";
                this.TxtSearchStatus.Text = "";
            }
            else
            {
                // Several matches open a modal list, and its notifications are shown as toasts in
                // this window.
                var win = new SearchVehicleWindow(this._allSpots, this._sessions, this._pricingRule, licensePlate)
                {
                    Owner = this,
                    OnNotification = msg => this.ShowToast(msg)
                };
                win.ShowDialog();
                // Runs after the modal list closes, reloading data the same way as the
                // single-match path.
                _ = this.LoadDataAsync();
                this.TxtSearch.Text = "";
                this.TxtSearchStatus.Text = "";
            }
        }
    }
}
