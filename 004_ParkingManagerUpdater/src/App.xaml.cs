/*
 * Starts the updater: with at least two command-line arguments it opens the progress window for
 * the install directory and the new-files directory; otherwise it shows an error and exits with
 * code 1.
 */
using System.Windows;

namespace ParkingManager.Updater;

/// <summary>
/// Updater entry point.
/// Usage: Updater.exe &lt;install_dir&gt; &lt;new_files_dir&gt;
/// e.g.:  Updater.exe "C:\...\ParkingManager" "C:\...\Updates\extracted"
/// </summary>
public partial class App : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        if (e.Args.Length < 2)
        {
            MessageBox.Show(
                "Updater je pokrenut bez potrebnih argumenata.\n\n" +
                "Ovaj program pokreće automatski Parking Manager.",
                "Parking Manager Updater",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
            Shutdown(1);
            // Shutdown only requests the exit and returns, so without this return the window would
            // still be built and indexing the missing arguments would throw.
            return;
        }

        var win = new MainWindow(e.Args[0], e.Args[1]);
        win.Show();
    }
}
