using System.Diagnostics;
using System.Windows;

namespace ParkingManager.Windows;

/// <summary>
/// Diagnostics for support: the lines written with <see cref="Log"/> during this run, followed by
/// the decrypted error log.
/// </summary>
public partial class DebugWindow : Window
{
    /// <summary>Only the latest lines of this run are kept, in memory.</summary>
    private const int MaxLines = 1000;
    private static readonly Queue<string> _lines = new();

    public DebugWindow()
    {
        InitializeComponent();
        Refresh();
    }

    /// <summary>Safe to call from any thread, whether or not the window is open.</summary>
    public static void Log(string message)
    {
        Debug.WriteLine(message);
        lock (_lines)
        {
            _lines.Enqueue($"[{DateTime.Now:HH:mm:ss}] {message}");
            if (_lines.Count > MaxLines) _lines.Dequeue();
        }
    }

    private void Refresh()
    {
        string lines;
        lock (_lines) lines = string.Join(Environment.NewLine, _lines);
        TxtLog.Text = lines + Environment.NewLine + Environment.NewLine + App.ReadErrorLog();
        TxtLog.ScrollToEnd();
    }

    private void OnRefreshClick(object sender, RoutedEventArgs e) => Refresh();

    private void OnCloseClick(object sender, RoutedEventArgs e) => Close();
}
