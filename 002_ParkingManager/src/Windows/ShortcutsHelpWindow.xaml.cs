/*
 * Shows a help window that closes from its close button, or when Escape or F1 is pressed while the
 * window has focus.
 */
using System.Windows;
using System.Windows.Input;

namespace ParkingManager.Windows;

public partial class ShortcutsHelpWindow : Window
{
    public ShortcutsHelpWindow() => InitializeComponent();

    private void BtnClose_Click(object sender, RoutedEventArgs e) => Close();

    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape || e.Key == Key.F1)
            Close();
    }
}
