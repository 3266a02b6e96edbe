/*
 * Shows an update window that fills in the version and release-note labels once it has loaded,
 * then downloads the latest release through the shared UpdateService and reports progress in a bar
 * whose width scales with the download. After each download attempt it reads UpdateReady and
 * switches either to an install state or to a failed state with retry and exit buttons. Retrying
 * runs the same download path again after resetting the UI. The _canClose flag is the only thing
 * that lets Window_Closing pass, and it is set just before the process is ended by installing or
 * exiting.
 */
using ParkingManager.Services;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ParkingManager.Windows
{
    /// <summary>
    /// Mandatory update dialog.
    /// Downloads an update and installs it over the current installation.
    /// The user cannot dismiss this; the only ways out are installing or exiting the app.
    /// </summary>
    public partial class MandatoryUpdateDialog : Window
    {
        /// <summary>
        /// Shared service that holds the release metadata, download state, last error and installer
        /// launch; this window only reads from it and drives it.
        /// </summary>
        private readonly UpdateService _svc;
        /// <summary>
        /// Stays false until install or exit is chosen, so every close attempt before then is
        /// cancelled.
        /// </summary>
        private bool _canClose;

        public MandatoryUpdateDialog(UpdateService svc)
        {
            InitializeComponent();
            _svc = svc;
            // Work starts on Loaded rather than in the constructor so the named controls exist and
            // the progress bar's parent has a measured ActualWidth to scale against.
            Loaded += OnLoaded;
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            await RunUpdateAsync();
        }

        private async Task RunUpdateAsync()
        {
            var rel = _svc.LatestRelease;
            LblTitle.Text = Loc.SR.MandatoryUpdateTitle(rel?.Version); 
            LblCurrentVersion.Text = _svc.CurrentVersionString;
            LblNewVersion.Text     = rel?.Version ?? Loc.SR.NoValue;

            // The notes panel is shown only when the release has non-blank notes; passing this
            // check also means rel is not null, so the next line can dereference it.
            if (!string.IsNullOrWhiteSpace(rel?.ReleaseNotes))
            {
                NotesPanel.Visibility = Visibility.Visible;
                LblNotes.Text         = rel.ReleaseNotes;
            }

            await DownloadUpdateAsync();
        }

        private async Task DownloadUpdateAsync()
        {
            // Reset UI
            BtnTryAgain.Visibility = Visibility.Collapsed;
            BtnExit.Visibility    = Visibility.Collapsed;
            LblStatus.Foreground  = Brushes.Gray;
            LblStatus.Text        = Loc.SR.UpdateDownloading(); 
            LblPercent.Text       = Loc.SR.UpdateZeroPercent(); 
            SetProgress(0);
            ProgressMain.Background = new SolidColorBrush(Color.FromRgb(33, 150, 243));

            // Reported values are treated as fractions from 0 to 1. The download result is not
            // returned but left on the service as UpdateReady and LastError, which are read right
            // after.
            await _svc.DownloadAsync(new Progress<double>(p => PulseProgress(p)));

            if (_svc.UpdateReady)
            {
                // Success — show install button
                SetProgress(1.0);
                LblPercent.Text       = Loc.SR.UpdateFullPercent(); 
                LblStatus.Text        = Loc.SR.UpdateReadyToInstall(); 
                LblTitle.Text         = Loc.SR.UpdateReadyTitle(); 
                BtnInstall.Visibility = Visibility.Visible;
                BtnInstall.Focus();
            }
            else
            {
                // Failed — offer retry or exit
                ProgressMain.Background = Brushes.OrangeRed;
                LblStatus.Foreground    = Brushes.OrangeRed;
                LblStatus.Text          = Loc.SR.UpdateDownloadFailed(_svc.LastError); 
                LblTitle.Text           = Loc.SR.UpdateFailedTitle(); 
                BtnTryAgain.Visibility  = Visibility.Visible;
                BtnExit.Visibility      = Visibility.Visible;
            }
        }

        private void PulseProgress(double p)
        {
            // Dispatcher.Invoke runs the updates on the UI thread, so the labels can be touched
            // whichever thread raises the report.
            Dispatcher.Invoke(() =>
            {
                SetProgress(p);
                LblPercent.Text = Loc.SR.UpdatePercent(p * 100); 
                // At 1.0 the bytes are in but UpdateReady has not been checked yet, so the status
                // reads verifying; a value of 0.42 shows 42 percent with the downloading text
                // instead.
                LblStatus.Text  = p < 1.0 ? Loc.SR.UpdateDownloadingPercent(p * 100) : Loc.SR.UpdateVerifying(); 
            });
        }

        private void SetProgress(double p)
        {
            var parent = ProgressMain.Parent as Grid;
            // The width is the bar's share of its parent Grid, with 384 used when the parent is
            // not a Grid; 0.5 of a 384-wide parent gives 192, and negative fractions clamp to
            // zero.
            double w = parent?.ActualWidth ?? 384;
            ProgressMain.Width = Math.Max(0, w * p);
        }

        private void BtnInstall_Click(object sender, RoutedEventArgs e)
        {
            // Disabled first so a second click cannot launch the installer twice while the handoff
            // runs.
            BtnInstall.IsEnabled = false;
            _canClose = true;  // allow close only when installing
            _svc.LaunchInstallerAndExit();
            Environment.Exit(0);   // ensure process fully terminates
        }

        private async void BtnTryAgain_Click(object sender, RoutedEventArgs e)
        {
            // Reruns the whole download from a reset UI; the version and note labels filled by
            // RunUpdateAsync stay as they are.
            await DownloadUpdateAsync();
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            _canClose = true;
            Environment.Exit(0);
        }

        // Block the user from closing the dialog until installing or exiting
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!_canClose)
                e.Cancel = true;
        }
    }
}
