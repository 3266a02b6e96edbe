using System.Windows;
using ParkingManager.Services;

namespace ParkingManager.Windows;

/// <summary>
/// Monthly clients whose subscription has ended: the finished monthly sessions that started in the
/// chosen range, the last year by default.
/// </summary>
public partial class MonthlyClientArchiveDialog : Window
{
    public MonthlyClientArchiveDialog()
    {
        InitializeComponent();
        DpFrom.SelectedDate = DateTime.Today.AddYears(-1);
        DpTo.SelectedDate = DateTime.Today;
        Loaded += async (_, _) => await LoadAsync();
    }

    private async Task LoadAsync()
    {
        var from = (DpFrom.SelectedDate ?? DateTime.Today.AddYears(-1)).Date;
        // The end day counts in full.
        var to = (DpTo.SelectedDate ?? DateTime.Today).Date.AddDays(1).AddTicks(-1);
        var sessions = await ApiService.Instance.GetSessionsAsync(from, to);
        var rows = sessions
            .Where(s => s.IsMonthly && !s.IsActive)
            .OrderByDescending(s => s.EndTime)
            .ToList();
        ArchiveGrid.ItemsSource = rows;
        TxtCount.Text = $"{Loc.MonthClients_Found}{rows.Count}{Loc.MonthClients_Records}";
    }

    private async void OnLoadClick(object sender, RoutedEventArgs e) => await LoadAsync();
}
