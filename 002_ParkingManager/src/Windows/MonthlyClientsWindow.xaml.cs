/*
 * Shows active monthly parking clients in a grid, filtered by a status combo box and a free-text
 * search, and lets the operator extend a client's paid period or end the session. Data comes from
 * ApiService.Instance. _allSessions keeps the last fetched list, and ApplyFilters rebuilds
 * _filteredSessions from it. After every successful extend or end, the window fetches the list
 * again and reapplies the current filters, so the grid reflects the server state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ParkingManager.Models;
using ParkingManager.Services;

namespace ParkingManager.Windows
{
    public partial class MonthlyClientsWindow : Window
    {
        /// <summary>
        /// Filters never change this list, so changing a filter or the search text needs no new API
        /// call.
        /// </summary>
        private List<ParkingSession> _allSessions = new();
        private List<ParkingSession> _filteredSessions = new();

        public MonthlyClientsWindow()
        {
            InitializeComponent();
            // Loading starts on Loaded rather than in the constructor, so the first ApplyFilters
            // runs after the window is shown.
            Loaded += async (_, _) => await LoadDataAsync();
        }

        private async Task LoadDataAsync()
        {
            _allSessions = await ApiService.Instance.GetActiveMonthlySessionsAsync();
            ApplyFilters();
        }

        private void ApplyFilters()
        {
            // A filter event raised before the grid exists does nothing here; the first real pass
            // comes from LoadDataAsync.
            if (MonthlyClientsGrid == null) return;

            IEnumerable<ParkingSession> filtered = _allSessions.AsEnumerable();

            // Фильтр по статусу
            int selectedIndex = FilterStatusCombo.SelectedIndex;
            // Index 0, or any index other than 1 and 2, applies no status filter. The match
            // compares localized label text, so it only works while StatusLabel is built from the
            // same Loc strings.
            switch (selectedIndex)
            {
                case 1: // Только активные
                    filtered = filtered.Where(s => s.StatusLabel == Loc.Status_ActiveLabel);
                    break;
                case 2: // Только просроченные
                    filtered = filtered.Where(s => s.StatusLabel == Loc.Status_OverdueLabel);
                    break;
            }

            // Поиск по тексту
            string search = FilterSearchBox?.Text?.ToLower() ?? string.Empty;
            // The text is lowercased but not trimmed, so " ab" searches with its leading space,
            // while an all-whitespace box means no search.
            if (!string.IsNullOrWhiteSpace(search))
            {
                // A null email counts as empty, so clients without one can still match on plate,
                // name or phone; for example, "ab" matches plate "AB123" through the lowercased
                // comparison.
                filtered = filtered.Where(s =>
                    s.LicensePlate.ToLower().Contains(search) ||
                    s.OwnerName.ToLower().Contains(search) ||
                    s.OwnerPhone.ToLower().Contains(search) ||
                    (s.CustomerEmail ?? "").ToLower().Contains(search));
            }

            // Ascending by paid-until date puts the clients whose payment runs out first at the
            // top; ToList gives the grid a fixed snapshot.
            _filteredSessions = filtered.OrderBy(s => s.MonthlyPaidUntil).ToList();
            MonthlyClientsGrid.ItemsSource = _filteredSessions;

            // The label is built as prefix, count and suffix, for example Found + 3 + Records.
            TxtCount.Text = $"{Loc.MonthClients_Found}{_filteredSessions.Count}{Loc.MonthClients_Records}";
        }

        private void FilterChanged(object sender, SelectionChangedEventArgs e) => ApplyFilters();
        private void FilterSearch_TextChanged(object sender, TextChangedEventArgs e) => ApplyFilters();

        /// <summary>
        /// Reloads from the API and keeps the current status and search filters.
        /// </summary>
        private async void BtnRefresh_Click(object sender, RoutedEventArgs e) => await LoadDataAsync();

        private void MonthlyClientsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both action buttons need a selected session, since their handlers act on
            // SelectedItem.
            var selected = MonthlyClientsGrid.SelectedItem is ParkingSession;
            BtnExtend.IsEnabled = selected;
            BtnEndSession.IsEnabled = selected;
        }

        private async void BtnExtend_Click(object sender, RoutedEventArgs e)
        {
            if (MonthlyClientsGrid.SelectedItem is ParkingSession session)
            {
                // The dialog's suggested amount is the current monthly rate, or the session's
                // previous AmountPaid when no pricing rule comes back.
                var currentRule = await ApiService.Instance.GetPricingRulesAsync();
                var dialog = new ExtendMonthlyDialog(
                    session.OwnerName,
                    session.LicensePlate,
                    session.MonthlyPaidUntil,
                    currentRule?.MonthlyRate ?? session.AmountPaid)
                {
                    Owner = this
                };

                if (dialog.ShowDialog() == true)
                {
                    bool success = await ApiService.Instance.PayMonthlySessionAsync(
                        session.Id, dialog.AmountPaid, dialog.SelectedPayment, dialog.IsPaid);

                    if (success)
                    {
                        // The list is reloaded before the message box, so the new paid-until date
                        // is already shown when the operator confirms.
                        await LoadDataAsync();
                        MessageBox.Show(
                            Loc.MonthClients_Extended,
                            Loc.Common_Ok,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
                    }
                    else
                    {
                        MessageBox.Show(
                            Loc.MonthClients_ExtendError,
                            Loc.Common_Error,
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                    }
                }
            }
        }

        private async void BtnEndSession_Click(object sender, RoutedEventArgs e)
        {
            if (MonthlyClientsGrid.SelectedItem is ParkingSession session)
            {
                var result = MessageBox.Show(
                    $"{Loc.MonthClients_EndConfirmText}{session.OwnerName}{Loc.MonthClients_EndConfirmPlate}{session.LicensePlate}{Loc.MonthClients_EndConfirmRefund}",
                    Loc.MonthClients_EndConfirmTitle,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    // The session is closed with its stored payment method, paid flag and amount;
                    // the operator enters nothing new here.
                    bool ok = await ApiService.Instance.EndSessionAsync(session.Id, session.Payment, session.IsPaid, session.AmountPaid);
                    if (ok)
                    {
                        await LoadDataAsync();

                        // Обновляем выручку на главном окне
                        if (Application.Current.MainWindow is MainWindow mainWindow)
                        {
                            // Today's revenue is fetched and pushed to the main window only when
                            // that window is a MainWindow.
                            var revenue = await ApiService.Instance.GetTodayRevenueAsync();
                            mainWindow.RefreshLayoutAndRevenue(revenue);
                        }

                        MessageBox.Show(
                            Loc.MonthClients_Ended,
                            Loc.Common_Ok,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
                    }
                    else
                    {
                        MessageBox.Show(
                            Loc.MonthClients_EndError,
                            Loc.Common_Error,
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                    }
                }
            }
        }
    }
}
