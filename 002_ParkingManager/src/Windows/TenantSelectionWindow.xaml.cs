using System.Collections.Generic;
using System.Windows;
using lr;
using ParkingManagement.Shared.DTOs;
using ParkingManager.Services;

namespace ParkingManager.Windows;

/// <summary>
/// Okno, ve kterém uživatel vybírá firmu/pobočku (tenant), ve které chce pracovat.
///
/// Po úspěšném výběru (SwitchParkingAsync) se zavře s DialogResult = true.
/// </summary>
public partial class TenantSelectionWindow : Window
{
    private readonly List<TenantSummaryDto> _tenants;

    public TenantSelectionWindow(List<TenantSummaryDto> tenants)
    {
        InitializeComponent();
        _tenants = tenants;
        TenantList.ItemsSource = _tenants;
        // The same caption the button gets back after a failed selection.
        BtnOpen.Content = sr.KQ();
    }

    private void TenantList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        // Open stays disabled until a tenant is picked.
        BtnOpen.IsEnabled = TenantList.SelectedItem is not null;
    }

    private async void BtnOpen_Click(object sender, RoutedEventArgs e)
    {
        if (TenantList.SelectedItem is not TenantSummaryDto selected) return;

        // Disabled during the request so repeated clicks cannot send several selections.
        BtnOpen.IsEnabled = false;
        BtnOpen.Content = sr.jO();

        var (ok, _, error) = await ApiService.Instance.SwitchParkingAsync(selected.Id);
        if (ok)
        {
            // Setting DialogResult closes the window and reports success to the caller.
            DialogResult = true;
        }
        else
        {
            // On failure the window stays open and the button is restored so the user can retry or
            // pick another tenant.
            System.Windows.MessageBox.Show(error ?? sr.Kp(), sr.Bq(),
                MessageBoxButton.OK, MessageBoxImage.Warning);
            BtnOpen.Content = sr.KQ();
            BtnOpen.IsEnabled = true;
        }
    }
}
