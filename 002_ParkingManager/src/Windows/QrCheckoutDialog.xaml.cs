/*
 * Runs a modal checkout for a parking ticket. The operator types or scans a code, and the code is
 * resolved to an entry time by trying a token decode, then the local ticket cache, then the remote
 * API. When an entry time is found and is not in the future, the dialog switches from the scan
 * panel to the ticket and payment panels, prices the stay and reapplies any discount still in the
 * discount box. _entryTime and _originalAmount carry state from lookup to pricing to discounting.
 * After DialogResult is set, the caller reads IsPaid, SelectedPayment and FinalAmount.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ParkingManager.DataModel.Enums;
using ParkingManager.Models;
using ParkingManager.Services;

namespace ParkingManager.Windows
{
    public partial class QrCheckoutDialog : Window
    {
        /// <summary>
        /// Written by whichever lookup succeeds. TryDecode must assign it through out even when it
        /// fails, so the value only counts once decoded is true.
        /// </summary>
        private DateTime _entryTime;
        /// <summary>
        /// Price before discount. It stays zero until a ticket is priced, and
        /// DiscountAmount_TextChanged treats zero as nothing to discount.
        /// </summary>
        private decimal _originalAmount;
        public PaymentMethod SelectedPayment { get; private set; } = PaymentMethod.Cash;
        public bool IsPaid { get; private set; } = false;
        public decimal FinalAmount { get; private set; } = 0;

        public QrCheckoutDialog()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Focuses the entry box once the window has rendered, so a scanner's keystrokes land there
        /// without a click.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            QrTBoxManual.Focus();
        }

        /// <summary>
        /// Lookups stop at the first hit. The API call is awaited only after both local checks
        /// miss, so the UI thread is not blocked during the network request.
        /// </summary>
        private async Task ProcessBarcodeAsync()
        {
            var input = QrTBoxManual.Text.Trim();
            if (string.IsNullOrWhiteSpace(input))
                return;

            var decoded = false;
            if (TicketTokenService.TryDecode(input, out _entryTime))
                decoded = true;

            if (!decoded)
            {
                var local = LocalUserCacheService.FindIssuedTicket(input);
                if (local.HasValue)
                {
                    _entryTime = local.Value;
                    decoded = true;
                }
            }

            if (!decoded)
            {
                var remote = await ApiService.Instance.GetSessionEntryTimeByTicketNumberAsync(input);
                if (remote.HasValue)
                {
                    _entryTime = remote.Value;
                    decoded = true;
                }
            }

            if (!decoded)
            {
                WarningQrMessage.Text = "Bu barkod/QR kodu bu sisteme kayıtlı değil!";
                WarningQr.Visibility = Visibility.Visible;
                QrTBoxManual.SelectAll();
                QrTBoxManual.Focus();
                return;
            }

            // An entry time later than the local clock would give a negative stay, so the ticket
            // is rejected and the box is reselected for another try.
            if (_entryTime > DateTime.Now)
            {
                WarningQrMessage.Text = "Bilet, gelecek tarihli bir zaman taşıyor. Lütfen tekrar deneyin!";
                WarningQr.Visibility = Visibility.Visible;
                QrTBoxManual.SelectAll();
                QrTBoxManual.Focus();
                return;
            }

            WarningQr.Visibility = Visibility.Collapsed;
            LoadTicket();
        }

        private void LoadTicket()
        {
            var now = DateTime.Now;
            var duration = now - _entryTime;

            WarningBorder.Background = new System.Windows.Media.SolidColorBrush(
                System.Windows.Media.Color.FromRgb(27, 94, 32));
            WarningTitle.Text = lr.sr.ea();
            TicketId.Text = $"{lr.sr.eB()}{_entryTime:dd.MM.yyyy HH:mm}";

            // TotalHours includes whole days but Minutes is only the remainder within the hour.
            // For example, a stay of 1 day 2 h 5 min shows 26 hours and 5 minutes.
            var hours = (int)duration.TotalHours;
            var minutes = duration.Minutes;
            TicketDuration.Text = hours > 0
                ? $"{hours}{lr.sr.aG()}{minutes.ToString(lr.sr.ag())}{lr.sr.Bf()}"
                : $"{minutes}{lr.sr.Bf()}";

            DurationBadge.Visibility = Visibility.Visible;

            TotalEntry.Text = _entryTime.ToString(lr.sr.eb());
            TotalExit.Text = now.ToString(lr.sr.Ev());

            // Pricing uses the same now captured above, so the displayed exit time matches the
            // charged duration.
            CalculateAndSetAmount(_entryTime, now);

            // Shown only when settings exist and DiscountEnabled is true; a null Settings hides
            // the panel.
            SpecialDiscountPanel.Visibility = SessionContext.Current.Settings?.DiscountEnabled == true
                ? Visibility.Visible
                : Visibility.Collapsed;

            ScanPanel.Visibility = Visibility.Collapsed;
            TicketPanel.Visibility = Visibility.Visible;
            ScanButtonsPanel.Visibility = Visibility.Collapsed;
            PaymentPanel.Visibility = Visibility.Visible;
        }

        private void CalculateAndSetAmount(DateTime entry, DateTime exit)
        {
            var pricing = LocalAppConfig.Instance.PricingCache ?? new PricingRule();
            var duration = exit - entry;
            var freeMinutes = SessionContext.Current.Settings?.FreeMinutes ?? 0;
            // Example: a stay of 10:00 to 12:25 with 15 free minutes gives 145 - 15 = 130 minutes.
            // Ceiling(130/60) makes that 3 charged hours, and at a rate of 20 the total is 60.00.
            // A stay within the free minutes is charged 0.
            var totalMinutes = Math.Max(duration.TotalMinutes - freeMinutes, 0);
            var chargedHours = (decimal)Math.Ceiling(totalMinutes / 60.0);

            decimal appliedRate = pricing.HourlyRate;
            if (SessionContext.Current.Settings?.NightHoursEnabled == true)
            {
                var hour = entry.Hour;
                // Only the entry hour is tested. If PeakHourStart is greater than PeakHourEnd the
                // window wraps midnight; with 22 and 6, hours 23 and 3 are night and hour 12 is
                // not.
                bool isNight = pricing.PeakHourStart > pricing.PeakHourEnd
                    ? hour >= pricing.PeakHourStart || hour < pricing.PeakHourEnd
                    : hour >= pricing.PeakHourStart && hour < pricing.PeakHourEnd;
                if (isNight)
                    appliedRate *= pricing.PeakMultiplier;
            }

            _originalAmount = Math.Round(chargedHours * appliedRate, 2);
            FinalAmount = _originalAmount;
            // One LoyaltyPointsPerHour unit is given per whole 10 of the amount; 60.00 earns 6
            // units and 9.99 earns none.
            var earnedPoints = ((int)(FinalAmount / 10)) * pricing.LoyaltyPointsPerHour;

            TicketPrice.Text = $"{_originalAmount:0.00}₺";
            PaymentAmount.Text = $"{FinalAmount:0.00}₺";
            PointsText.Text = earnedPoints > 0
                ? $"{lr.sr.dk()}{earnedPoints}{lr.sr.Bl()}"
                : lr.sr.w();

            TakePayment.IsChecked = true;
            // A discount still in the box applies to the new ticket's amount too.
            DiscountAmount_TextChanged(DiscountAmount, null!);
        }

        private void DiscountAmount_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Also fires while the XAML is still loading, before PaymentAmount is assigned. A
            // zero-priced ticket keeps the values CalculateAndSetAmount set.
            if (_originalAmount == 0 || PaymentAmount == null)
                return;

            // The text goes through a replacement first, then is parsed with invariant culture;
            // unparsable or empty text leaves discount at 0.
            decimal.TryParse(DiscountAmount?.Text?.Replace(lr.sr.br(), lr.sr.bz()) ?? lr.sr.dK(),
                NumberStyles.Any, CultureInfo.InvariantCulture,
                out var discount);

            discount = Math.Max(discount, 0);
            var pricing = LocalAppConfig.Instance.PricingCache ?? new PricingRule();

            // The result is floored at zero: an original of 60.00 with a discount of 75 gives
            // 0.00.
            FinalAmount = Math.Max(_originalAmount - discount, 0);
            var earnedPoints = ((int)(FinalAmount / 10)) * pricing.LoyaltyPointsPerHour;

            PaymentAmount.Text = $"{FinalAmount:0.00}₺";
            PointsText.Text = earnedPoints > 0
                ? $"{lr.sr.dk()}{earnedPoints}{lr.sr.Bl()}"
                : lr.sr.w();
        }

        private void OnCheckTicketClick(object sender, RoutedEventArgs e)
        {
            // Discarding the task lets the click return at once. ProcessBarcodeAsync reports its
            // own outcome through the warning text and the panels.
            _ = ProcessBarcodeAsync();
        }

        /// <summary>
        /// Returns the dialog to the scan state. The discount box text is kept, so
        /// CalculateAndSetAmount applies it again to the next ticket.
        /// </summary>
        private void ScanNewTicket_Click(object sender, RoutedEventArgs e)
        {
            WarningBorder.Background = new System.Windows.Media.SolidColorBrush(
                System.Windows.Media.Color.FromRgb(21, 101, 192));

            WarningTitle.Text = lr.sr.eC();
            TicketId.Text = lr.sr.ec();
            DurationBadge.Visibility = Visibility.Collapsed;

            TicketDuration.Text = lr.sr.w();

            ScanPanel.Visibility = Visibility.Visible;

            ScanButtonsPanel.Visibility = Visibility.Visible;

            TicketPanel.Visibility = Visibility.Collapsed;
            PaymentPanel.Visibility = Visibility.Collapsed;

            QrTBoxManual.Clear();
            WarningQr.Visibility = Visibility.Collapsed;
            QrTBoxManual.Focus();
        }

        private void OnConfirmPaymentClick(object sender, RoutedEventArgs e)
        {
            // Ödeme ekranındaki değerleri işle (nakit mi, kart mı, o check box'tan ödeme alındı mı vs.)
            IsPaid = TakePayment.IsChecked ?? false;
            // Indexes 1 and 2 both map to Card and 3 to TekSeferlikPlaka; any other index,
            // including -1 for no selection, maps to Cash.
            SelectedPayment = PaymentTypecbx.SelectedIndex switch
            {
                1 => PaymentMethod.Card,
                2 => PaymentMethod.Card,
                3 => PaymentMethod.TekSeferlikPlaka,
                _ => PaymentMethod.Cash
            };

            // Setting DialogResult closes the modal window, and ShowDialog returns this value to
            // the caller.
            this.DialogResult = true;
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void QrTBoxManual_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                _ = ProcessBarcodeAsync();
                // A token decode loads the ticket before the first await, so the ticket panel is
                // already visible here. Marking Enter handled stops it bubbling to Window_KeyDown,
                // which would otherwise confirm payment on the same keystroke.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Escape always cancels; Enter confirms only while the ticket panel is visible.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.DialogResult = false;
            }
            else if (e.Key == Key.Enter && TicketPanel.IsVisible)
            {
                OnConfirmPaymentClick(sender, e);
                e.Handled = true;
            }
        }
    }
}
