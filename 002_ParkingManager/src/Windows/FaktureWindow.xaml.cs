/*
 * Shows the current user's issued invoices in a grid and opens a chosen invoice's PDF. On load,
 * invoices are fetched through ApiService, wrapped as InvoiceRow objects and bound to the grid. A
 * download button's Tag carries the invoice Guid, which is matched back to a row so its number can
 * name the saved file before the system opens it.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ParkingManager.Services;
using ParkingManagement.Shared.DTOs;
using lr;

namespace ParkingManager.Windows
{
    public partial class FaktureWindow : Window
    {
        public FaktureWindow()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Replaces the grid's source with a new List of InvoiceRow; the download handler relies on
        /// that List type when it casts ItemsSource back.
        /// </summary>
        private async System.Threading.Tasks.Task LoadDataAsync()
        {
            var invoices = await ApiService.Instance.GetMyIssuedInvoicesAsync();
            var rows = invoices.ConvertAll(i => new InvoiceRow(i));
            InvoicesGrid.ItemsSource = rows;
            TxtCount.Text = rows.Count + sr.IL();
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            await LoadDataAsync();
        }

        private async void OnDownloadClick(object sender, RoutedEventArgs e)
        {
            // Clicks whose sender isn't a Button or whose Tag isn't a Guid are ignored, as are ids
            // with no matching row, so no request is made for them.
            if (sender is not Button btn || btn.Tag is not System.Guid id) return;
            var rows = InvoicesGrid.ItemsSource as List<InvoiceRow>;
            var row = rows?.Find(r => r.Id == id);
            if (row == null) return;

            var pdfBytes = await ApiService.Instance.GetInvoicePdfBytesAsync(id);
            // A null byte array means no PDF came back; the user is warned and nothing is written.
            if (pdfBytes == null)
            {
                MessageDialog.ShowWarning(this, sr.Bq(), sr.Il());
                return;
            }

            try
            {
                // The file is written under AppPaths.BaseDir with the invoice number in its name,
                // so downloading the same invoice again overwrites the earlier file.
                var tempPath = System.IO.Path.Combine(AppPaths.BaseDir, sr.IM() + row.InvoiceNumber + sr.fQ());
                System.IO.File.WriteAllBytes(tempPath, pdfBytes);

                // UseShellExecute lets the operating system open the file with its registered
                // program; write or launch errors are caught below and shown as a warning.
                Process.Start(new ProcessStartInfo(tempPath) { UseShellExecute = true });
            }
            catch (System.Exception ex)
            {
                MessageDialog.ShowWarning(this, sr.Bq(), sr.Im() + ex.Message);
            }
        }

        private void OnCloseClick(object sender, RoutedEventArgs e) => Close();
        private void OnKeyDown(object sender, KeyEventArgs e) { if (e.Key == Key.Escape) Close(); }
    }

    /// <summary>
    /// Holds display strings built once from an InvoiceDto, so the grid binds to plain text.
    /// </summary>
    public class InvoiceRow
    {
        public System.Guid Id { get; }
        public string InvoiceNumber { get; }
        public string CustomerName { get; }
        public string PriceStr { get; }
        public string StatusText { get; }
        public string IssuedAtStr { get; }

        public InvoiceRow(InvoiceDto dto)
        {
            Id = dto.Id;
            InvoiceNumber = dto.InvoiceNumber;
            CustomerName = dto.CustomerName ?? sr.aI();
            PriceStr = dto.Price.ToString(sr.Cp());
            // Paid and Cancelled get their own texts; any other status value falls to the default
            // arm.
            StatusText = dto.Status switch
            {
                ParkingManager.DataModel.Enums.InvoiceStatus.Paid => sr.CQ(),
                ParkingManager.DataModel.Enums.InvoiceStatus.Cancelled => sr.BY(),
                _ => sr.Bx()
            };
            // IssuedAt is converted to local time before it is formatted.
            IssuedAtStr = dto.IssuedAt.ToLocalTime().ToString(sr.ao());
        }
    }
}
