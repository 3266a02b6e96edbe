/*
 * Shows a release dialog for one parking spot and works out what is owed before release. The
 * constructor fills the form from the spot and pricing rule, and picks an hourly or a monthly
 * calculation. That calculation stores the base charge in _calculatedFinalAmount and FinalAmount,
 * and typing a discount recomputes FinalAmount from that base. After the dialog closes, the caller
 * reads SelectedPayment, IsPaid, FinalAmount and IsBlocked. Confirming sets DialogResult to true
 * only when IsBlocked is false; monthly spots can also generate and open a reservation PDF.
 */
using ParkingManager.DataModel.Enums;
using ParkingManager.Models;
using ParkingManager.Services;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace ParkingManager.Windows;

public partial class ReleaseSpotDialog : Window
{
    private readonly ParkingSpot _spot;
    private readonly PricingRule _pricing;
    /// <summary>
    /// Base charge before any discount. It stays 0 for an already paid monthly spot, which makes
    /// Discount_TextChanged ignore any input.
    /// </summary>
    private decimal _calculatedFinalAmount = 0;

    public PaymentMethod SelectedPayment { get; private set; } = PaymentMethod.Cash;
    public bool IsPaid { get; private set; }
    public decimal FinalAmount { get; private set; }
    /// <summary>
    /// Set only in CalcMonthly, for a paid monthly spot released before its end date while the
    /// blocking setting is on. Confirm_Click and the Enter key both check it.
    /// </summary>
    public bool IsBlocked { get; private set; } = false;

    public ReleaseSpotDialog(ParkingSpot spot, PricingRule pricing)
    {
        // Must run before LoadData, because LoadData writes into the named controls it creates.
        InitializeComponent();
        _spot = spot;
        _pricing = pricing;
        LoadData();
    }

    private void LoadData()
    {
        TxtSpotId.Text = lr.sr.en() + _spot.SpotId;
        TxtFloor.Text = _spot.Floor != 0 ? $"{lr.sr.ci()}{_spot.Floor}" : lr.sr.dD();

        var now = DateTime.Now;
        // A spot with no start time is treated as starting now, so an hourly stay then bills zero
        // hours.
        var from = _spot.ReservedFrom ?? now;

        if (_spot.IsHourly)
        {
            // ── ΩΡΟΜΕΤΡΟΥΜΕΝΗ ──
            TxtReservedFrom.Text = from.ToString(lr.sr.Ev());
            TxtReservedTo.Text = now.ToString(lr.sr.Ev());
            CalcHourly(now, from);
        }
        else
        {
            // ── ΜΗΝΙΑΙΑ ──
            var to = _spot.ReservedTo ?? from.AddMonths(1);
            TxtReservedFrom.Text = from.ToString(lr.sr.ao());
            TxtReservedTo.Text = to.ToString(lr.sr.ao());
            CalcMonthly(now, from);

            // Μόνο για μηνιαίες: εμφάνιση κουμπιού PDF
            BtnPdf.Visibility = Visibility.Visible;
        }

        (string badgeText, string badgeColor) = _spot.Type switch
        {
            SpotType.VIP => (lr.sr.eO(), lr.sr.eo()),
            SpotType.EV => (lr.sr.eP(), lr.sr.ep()),
            SpotType.Large => (lr.sr.eQ(), lr.sr.eq()),
            SpotType.Disabled => (lr.sr.eR(), lr.sr.er()),
            _ => (lr.sr.w(), lr.sr.w())
        };

        // When the chosen badge text is null or empty, the badge is collapsed, so ColorConverter
        // is only given a colour alongside non-empty text.
        if (!string.IsNullOrEmpty(badgeText))
        {
            TxtTypeBadge.Text = badgeText;
            BadgeType.Background = new SolidColorBrush(
                (Color)ColorConverter.ConvertFromString(badgeColor));
            TxtTypeBadge.Foreground = Brushes.White;
        }
        else
        {
            BadgeType.Visibility = Visibility.Collapsed;
        }

        TxtPlate.Text = string.IsNullOrWhiteSpace(_spot.LicensePlate)
            ? lr.sr.aI() : _spot.LicensePlate;
        TxtCarModel.Text = string.IsNullOrWhiteSpace(_spot.CarModel)
            ? lr.sr.aI() : _spot.CarModel;


        // The owner and notes rows are made visible only when there is text; otherwise they keep
        // whatever visibility the XAML gives them.
        if (!string.IsNullOrWhiteSpace(_spot.OwnerName))
        {
            TxtOwner.Text = _spot.OwnerName;
            LblOwner.Visibility = Visibility.Visible;
            TxtOwner.Visibility = Visibility.Visible;
        }

        if (!string.IsNullOrWhiteSpace(_spot.Notes))
        {
            TxtNotes.Text = _spot.Notes;
            LblNotes.Visibility = Visibility.Visible;
            TxtNotes.Visibility = Visibility.Visible;
        }
    }

    private void CalcHourly(DateTime now, DateTime from)
    {
        var ts = now - from;
        // TotalHours is truncated to whole hours, and ts.Minutes is the leftover minute part:
        // 2h05m gives hrs 2, min 5.
        int hrs = (int)ts.TotalHours;
        int min = ts.Minutes;

        TxtDuration.Text = hrs <= 0 ? $"{min}{lr.sr.Bf()}"
            : $"{hrs}{lr.sr.aG()}{min.ToString(lr.sr.ag())}{lr.sr.Bf()}";

        int freeMinutes = SessionContext.Current.Settings?.FreeMinutes ?? 0;
        // Free minutes are subtracted before rounding up to whole hours. For example, 95 minutes
        // with 15 free gives 80/60 = 1.33, billed as 2 hours. A stay inside the free minutes bills
        // 0.
        decimal billHours = (decimal)Math.Ceiling(Math.Max(ts.TotalMinutes - freeMinutes, 0) / 60.0);
        decimal rate = _pricing.HourlyRate;

        // Night hours per-session
        bool nightHoursEnabled = SessionContext.Current.Settings?.NightHoursEnabled ?? false;
        if (nightHoursEnabled)
        {
            int hour = from.Hour;
            // Only the entry hour is checked. When start is greater than end, the window wraps
            // past midnight: start 22, end 6 covers 22–23 and 0–5. Otherwise it is the half-open
            // range from start up to end.
            bool inPeak = _pricing.PeakHourStart > _pricing.PeakHourEnd
                ? hour >= _pricing.PeakHourStart || hour < _pricing.PeakHourEnd
                : hour >= _pricing.PeakHourStart && hour < _pricing.PeakHourEnd;
            if (inPeak) rate *= _pricing.PeakMultiplier;
        }

        // Only one of these multipliers can apply, since Type has a single value; Disabled and
        // other types keep the base rate.
        if (_spot.Type == SpotType.VIP) rate *= _pricing.VipMultiplier;
        if (_spot.Type == SpotType.EV) rate *= _pricing.EvMultiplier;
        if (_spot.Type == SpotType.Camper) rate *= _pricing.CamperMultiplier;
        if (_spot.Type == SpotType.Large) rate *= _pricing.LargeMultiplier;

        // For example, a rate of 3.50 with a VIP multiplier of 1.5 gives 5.25, and 2 billed hours
        // give 10.50.
        _calculatedFinalAmount = Math.Round(billHours * rate, 2);
        FinalAmount = _calculatedFinalAmount;

        // Points are granted per full 10 of the amount, times LoyaltyPointsPerHour. So 10.50
        // counts once, and anything under 10 gives 0.
        int loyaltyPoints = (int)(FinalAmount / 10m) * _pricing.LoyaltyPointsPerHour;

        TxtAmount.Text = FinalAmount.ToString(lr.sr.Bj()) + lr.sr.BK();
        TxtFinalAmount.Text = FinalAmount.ToString(lr.sr.Bj()) + lr.sr.BK();
        TxtLoyalty.Text = $"{lr.sr.dk()}{loyaltyPoints}{lr.sr.Bl()}";
        // Hourly releases start with the paid box checked.
        ChkReleasePaid.IsChecked = true;
    }

    private void CalcMonthly(DateTime now, DateTime from)
    {
        var to = _spot.ReservedTo ?? from.AddMonths(1);
        // Compares dates only, ignoring the time of day. A negative value means the end has
        // passed, and it is shown as a positive count with a different suffix.
        int daysLeft = (to.Date - now.Date).Days;

        TxtDuration.Text = daysLeft < 0
            ? $"{-daysLeft}{lr.sr.dI()}" : $"{daysLeft}{lr.sr.di()}";

        if (_spot.IsPaid)
        {
            TxtIsPaid.Text = lr.sr.dj();
            BadgeIsPaid.Background = new SolidColorBrush(Color.FromRgb(27, 94, 32));
            TxtIsPaid.Foreground = Brushes.LightGreen;
        }
        else
        {
            TxtIsPaid.Text = lr.sr.dJ();
            BadgeIsPaid.Background = new SolidColorBrush(Color.FromRgb(183, 28, 28));
            TxtIsPaid.Foreground = Brushes.White;
        }

        BadgeIsPaid.Visibility = Visibility.Visible;
        ChkReleasePaid.IsChecked = _spot.IsPaid;

        // A paid monthly spot owes nothing here. _calculatedFinalAmount stays 0, so discounts are
        // not applied.
        if (_spot.IsPaid)
        {
            // ── Ήδη πληρωμένος → μόνο προειδοποίηση ──
            FinalAmount = 0m;
            TxtAmount.Text = lr.sr.eS();
            TxtFinalAmount.Text = lr.sr.eS();
            TxtLoyalty.Text = lr.sr.w();
            string renewDate = to.ToString(lr.sr.ao());
            LblMonthsInfo.Text = lr.sr.es() + renewDate;
            PanelMonthsInfo.Visibility = Visibility.Visible;

            // Blocking needs the setting to be exactly true and the current time, including the
            // time of day, to be before the end.
            if (SessionContext.Current.Settings?.BlockMonthlyRelease == true
                && now < to)
            {
                IsBlocked = true;
                TxtBlockWarning.Text = lr.sr.eT() + renewDate + lr.sr.CL();
                PanelBlockWarning.Visibility = Visibility.Visible;
                BtnConfirm.IsEnabled = false;
            }
        }
        else
        {
            decimal rate = _pricing.MonthlyRate;
            if (_spot.Type == SpotType.VIP) rate *= _pricing.VipMultiplier;
            if (_spot.Type == SpotType.EV) rate *= _pricing.EvMultiplier;
            if (_spot.Type == SpotType.Camper) rate *= _pricing.CamperMultiplier;
            if (_spot.Type == SpotType.Large) rate *= _pricing.LargeMultiplier;

            int monthsCount = 1;
            // Counts calendar months and ignores days. Jan 31 to Feb 1 gives 1; Jan 1 to Mar 31
            // gives 2. The result is never below 1.
            if (_spot.ReservedFrom != null && _spot.ReservedTo != null)
            {
                monthsCount = Math.Max(1,
                    (_spot.ReservedTo.Value.Year - _spot.ReservedFrom.Value.Year) * 12
                    + _spot.ReservedTo.Value.Month - _spot.ReservedFrom.Value.Month);
            }

            _calculatedFinalAmount = Math.Round(rate * monthsCount, 2);
            FinalAmount = _calculatedFinalAmount;

            TxtAmount.Text = _calculatedFinalAmount.ToString(lr.sr.Bj()) + lr.sr.BK() +
                (monthsCount > 1 ? $"{lr.sr.Bn()}{monthsCount}{lr.sr.et()}" : lr.sr.w());

            // The discount panel can appear only for unpaid monthly spots, and only when the
            // setting enables it.
            PanelDiscount.Visibility = SessionContext.Current.Settings?.DiscountEnabled == true
                ? Visibility.Visible : Visibility.Collapsed;

            int loyaltyPoints = (int)(FinalAmount / 10m) * _pricing.LoyaltyPointsPerHour;
            TxtFinalAmount.Text = FinalAmount.ToString(lr.sr.Bj()) + lr.sr.BK();
            TxtLoyalty.Text = $"{lr.sr.dk()}{loyaltyPoints}{lr.sr.Bl()}";
        }
    }

    private void Discount_TextChanged(object s, System.Windows.Controls.TextChangedEventArgs e)
    {
        // Ignores input while there is no base charge. The null-conditional access to the controls
        // below keeps the handler from failing if it runs before they are assigned.
        if (_calculatedFinalAmount == decimal.Zero) return;
        // The text goes through an lr.sr replacement and is then parsed with the invariant
        // culture. Unparsable input counts as 0, and negative values are clamped to 0.
        string? raw = TxtDiscount?.Text?.Replace(lr.sr.br(), lr.sr.bz());
        decimal discount = decimal.TryParse(raw ?? lr.sr.dK(),
            System.Globalization.NumberStyles.Any,
            System.Globalization.CultureInfo.InvariantCulture,
            out decimal d) ? Math.Max(d, 0) : 0;

        // A discount larger than the charge gives 0, never a negative amount: 40 minus 50 becomes
        // 0.
        FinalAmount = Math.Max(_calculatedFinalAmount - discount, 0);
        int loyaltyPoints = (int)(FinalAmount / 10m) * _pricing.LoyaltyPointsPerHour;

        if (TxtFinalAmount != null) TxtFinalAmount.Text = FinalAmount.ToString(lr.sr.Bj()) + lr.sr.BK();
        // Points are shown only while something is left to pay.
        if (TxtLoyalty != null) TxtLoyalty.Text = FinalAmount > decimal.Zero
            ? $"{lr.sr.dk()}{loyaltyPoints}{lr.sr.Bl()}" : lr.sr.w();
    }

    private void Pdf_Click(object s, RoutedEventArgs e)
    {
        // A null path is treated as failure and shows a warning. Otherwise the file is opened
        // through the shell with its default application.
        string? path = ReservationPdfGenerator.Generate(
            spotId: _spot.SpotId,
            plate: _spot.LicensePlate,
            carModel: _spot.CarModel,
            owner: string.IsNullOrWhiteSpace(_spot.OwnerName) ? null : _spot.OwnerName,
            validFrom: _spot.ReservedFrom,
            validTo: _spot.ReservedTo,
            spotType: _spot.Type);

        if (path != null)
        {
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }
        else
            MessageDialog.ShowWarning(this, lr.sr.Bq(), lr.sr.BR());
    }

    private void Confirm_Click(object s, RoutedEventArgs e)
    {
        // Returns without closing, so a blocked release can never report success.
        if (IsBlocked) return; // Double safety
        // Paid status comes from the checkbox, not from the spot, so the user can override the
        // default set earlier.
        IsPaid = ChkReleasePaid.IsChecked == true;
        // Any index other than 1–3, including -1 when nothing is selected, falls back to Cash.
        SelectedPayment = CmbPayment.SelectedIndex switch
        {
            1 => PaymentMethod.Card,
            2 => PaymentMethod.Loyalty,
            3 => PaymentMethod.Receipt,
            _ => PaymentMethod.Cash
        };
        DialogResult = true;
    }

    private void Cancel_Click(object s, RoutedEventArgs e)
        => DialogResult = false;

    private void Ok_Cancel_KeyDown(object s, KeyEventArgs e)
    {
        // Enter confirms only when not blocked; Escape always cancels.
        if (e.Key == Key.Enter && !IsBlocked)
        {
            Confirm_Click(s, e);
        }

        if (e.Key == Key.Escape)
        {
            DialogResult = false;
        }
    }
}
