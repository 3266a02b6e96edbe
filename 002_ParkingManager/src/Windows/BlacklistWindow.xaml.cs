/*
 * Shows the server's blacklist sorted by plate. The user can add a plate with an optional reason
 * or remove the selected entry, and the list reloads after each successful change. Every reload
 * ends by syncing the local copy from the server.
 */
using System.Windows;
using System.Windows.Controls;
using ParkingManagement.Shared.DTOs;
using ParkingManager.Services;

namespace ParkingManager.Windows;

/// <summary>
/// The tenant's blacklist on the server. Every load also refreshes the local copy that the
/// barrier checks offline.
/// </summary>
public partial class BlacklistWindow : Window
{
    public BlacklistWindow()
    {
        InitializeComponent();
        // Loading starts only once the window has loaded, so the grid and the count text already
        // exist when they are set.
        Loaded += async (_, _) => await LoadAsync();
    }

    private async Task LoadAsync()
    {
        // A null result is shown as an empty grid with a count of 0.
        var entries = await ApiService.Instance.GetBlacklistAsync() ?? new();
        BlacklistGrid.ItemsSource = entries.OrderBy(entry => entry.LicensePlate).ToList();
        TxtCount.Text = $"Ukupno: {entries.Count}";
        // Runs after the grid is filled, so the server list is already on screen while the local
        // sync is still pending.
        await LocalBlacklistService.SyncFromServerAsync();
    }

    private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        => BtnRemove.IsEnabled = BlacklistGrid.SelectedItem is BlacklistEntryDto;

    private async void OnAddClick(object sender, RoutedEventArgs e)
    {
        // Example: " ab 12 " becomes "AB 12"; spaces inside the plate stay.
        var plate = TxtPlate.Text.Trim().ToUpperInvariant();
        if (plate.Length == 0)
        {
            MessageDialog.ShowWarning(this, Title, "Unesite tablice.");
            return;
        }
        // Disabled while the request runs so a second click cannot add the plate twice.
        BtnAdd.IsEnabled = false;
        try
        {
            var reason = TxtReason.Text.Trim();
            // A blank reason is sent as null rather than as an empty string.
            var (success, error) = await ApiService.Instance.AddToBlacklistAsync(plate, reason.Length == 0 ? null : reason);
            if (!success)
            {
                MessageDialog.ShowError(this, Title, error ?? string.Empty);
                return;
            }
            // Both inputs are cleared only after a successful add, so a failed attempt leaves them
            // in place to correct.
            TxtPlate.Text = TxtReason.Text = string.Empty;
            await LoadAsync();
        }
        finally { BtnAdd.IsEnabled = true; }
    }

    private async void OnRemoveClick(object sender, RoutedEventArgs e)
    {
        if (BlacklistGrid.SelectedItem is not BlacklistEntryDto entry) return;
        if (!MessageDialog.ShowQuestion(this, Title, $"Ukloniti {entry.LicensePlate} sa crne liste?")) return;
        // An error from removal is shown and returns before the reload; only a successful removal
        // reloads the list.
        try
        {
            await ApiService.Instance.RemoveFromBlacklistAsync(entry.Id);
        }
        catch (Exception ex)
        {
            MessageDialog.ShowError(this, Title, ex.Message);
            return;
        }
        await LoadAsync();
    }

    private void OnCloseClick(object sender, RoutedEventArgs e) => Close();
}
