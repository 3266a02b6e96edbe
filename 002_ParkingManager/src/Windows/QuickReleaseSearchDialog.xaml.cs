/*
 * Lets the user pick one non-free parking spot to release by filtering those spots on license
 * plate. The constructor keeps only spots whose status is not Free, and every edit of the search
 * box reruns PopulateResults, which rebuilds the observable row list bound to ResultsList.
 * Keyboard, double-click and button paths all end in ConfirmSelection, which stores the chosen
 * spot in SelectedSpot and sets DialogResult to true. Cancel and Escape close without setting it,
 * so SelectedSpot stays null.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using ParkingManager.DataModel.Enums;
using ParkingManager.Models;

namespace ParkingManager.Windows;

/// <summary>
/// Display row for one spot, holding preformatted floor and time text plus the source spot that
/// ConfirmSelection hands back.
/// </summary>
public class ReleaseSpotRow
{
    public required string SpotId { get; init; }
    public required string LicensePlate { get; init; }
    public required string CarModel { get; init; }
    public required string FloorStr { get; init; }
    public required string TimeStr { get; init; }
    public required ParkingSpot Spot { get; init; }
}

public partial class QuickReleaseSearchDialog : Window
{
    public ParkingSpot? SelectedSpot { get; private set; }

    private readonly List<ParkingSpot> _allReserved;
    private readonly List<ParkingFloor> _allFloors;
    private readonly ObservableCollection<ReleaseSpotRow> _filteredItems = new();

    public QuickReleaseSearchDialog(List<ParkingSpot> allSpots, List<ParkingFloor> allFloors)
    {
        InitializeComponent();

        // The list is filtered once here, so status changes made after the dialog opens are not
        // reflected in later searches.
        _allReserved = allSpots.Where(s => s.Status != SpotStatus.Free).ToList();
        _allFloors = allFloors;

        ResultsList.ItemsSource = _filteredItems;

        Loaded += (_, _) =>
        {
            SearchBox.Focus();
            // An empty query lists every non-free spot when the dialog first appears.
            PopulateResults(string.Empty);
        };
    }

    private void PopulateResults(string query)
    {
        _filteredItems.Clear();

        // Matching is a case-insensitive substring test, so query " ab1 " becomes "AB1" and
        // matches plate "xab12".
        string trimmedQuery = query.Trim().ToUpperInvariant();
        IEnumerable<ParkingSpot> filtered = string.IsNullOrEmpty(trimmedQuery)
            ? _allReserved
            : _allReserved.Where(s => s.LicensePlate.ToUpperInvariant().Contains(trimmedQuery)).ToList();

        ResultsCountLabel.Text = filtered.Count() > 0 ? $"{filtered.Count()} spot(s) found." : "No occupied spots match.";

        foreach (var spot in filtered.OrderBy(s => s.SpotId))
        {
            var floor = _allFloors.FirstOrDefault(f => f.FloorNumber == spot.Floor);
            // When no ParkingFloor has the spot's floor number, floor 3 shows as "Floor 3" and
            // floor 0 shows as "N/A".
            string floorName = floor?.Name ?? (spot.Floor != 0 ? $"Floor {spot.Floor}" : "N/A");

            _filteredItems.Add(new ReleaseSpotRow
            {
                SpotId = spot.SpotId,
                LicensePlate = spot.LicensePlate,
                CarModel = spot.CarModel,
                FloorStr = floorName,
                TimeStr = spot.ReservedFrom.HasValue ? $"Since {spot.ReservedFrom.Value:HH:mm}" : string.Empty,
                Spot = spot
            });
        }

        // Preselecting a lone match lets Enter or Down in the search box release it at once.
        if (_filteredItems.Count == 1)
        {
            ResultsList.SelectedIndex = 0;
        }
    }

    private void SearchBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        PopulateResults(SearchBox.Text);
    }

    private void SearchBox_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Down || e.Key == Key.Enter)
        {
            if (_filteredItems.Count == 1)
            {
                ConfirmSelection();
            }
            else
            {
                FocusResultsList();
            }
            e.Handled = true;
        }
    }

    private void ResultsList_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            ConfirmSelection();
            e.Handled = true;
        }
    }

    private void ResultsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (ResultsList.SelectedItem != null)
        {
            ConfirmSelection();
        }
    }

    private void ReleaseBtn_Click(object sender, RoutedEventArgs e)
    {
        ConfirmSelection();
    }

    private void CancelBtn_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void ConfirmSelection()
    {
        if (ResultsList.SelectedItem is ReleaseSpotRow row)
        {
            SelectedSpot = row.Spot;
            // Setting DialogResult closes the window. With no row selected, nothing happens and
            // the dialog stays open.
            DialogResult = true;
        }
    }

    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            Close();
        }
    }

    private void FocusResultsList()
    {
        if (_filteredItems.Count == 0)
        {
            return;
        }
        // Makes sure ScrollIntoView below gets a valid index.
        if (ResultsList.SelectedIndex < 0)
        {
            ResultsList.SelectedIndex = 0;
        }
        ResultsList.ScrollIntoView(ResultsList.Items[ResultsList.SelectedIndex]);
        // Moves keyboard focus from the search box to the next element in tab order.
        SearchBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
    }
}
