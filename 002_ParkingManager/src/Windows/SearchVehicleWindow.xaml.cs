/*
 * Lists parking spots that match a typed query and lets the operator release one through
 * ReleaseSpotDialog. PerformSearch runs again after every text change, every change of search type
 * and every finished release, over the spot list passed in, so changes a release makes to
 * ParkingSpot objects show in the grid. A release first tries to end the session and free the spot
 * on the server. The spot is then reset locally, and whatever the server did not confirm goes to
 * OfflineSyncService.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using lr;
using ParkingManager.DataModel.Enums;
using ParkingManager.Models;
using ParkingManager.Services;

namespace ParkingManager.Windows;

public partial class SearchVehicleWindow : Window
{
    private readonly List<ParkingSpot> _spots;
    private readonly List<ParkingSession> _sessions;
    private readonly PricingRule _pricing;

    public Action<string>? OnNotification { get; set; }

    /// <summary>
    /// When initialQuery is given it fills the box and hides the placeholder. The search runs
    /// either way, so an empty box opens with every occupied spot listed.
    /// </summary>
    public SearchVehicleWindow(List<ParkingSpot> spots, List<ParkingSession> sessions, PricingRule pricing, string? initialQuery = null)
    {
        InitializeComponent();
        _spots = spots;
        _sessions = sessions;
        _pricing = pricing;
        if (initialQuery != null)
        {
            SearchBox.Text = initialQuery;
            PlaceholderText.Visibility = Visibility.Collapsed;
        }
        PerformSearch(SearchBox.Text);
        SearchBox.Focus();
    }

    private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        PlaceholderText.Visibility = string.IsNullOrEmpty(SearchBox.Text) ? Visibility.Visible : Visibility.Collapsed;
        PerformSearch(SearchBox.Text);
    }

    private void TypeRadio_Checked(object sender, RoutedEventArgs e)
    {
        if (PlaceholderText == null) return; // still initialising
        PlaceholderText.Text = RadioRz.IsChecked == true ? sr.GA() : sr.fz();
        PerformSearch(SearchBox?.Text ?? string.Empty);
    }

    private void SearchBox_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            OpenFirstResult();
        }
    }

    private void OpenFirstResult()
    {
        // When nothing is selected, this falls back to the first row in grid order: the lowest
        // floor, then the lowest SpotId.
        var spot = ResultsGrid.SelectedItem as ParkingSpot
                ?? ResultsGrid.Items.OfType<ParkingSpot>().FirstOrDefault();
        if (spot == null) return;
        OpenRelease(spot);
    }

    private void OpenRelease(ParkingSpot spot)
    {
        var dlg = new ReleaseSpotDialog(spot, _pricing) { Owner = this };
        if (dlg.ShowDialog() != true) return;
        if (dlg.IsBlocked) return;
        // The plate is captured before FinishReleaseAsync clears LicensePlate, so the audit entry,
        // the offline queue entry and the notification still carry it.
        var plateForLog = spot.LicensePlate;
        // The release is not awaited, so OpenRelease returns while the server calls are still
        // pending.
        _ = FinishReleaseAsync(spot, dlg, plateForLog);
    }

    private async Task FinishReleaseAsync(ParkingSpot spot, ReleaseSpotDialog dlg, string plateForLog)
    {
        if (spot.ActiveSessionApiId != null)
        {
            try
            {
                // ActiveSessionApiId is cleared only when the server confirms that the session
                // ended. A false result or an exception leaves it set, and the code below then
                // queues the release.
                if (await ApiService.Instance.EndSessionAsync(
                    spot.ActiveSessionApiId.Value, dlg.SelectedPayment, dlg.IsPaid, dlg.FinalAmount))
                {
                    spot.ActiveSessionApiId = null;
                    _ = ApiService.Instance.LogAuditAsync(
                        AuditAction.SessionEnded,
                        sr.hH(), spot.SpotId,
                        $"{sr.hI()}{spot.SpotId}{sr.cq()}{plateForLog}{sr.cq()}{sr.hi()}{(dlg.IsPaid ? sr.fu() : sr.fU())}{sr.cq()}{dlg.FinalAmount.ToString(sr.Bj())}{sr.BX()}{SessionContext.Current.UserName}");
                }
            }
            catch { }
        }
        // The local reset runs even when the server calls failed; the release then waits in the
        // offline queue, which ends the session and frees the spot on the server later.
        var unendedSessionId = spot.ActiveSessionApiId;
        spot.Status         = SpotStatus.Free;
        spot.LicensePlate   = spot.CarModel = spot.OwnerName = spot.OwnerLastName =
                              spot.OwnerEmail = spot.OwnerPhone = string.Empty;
        spot.ReservedFrom   = spot.ReservedTo   = null;
        spot.IsPaid         = false;
        // Spots without an ApiId get only the local reset. Nothing is queued for them, and an
        // unended ActiveSessionApiId stays on the spot.
        if (spot.ApiId != null)
        {
            bool freedOnServer = false;
            try
            {
                freedOnServer = await ApiService.Instance.UpdateSpotSessionAsync(spot.ApiId.Value,
                    new ParkingManagement.Shared.Requests.Spots.UpdateSpotSessionRequest
                    {
                        Status = SpotStatus.Free
                    });
            }
            catch { }
            // Example: the session end throws but the spot update returns true. unendedSessionId
            // is still set, so the release is queued anyway. After queuing, the spot drops the
            // session ID and the queued entry carries it.
            if (!freedOnServer || unendedSessionId != null)
            {
                OfflineSyncService.EnqueueRelease(spot.ApiId.Value, unendedSessionId, dlg.SelectedPayment, dlg.IsPaid,
                    dlg.FinalAmount, spot.SpotId, plateForLog);
                spot.ActiveSessionApiId = null;
            }
        }
        OnNotification?.Invoke(
            $"{sr.hs()}{spot.SpotId}{sr.cq()}{plateForLog}{sr.cq()}{dlg.FinalAmount.ToString(sr.Bj())}{sr.BK()}");
        PerformSearch(SearchBox.Text);
    }

    private void PerformSearch(string? query)
    {
        // Both sides are lowercased with the current culture, so matching ignores case. The
        // no-results message shows the original, untrimmed query.
        var q = query?.ToLower().Trim() ?? string.Empty;
        bool byPlate = RadioRz?.IsChecked == true;

        IEnumerable<ParkingSpot> all;
        if (string.IsNullOrWhiteSpace(q))
        {
            // Empty query: show all occupied (non-Free) spots
            all = _spots.Where(s => s.Status != SpotStatus.Free);
        }
        else if (byPlate)
        {
            all = _spots.Where(s => s.LicensePlate.ToLower().Contains(q));
        }
        else
        {
            all = _spots.Where(s => s.CarModel.ToLower().Contains(q));
        }

        var results = all.OrderBy(s => s.Floor).ThenBy(s => s.SpotId).ToList();

        ResultsGrid.ItemsSource = results;

        // Auto-select single result so Enter works immediately
        if (results.Count == 1)
            ResultsGrid.SelectedIndex = 0;

        if (results.Count > 0) StatusText.Text = $"{sr.Gb()}{results.Count}{sr.GC()}";
        else StatusText.Text = string.IsNullOrWhiteSpace(q) ? sr.GB() : $"{sr.Ga()}{query}{sr.Dc()}";
    }

    private void ResultsGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (ResultsGrid.SelectedItem is ParkingSpot spot)
            OpenRelease(spot);
    }
}
