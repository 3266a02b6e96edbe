/*
 * Collects a base API address from the user and stores it through EncryptedConfig. The OK button
 * and Enter in the text box both run Save, which rejects unusable input by showing the error
 * panel, appends a fixed suffix when absent, then sets DialogResult to close the dialog.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ParkingManager.Services;

namespace ParkingManager.Windows
{
    public partial class ApiSetupDialog
    {
        public ApiSetupDialog()
        {
            InitializeComponent();
            TxtUrl.Text = "https://";
            Loaded += (_, _) =>
            {
                TxtUrl.Focus();
                TxtUrl.CaretIndex = TxtUrl.Text.Length;
            };
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e) => Save();

        private void TxtUrl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter) Save();
        }

        private void Save()
        {
            var url = TxtUrl.Text.Trim();

            if (string.IsNullOrWhiteSpace(url) || url == "https://")
            {
                ShowError(lr.sr.bj());
                return;
            }

            if (!url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
                && !url.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
            {
                ShowError(lr.sr.bk());
                return;
            }

            // The suffix is added only when missing, so saving an address that already ends with
            // it leaves it unchanged.
            if (!url.EndsWith(lr.sr.aT()))
                url += lr.sr.aT();

            EncryptedConfig.SetApiUrl(url);
            DialogResult = true;
        }

        private void ShowError(string msg)
        {
            TxtError.Text = msg;
            PnlError.Visibility = Visibility.Visible;
        }
    }
}
