/*
 * Loads all parking sessions for one plate from ApiService when the window loads and shows them as
 * formatted rows plus a summary. LoadAsync hides the loading text, then either shows the empty
 * message or fills the grid and the count and total lines.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ParkingManager.DataModel.Enums;
using ParkingManager.Services;
using ParkingManager.Models;

namespace ParkingManager.Windows;

public partial class VehicleHistoryWindow : Window
{
    private readonly string _plate;

    public VehicleHistoryWindow(string plate)
    {
        InitializeComponent();
        _plate = plate;
        TitleText.Text = lr.sr.GJ() + plate;
        Loaded += OnLoaded;
    }

    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        // async void handler; a failed history request comes back from ApiService as an empty list,
        // which shows the empty message.
        await LoadAsync();
    }

    private async Task LoadAsync()
    {
        // The await resumes on the UI thread, so the controls below can be set directly.
        var sessions = await ApiService.Instance.GetSessionsByPlateAsync(_plate);

        LoadingText.Visibility = Visibility.Collapsed;

        if (sessions.Count == 0)
        {
            EmptyText.Visibility = Visibility.Visible;
            CountText.Text = lr.sr.KU();
            return;
        }

        var items = sessions.Select(s =>
        {
            // Open sessions, with no EndTime, are measured up to now, so their duration grows each
            // time the window is opened.
            var duration  = s.EndTime.HasValue ? s.EndTime.Value - s.StartTime : DateTime.Now - s.StartTime;
            var entry     = s.StartTime.ToString(lr.sr.Ev());
            var exit      = s.EndTime?.ToString(lr.sr.Ev()) ?? lr.sr.Kq();
            // Hours are the truncated total, not the day-limited component: a stay of 26 h 7 min
            // gives 26 for hours and 7 for Minutes.
            var dur       = $"{(int)duration.TotalHours}{lr.sr.aG()}{duration.Minutes.ToString(lr.sr.ag())}{lr.sr.Bf()}";
            var type      = s.IsMonthly ? lr.sr.Kr() : lr.sr.KR();
            var payment   = s.Payment switch
            {
                PaymentMethod.Cash => lr.sr.KS(),
                PaymentMethod.Card => lr.sr.Ks(),
                PaymentMethod.Free => lr.sr.KT(),
                _                  => lr.sr.Kt()
            };
            var paid = s.IsPaid ? s.AmountPaid.ToString(lr.sr.Bj()) + lr.sr.BK() : lr.sr.Bx();
            return new { Entry = entry, Exit = exit, Duration = dur, Type = type, Payment = payment, Paid = paid };
        }).ToList();

        SessionGrid.ItemsSource = items;
        SessionGrid.Visibility  = Visibility.Visible;

        // Only paid sessions add to the total; unpaid ones still count in the session count but
        // add nothing to the amount.
        var totalPaid  = sessions.Where(s => s.IsPaid).Sum(s => s.AmountPaid);
        CountText.Text = lr.sr.Ku() + sessions.Count;
        // The total line ends with the number of sessions that have no EndTime yet.
        TotalText.Text = lr.sr.fr() + totalPaid.ToString(lr.sr.Bj()) + lr.sr.KV() +
                         sessions.Count(s => s.EndTime == null);
    }

    private void OnCloseClick(object sender, RoutedEventArgs e) => Close();

    private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        if (e.Key == System.Windows.Input.Key.Escape)
            Close();
    }
}
