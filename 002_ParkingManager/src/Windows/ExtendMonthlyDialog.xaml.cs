/*
 * A modal dialog for extending a monthly client by one month. It pre-fills the owner, the plate,
 * the paid-until date and a suggested amount. On confirm it stores the parsed amount, the payment
 * method and the paid flag in properties that the caller reads after a true dialog result.
 */
using System.Globalization;
using System.Windows;
using ParkingManager.DataModel.Enums;
using ParkingManager.Services;

namespace ParkingManager.Windows;

/// <summary>
/// Collects the payment for one more month of a monthly client; the caller sends it to the server.
/// </summary>
public partial class ExtendMonthlyDialog : Window
{
    /// <summary>
    /// Until a confirm succeeds, these keep their defaults: 0, Cash and false.
    /// </summary>
    public decimal AmountPaid { get; private set; }
    public PaymentMethod SelectedPayment { get; private set; } = PaymentMethod.Cash;
    public bool IsPaid { get; private set; }

    public ExtendMonthlyDialog(string ownerName, string licensePlate, DateTime? paidUntil, decimal suggestedAmount)
    {
        InitializeComponent();
        TxtOwner.Text = ownerName;
        TxtPlate.Text = licensePlate;
        TxtPaidUntil.Text = "Plaćeno do: " + (paidUntil?.ToString("dd.MM.yyyy") ?? "—");
        // Two decimals in the current culture, so 50 becomes "50.00" or "50,00", which the
        // current-culture parse on confirm reads back.
        TxtAmount.Text = suggestedAmount.ToString("0.00");
        TxtAmount.Focus();
    }

    private void OnConfirmClick(object sender, RoutedEventArgs e)
    {
        // Zero is accepted. Negative or unparsable input shows a warning and leaves the dialog
        // open.
        if (!decimal.TryParse(TxtAmount.Text.Trim(), NumberStyles.Number, CultureInfo.CurrentCulture, out var amount) || amount < 0)
        {
            MessageDialog.ShowWarning(this, Title, "Unesite ispravan iznos (" + CurrencyService.Symbol + ").");
            return;
        }
        AmountPaid = amount;
        // The indexes follow the ComboBoxItem order in the XAML.
        SelectedPayment = CmbPayment.SelectedIndex switch
        {
            1 => PaymentMethod.Card,
            2 => PaymentMethod.Transfer,
            3 => PaymentMethod.Invoice,
            _ => PaymentMethod.Cash
        };
        // An unchecked or indeterminate box counts as not paid.
        IsPaid = ChkPaid.IsChecked == true;
        // Setting this closes the modal dialog, so the caller reads the three properties only
        // after a true result.
        DialogResult = true;
    }
}
