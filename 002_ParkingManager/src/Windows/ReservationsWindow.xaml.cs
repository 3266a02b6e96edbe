/*
 * Shows the sessions passed to the constructor, filtered by the search box and sorted by
 * StartTime, newest first. The window holds the caller's lists, not copies, and hands the same
 * lists and pricing rule to SearchVehicleWindow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ParkingManager.Models;

namespace ParkingManager.Windows;

/// <summary>
/// The sessions the main window hands over, newest first. A double-click on a running session
/// opens the vehicle search on its plate, where the spot can be released.
/// </summary>
public partial class ReservationsWindow : Window
{
    private readonly List<ParkingSession> _sessions;
    private readonly List<ParkingSpot> _spots;
    private readonly PricingRule _pricing;

    public ReservationsWindow(List<ParkingSession> sessions, List<ParkingSpot> spots, PricingRule pricing)
    {
        InitializeComponent();
        _sessions = sessions;
        _spots = spots;
        _pricing = pricing;
        ApplyFilter();
        SearchBox.Focus();
    }

    private void ApplyFilter()
    {
        // The query is lowered, and each field is lowered too, so matching ignores case: "ab"
        // finds plate "AB-123", owner "Abel" or spot "Ab4". An empty query shows every session.
        var q = SearchBox.Text.Trim().ToLower();
        var rows = _sessions
            .Where(s => q.Length == 0
                || s.LicensePlate.ToLower().Contains(q)
                || s.OwnerName.ToLower().Contains(q)
                || s.SpotId.ToLower().Contains(q))
            .OrderByDescending(s => s.StartTime)
            .ToList();
        SessionsGrid.ItemsSource = rows;
        TxtCount.Text = $"Pronađeno: {rows.Count}";
    }

    private void OnSearchChanged(object sender, TextChangedEventArgs e) => ApplyFilter();

    private void OnGridDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // Sessions that are no longer active, or an empty selection, do nothing on double-click.
        if (SessionsGrid.SelectedItem is not ParkingSession { IsActive: true } session) return;
        // Show, not ShowDialog, so this window stays usable and each double-click opens another
        // search window.
        new SearchVehicleWindow(_spots, _sessions, _pricing, session.LicensePlate) { Owner = this }.Show();
    }

    private void OnCloseClick(object sender, RoutedEventArgs e) => Close();
}
