using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using lr;

namespace ParkingManager.Windows;

/// <summary>
/// Krátkodobé oznámení (toast): ikona, titulek a text.
/// Po načtení se spustí časovač a po 5 sekundách se okno samo zavře;
/// kliknutím do okna nebo na tlačítko zavřít se zavře hned.
/// </summary>
public partial class ToastWindow : Window
{
    private readonly DispatcherTimer _timer = new();

    public ToastWindow(string icon, string title, string body)
    {
        InitializeComponent();
        IconText.Text = icon;
        TitleText.Text = title;
        BodyText.Text = body;

        _timer.Interval = TimeSpan.FromSeconds(5);
        _timer.Tick += (_, _) =>
        {
            // Stopped before closing so the tick cannot fire again on a closed window.
            _timer.Stop();
            Close();
        };

        // The five-second countdown starts only once the window is shown, not at construction.
        Loaded += (_, _) => _timer.Start();
    }

    private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Any click on the toast dismisses it at once, cancelling the pending timer.
        _timer.Stop();
        Close();
    }

    private void BtnClose_Click(object sender, RoutedEventArgs e)
    {
        _timer.Stop();
        Close();
    }
}
