/*
 * Loads the recycle bin from GetRecycleBinAsync when the window opens, and again after every
 * restore or permanent delete. Both actions use the selected entry's TenantId and go through
 * RunAsync, which shows the server's error and reloads either way. Only the permanent delete asks
 * for confirmation first.
 */
using System.Windows;
using System.Windows.Controls;
using ParkingManagement.Shared.DTOs;
using ParkingManager.Services;

namespace ParkingManager.Windows;

/// <summary>Deleted tenants, which can be restored or deleted for good.</summary>
public partial class RecycleBinWindow : Window
{
    public RecycleBinWindow()
    {
        InitializeComponent();
        Loaded += async (_, _) => await LoadAsync();
    }

    private async Task LoadAsync()
    {
        var entries = await ApiService.Instance.GetRecycleBinAsync();
        EntriesGrid.ItemsSource = entries;
        TxtCount.Text = $"Ukupno: {entries.Count}";
    }

    private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Both buttons follow the selection, and each click handler checks the selected item again
        // before acting.
        var selected = EntriesGrid.SelectedItem is RecycleBinTenantDto;
        BtnRestore.IsEnabled = selected;
        BtnDelete.IsEnabled = selected;
    }

    private async void OnRestoreClick(object sender, RoutedEventArgs e)
    {
        if (EntriesGrid.SelectedItem is not RecycleBinTenantDto entry) return;
        // The call starts here, as the argument is evaluated; RunAsync only awaits it.
        await RunAsync(ApiService.Instance.RestoreEntryAsync(entry.TenantId));
    }

    private async void OnDeleteClick(object sender, RoutedEventArgs e)
    {
        if (EntriesGrid.SelectedItem is not RecycleBinTenantDto entry) return;
        if (!MessageDialog.ShowQuestion(this, Title, $"Trajno obrisati {entry.TenantName}? Ovo se ne može poništiti.")) return;
        await RunAsync(ApiService.Instance.DeleteEntryAsync(entry.TenantId));
    }

    /// <summary>The server's refusal is shown as it comes; the list is reloaded either way.</summary>
    private async Task RunAsync(Task<(bool, string?)> action)
    {
        var (success, error) = await action;
        // A failure that comes with a null error text shows an empty message.
        if (!success) MessageDialog.ShowError(this, Title, error ?? string.Empty);
        await LoadAsync();
    }

    private void OnCloseClick(object sender, RoutedEventArgs e) => Close();
}
