/*
 * A WPF dialog that shows the current and latest hotfix versions from a HotfixService and
 * downloads, verifies and applies the hotfix on request. The constructor subscribes to the
 * service's StateChanged event and unsubscribes when the window closes. Each notification is
 * marshaled onto the UI thread to redraw the status. Loaded fills in versions and notes once, and
 * UpdateStatus then chooses one of three states: downloading, error or ready.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ParkingManager.Services;

namespace ParkingManager.Windows
{
    public partial class HotfixDialog : Window
    {
        private readonly HotfixService _svc;

        public HotfixDialog(HotfixService svc)
        {
            InitializeComponent();
            _svc = svc;
            _svc.StateChanged += OnStateChanged;
            // Removing the handler on close stops the service from updating controls of a window
            // that is gone.
            Closed += (_, _) => _svc.StateChanged -= OnStateChanged;
            Loaded += (_, _) => Reflect();
        }

        private void Reflect()
        {
            var manifest = _svc.LatestManifest;
            CurrentVersion.Text = $"Current: {_svc.CurrentVersionString}  →  Latest: {manifest?.Version}";
            CurrentValue.Text = _svc.CurrentVersionString;
            LatestValue.Text = manifest?.Version ?? "—";

            // The notes controls are only ever made visible here, so empty or whitespace notes
            // leave them as the XAML defines them.
            if (!string.IsNullOrWhiteSpace(manifest?.Notes))
            {
                NotesLabel.Visibility = Visibility.Visible;
                NotesPanel.Visibility = Visibility.Visible;
                NotesText.Text = manifest.Notes;
            }

            UpdateStatus();
        }

        private void UpdateStatus()
        {
            // Downloading is checked before any error. DownloadProgress is a fraction, so 0.42
            // shows "42%" and sets the bar to 0.42.
            if (_svc.IsDownloading)
            {
                StatusText.Text = $"Downloading… {_svc.DownloadProgress * 100:0}%";
                StatusText.Foreground = (System.Windows.Media.Brush)FindResource("TextDarkBrush");
                DownloadProgress.Visibility = Visibility.Visible;
                DownloadProgress.Value = _svc.DownloadProgress;
                DownloadBtn.IsEnabled = false;
                CancelBtn.IsEnabled = false;
            }
            else if (!string.IsNullOrEmpty(_svc.LastError))
            {
                StatusText.Text = "Error: " + _svc.LastError;
                StatusText.Foreground = System.Windows.Media.Brushes.OrangeRed;
                DownloadProgress.Visibility = Visibility.Collapsed;
                DownloadBtn.IsEnabled = true;
                DownloadBtn.Content = "Retry";
                CancelBtn.IsEnabled = true;
            }
            else
            {
                StatusText.Text = "Ready to update.";
                StatusText.Foreground = (System.Windows.Media.Brush)FindResource("TextDarkBrush");
                DownloadProgress.Visibility = Visibility.Collapsed;
                DownloadBtn.IsEnabled = true;
                DownloadBtn.Content = "Download && Install";
                CancelBtn.IsEnabled = true;
            }
        }

        private async void OnDownloadClick(object sender, RoutedEventArgs e)
        {
            DownloadBtn.IsEnabled = false;
            CancelBtn.IsEnabled = false;

            // The buttons are disabled before awaiting, so a second click cannot start another
            // download meanwhile.
            await _svc.DownloadAndVerifyAsync(new Progress<double>(p =>
            {
                Dispatcher.Invoke(() => DownloadProgress.Value = p);
            }));

            // If no hotfix is ready, UpdateStatus below shows the error or ready state and enables
            // the buttons again.
            if (_svc.HotfixReady)
            {
                _svc.ApplyAndRestart();
            }

            UpdateStatus();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Escape follows the Cancel button's enabled state, so it cannot close the dialog
            // during a download.
            if (e.Key == Key.Escape && CancelBtn.IsEnabled)
            {
                OnCancelClick(sender, e);
            }
        }

        private void OnStateChanged()
        {
            // Invoke runs UpdateStatus synchronously on the UI thread, whichever thread raised the
            // event.
            Dispatcher.Invoke(UpdateStatus);
        }
    }
}
