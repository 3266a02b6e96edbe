/*
 * Computes spot, session and floor counts once, from the lists passed in at construction. It then
 * fetches today's revenue from the server when the window loads. Nothing refreshes after that.
 */
using System.Windows;
using ParkingManager.DataModel.Enums;
using ParkingManager.Models;
using ParkingManager.Services;

namespace ParkingManager.Windows;

/// <summary>
/// Occupancy of the garage and of each floor, the running sessions and today's revenue, as the
/// main window holds them when it opens this window.
/// </summary>
public partial class DashboardWindow : Window
{
    public DashboardWindow(List<ParkingFloor> floors, List<ParkingSpot> spots, List<ParkingSession> sessions)
    {
        InitializeComponent();
        // Spots in any other status count toward the total but not in any of the three status
        // counts.
        TxtSpots.Text = $"Mjesta: {spots.Count}   Slobodno: {spots.Count(s => s.Status == SpotStatus.Free)}   " +
                        $"Zauzeto: {spots.Count(s => s.Status == SpotStatus.Occupied)}   Rezervisano: {spots.Count(s => s.Status == SpotStatus.Reserved)}";
        // Monthly sessions are counted only among the active ones.
        TxtSessions.Text = $"Aktivne sesije: {sessions.Count(s => s.IsActive)}   Mjesečni: {sessions.Count(s => s.IsActive && s.IsMonthly)}";
        FloorsGrid.ItemsSource = floors.Select(f => new FloorRow(
            f.Name,
            f.Spots.Count,
            f.Spots.Count(s => s.Status == SpotStatus.Free),
            f.Spots.Count(s => s.Status == SpotStatus.Occupied),
            f.Spots.Count(s => s.Status == SpotStatus.Reserved))).ToList();
        Loaded += async (_, _) =>
        {
            var revenue = await ApiService.Instance.GetTodayRevenueAsync();
            // A null result shows a dash. A value of 12.5 shows "12.50" followed by the current
            // currency symbol, such as "12.50 EUR".
            TxtRevenue.Text = "Današnji prihod: " + (revenue is { } r ? $"{r:0.00} {CurrencyService.Symbol}" : "—");
        };
    }

    private void OnCloseClick(object sender, RoutedEventArgs e) => Close();

    /// <summary>
    /// One grid row per floor, counted from that floor's own Spots list rather than from the spots
    /// argument.
    /// </summary>
    public record FloorRow(string Name, int Total, int Free, int Occupied, int Reserved);
}
