/*
 * A modal WPF dialog for editing one ParkingSpot in place. Initialize copies the spot into the
 * controls, and the change handlers then keep the panels, header colours, duration badge and price
 * in step with what the user picks. RecalculateAmount is the single pricing path: hourly stays are
 * priced per hour, subscriptions per month, each with type and peak multipliers, minus a typed
 * discount. DoneBtn_Click is the only place that writes back to the spot, and it also exposes the
 * amount, discount, points, paid flag and payment method as properties for the caller to read
 * after DialogResult is true. An occupied hourly spot also gets a 30-second timer that keeps its
 * exit time and price current until the window closes.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ParkingManager.DataModel.Enums;
using ParkingManager.Models;
using ParkingManager.Services;

namespace ParkingManager.Windows
{
    public partial class ParkingSpotDialog : Window
    {
        /// <summary>
        /// The spot is mutated directly, and only in DoneBtn_Click, so cancelling or pressing
        /// Escape leaves it unchanged.
        /// </summary>
        private readonly ParkingSpot _spot;
        /// <summary>
        /// Holds the rates and multipliers; when it is null, RecalculateAmount returns at once and
        /// the amount properties keep their previous values (zero at first).
        /// </summary>
        private readonly PricingRule _pricing;

        /// <summary>
        /// Created only for a spot that is already occupied and hourly; null in every other case.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer? _timer;

        /// <summary>
        /// Base price minus discount, never below zero; overwritten on every RecalculateAmount
        /// call.
        /// </summary>
        public decimal CalculatedAmount { get; private set; }
        public decimal DiscountAmount { get; private set; }
        /// <summary>
        /// Taken from the paid check box when Done is pressed, even for a Free spot, whose own
        /// IsPaid is then forced to false.
        /// </summary>
        public bool IsPaid { get; private set; }
        public PaymentMethod SelectedPayment { get; private set; }
        public int LoyaltyPointsEarned { get; private set; }

        public ParkingSpotDialog(ParkingSpot spot, PricingRule pricing)
        {
            // Handlers wired in markup can fire while InitializeComponent builds the controls,
            // before _spot and _pricing are set; the null guards in RecalculateAmount and the
            // visibility helpers cover that window.
            InitializeComponent();
            _spot = spot;
            _pricing = pricing;
            Initialize();
        }

        // ── Init ──────────────────────────────────────────────────────────────

        private void Initialize()
        {
            // Header
            SpotNumberLbl.Text = _spot.TypeIcon + " #" + _spot.SpotId;
            // A floor of 0 shows the ground-floor label; any other value, negative included, is
            // shown as a number.
            string floorText = _spot.Floor != 0 ? $"Pat {_spot.Floor}" : Strings.GroundFloor;
            HeaderInfoLbl.Text = $"{floorText}   {_spot.Width} × {_spot.Height} {Strings.MeterUnit}";

            // Combos
            TypeCombo.SelectedIndex = _spot.Type switch
            {
                SpotType.VIP => 1,
                SpotType.EV => 2,
                SpotType.Electric => 3,
                SpotType.Camper => 4,
                SpotType.Large => 5,
                _ => 0
            };

            // Index 0 stands for Free and any unlisted status; other methods treat any index above
            // 0 as an active spot.
            StatusCombo.SelectedIndex = _spot.Status switch
            {
                SpotStatus.Occupied => 1,
                SpotStatus.Reserved => 2,
                _ => 0
            };

            // Owner first/last split
            if (!string.IsNullOrEmpty(_spot.OwnerLastName))
            {
                FirstNameBox.Text = _spot.OwnerName;
                LastNameBox.Text = _spot.OwnerLastName;
            }
            else
            {
                // With no stored last name, the full name is split at its first space only: "Ana
                // Maria Pop" gives first "Ana" and last "Maria Pop"; a null name becomes "", which
                // splits into a single empty part.
                var parts = (_spot.OwnerName ?? "").Split(' ', 2);
                FirstNameBox.Text = parts.Length > 0 ? parts[0] : "";
                LastNameBox.Text = parts.Length > 1 ? parts[1] : "";
            }

            PhoneBox.Text = _spot.OwnerPhone;
            EmailBox.Text = _spot.OwnerEmail;
            PlateBox.Text = _spot.LicensePlate;
            ModelBox.Text = _spot.CarModel;
            NotesBox.Text = _spot.Notes;

            // Dates
            if (_spot.IsHourly || _spot.Status == SpotStatus.Free)
            {
                RbHourly.IsChecked = true;
                // The hourly panel is also used for Free spots, defaulting to today and the
                // current time.
                DateFromPicker.SelectedDate = _spot.ReservedFrom?.Date ?? DateTime.Today;
                TimeFromBox.Text = _spot.ReservedFrom?.ToString("HH:mm") ?? DateTime.Now.ToString("HH:mm");
                // Within this branch the condition is false only for an occupied hourly spot,
                // whose stay is still running, so its end time shows now; otherwise the stored end
                // or now plus two hours is used.
                TimeToBox.Text = (_spot.Status != SpotStatus.Occupied || !_spot.IsHourly)
                    ? (_spot.ReservedTo?.ToString("HH:mm") ?? DateTime.Now.AddHours(2).ToString("HH:mm"))
                    : DateTime.Now.ToString("HH:mm");
            }
            else
            {
                // A subscription with no stored dates defaults to one month starting today.
                RbSubscription.IsChecked = true;
                DateFromSubPicker.SelectedDate = _spot.ReservedFrom ?? DateTime.Today;
                DateToSubPicker.SelectedDate = _spot.ReservedTo ?? DateTime.Today.AddMonths(1);
            }

            // The period radio buttons are set before this point, so the panels, header and price
            // are all computed from the loaded state.
            UpdatePanelsVisibility();
            UpdateHeaderStyle();
            RecalculateAmount();
            // && binds tighter than ||, so the box is ticked for (occupied and hourly) or for any
            // spot already marked paid.
            ShortPaidCheck.IsChecked = _spot.Status == SpotStatus.Occupied && _spot.IsHourly || _spot.IsPaid;
            UpdateDurationInfo();

            // Show discount row only if discount is enabled in settings
            DiscountRow.Visibility = SessionContext.Current.Settings?.DiscountEnabled == true
                ? Visibility.Visible : Visibility.Collapsed;

            UpdatePdfButtonVisibility();

            // Timer: keeps the exit time and the amount current for an occupied hourly spot
            if (_spot.Status == SpotStatus.Occupied && _spot.IsHourly)
            {
                // Guarded because this checkout section is looked up by name and may be absent
                // from the window.
                if (CheckoutPanel != null)
                {
                    CheckoutPanel.Visibility = Visibility.Visible;
                    CheckoutEntryLbl.Text = _spot.ReservedFrom?.ToString("HH:mm") ?? "—";
                    CheckoutNowLbl.Text = DateTime.Now.ToString("HH:mm");
                    CheckoutAmountLbl.Text = $"{CalculatedAmount:F2} {Strings.RON}";
                }

                // The displayed times have minute resolution, so a 30 s tick keeps them at most
                // half a minute behind.
                _timer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromSeconds(30) };
                _timer.Tick += OnTimerTick;
                _timer.Start();
                // Stopping on close keeps ticks from updating controls of a window that is gone.
                Closed += (_, _) => _timer?.Stop();
            }
        }

        private void OnTimerTick(object? s, EventArgs e)
        {
            // The running price itself comes from ReservedFrom and DateTime.Now inside
            // RecalculateAmount; this box only displays the time.
            TimeToBox.Text = DateTime.Now.ToString("HH:mm");
            RecalculateAmount();
            if (CheckoutNowLbl != null) CheckoutNowLbl.Text = DateTime.Now.ToString("HH:mm");
        }

        // ── Event Handlers ────────────────────────────────────────────────────

        private void StatusCombo_SelectionChanged(object s, SelectionChangedEventArgs e)
        {
            UpdatePanelsVisibility();
            UpdateHeaderStyle();
            UpdatePdfButtonVisibility();
        }

        private void UpdatePanelsVisibility()
        {
            // Index 1 or 2 (occupied or reserved) counts as active.
            bool isActive = StatusCombo.SelectedIndex > 0;
            bool isSubscription = RbSubscription?.IsChecked == true;

            // Owner details are shown only for an active subscription; vehicle and period need
            // only an active status.
            OwnerPanel.Visibility = (isActive && isSubscription) ? Visibility.Visible : Visibility.Collapsed;
            VehiclePanel.Visibility = isActive ? Visibility.Visible : Visibility.Collapsed;
            PeriodPanel.Visibility = isActive ? Visibility.Visible : Visibility.Collapsed;
        }

        private void UpdatePdfButtonVisibility()
        {
            if (GenPdfBtn == null) return;

            // The PDF is built only from subscription dates, so the button is shown only for an
            // active subscription.
            bool show = RbSubscription.IsChecked == true && StatusCombo.SelectedIndex > 0;
            GenPdfBtn.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private void TypeCombo_SelectionChanged(object s, SelectionChangedEventArgs e)
        {
            UpdateHeaderStyle();
            RecalculateAmount();
        }

        private void UpdateHeaderStyle()
        {
            // A status colour takes precedence; only a Free spot is coloured by type, and among
            // types only VIP and EV get their own colour.
            string color = StatusCombo.SelectedIndex switch
            {
                1 => Strings.OccupiedColor,
                2 => Strings.ReservedColor,
                _ => TypeCombo.SelectedIndex switch
                {
                    1 => Strings.VipColor,
                    2 => Strings.EvColor,
                    _ => Strings.StandardColor
                }
            };
            // ColorConverter throws on a string it cannot parse, so each of these colour strings
            // must be in a format it accepts.
            HeaderBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));

            StatusBadgeText.Text = StatusCombo.SelectedIndex switch
            {
                1 => Strings.StatusOccupied,
                2 => Strings.StatusReserved,
                _ => Strings.StatusAvailable
            };
        }

        private void PeriodType_Changed(object s, RoutedEventArgs e)
        {
            // The radio buttons can raise Checked during InitializeComponent, before these panels
            // exist.
            if (HourlyReservationPanel == null || SubscriptionReservationPanel == null) return;

            bool isH = RbHourly.IsChecked == true;
            HourlyReservationPanel.Visibility = isH ? Visibility.Visible : Visibility.Collapsed;
            SubscriptionReservationPanel.Visibility = isH ? Visibility.Collapsed : Visibility.Visible;

            if (!isH)
            {
                // Defaults are filled only when no start date is set, so dates the user or
                // Initialize already chose are kept.
                if (DateFromSubPicker.SelectedDate == null)
                {
                    DateFromSubPicker.SelectedDate = DateTime.Today;
                    DateToSubPicker.SelectedDate = DateTime.Today.AddMonths(1);
                }
            }

            UpdatePanelsVisibility();
            RecalculateAmount();
            UpdateDurationInfo();
            UpdatePdfButtonVisibility();
        }

        private void PaidCheck_Changed(object s, RoutedEventArgs e)
        {
            UpdateDurationInfo();
            RecalculateAmount();
        }

        private void Period_Changed(object s, SelectionChangedEventArgs e)
        {
            RecalculateAmount();
            UpdateDurationInfo();
        }

        private void UpdateDurationInfo()
        {
            if (DurationInfoPanel == null) return;

            bool isSub = RbSubscription?.IsChecked == true;
            bool isActive = StatusCombo.SelectedIndex > 0;

            DurationInfoPanel.Visibility = (isSub && isActive) ? Visibility.Visible : Visibility.Collapsed;
            if (!isSub || !isActive) return;

            var today = DateTime.Today;
            var from = DateFromSubPicker.SelectedDate ?? today;
            var to = DateToSubPicker.SelectedDate ?? from.AddMonths(1);
            // Days are counted from today to the end date, not from the start: an end date ten
            // days ago gives -10, and the label then shows the count negated.
            int days = (to.Date - today).Days;

            DurationTextLbl.Text = days < 0 ? $"Expirat de {-days} zile" : $"{days} zile";
            DurationBorder.Background = new SolidColorBrush(days >= 0
                ? Color.FromRgb(26, 35, 126)  // Dark Indigo
                : Color.FromRgb(183, 28, 28)); // Dark Red
            DurationTextLbl.Foreground = days >= 0
                ? new SolidColorBrush(Color.FromRgb(144, 202, 249))  // Light Blue
                : new SolidColorBrush(Colors.White);

            // Valid badge
            bool isValid = ShortPaidCheck?.IsChecked == true;
            ValidText.Text = isValid ? "Valid" : "Invalid";
            ValidBadge.Background = new SolidColorBrush(isValid
                ? Color.FromRgb(27, 94, 32)   // Dark Green
                : Color.FromRgb(183, 28, 28)); // Dark Red
            ValidText.Foreground = isValid
                ? new SolidColorBrush(Colors.LightGreen)
                : new SolidColorBrush(Colors.White);
        }

        private void AmountInput_Changed(object s, TextChangedEventArgs e) => RecalculateAmount();

        // ── Amount Calculation ────────────────────────────────────────────────

        private void RecalculateAmount()
        {
            if (_pricing == null) return;

            decimal baseAmt = 0m;
            bool isHourly = RbHourly.IsChecked == true;
            // The selected type is read from the combo rather than from _spot, so a type change is
            // priced before it is saved.
            SpotType selectedType = TypeCombo.SelectedIndex switch
            {
                1 => SpotType.VIP,
                2 => SpotType.EV,
                3 => SpotType.Electric,
                4 => SpotType.Camper,
                5 => SpotType.Large,
                _ => SpotType.Standard
            };

            if (isHourly)
            {
                // Use reserved start if available (Active status), else parse typed time fields
                if (_spot.Status == SpotStatus.Occupied && _spot.IsHourly && _spot.ReservedFrom.HasValue)
                {
                    // An occupied hourly stay is priced from its real entry time to now, in whole
                    // started hours after the free minutes: entry 10:00, now 12:20, 15 free
                    // minutes gives 125 min, 125/60 ≈ 2.08, which rounds up to 3 h.
                    DateTime entryTime = _spot.ReservedFrom.Value;
                    DateTime now = DateTime.Now;
                    int freeMin = SessionContext.Current.Settings?.FreeMinutes ?? 0;
                    decimal h = (decimal)Math.Ceiling(Math.Max((now - entryTime).TotalMinutes - freeMin, 0) / 60);
                    decimal rate = _pricing.HourlyRate;
                    if (SessionContext.Current.Settings?.NightHoursEnabled == true)
                    {
                        int hr = entryTime.Hour;
                        // When the start hour is greater than the end hour, the peak window wraps
                        // past midnight: start 22, end 6 makes hours 22–23 and 0–5 peak. Only the
                        // entry hour is tested.
                        bool isPeak = _pricing.PeakHourStart > _pricing.PeakHourEnd ? hr >= _pricing.PeakHourStart || hr < _pricing.PeakHourEnd : hr >= _pricing.PeakHourStart && hr < _pricing.PeakHourEnd;
                        if (isPeak) rate *= _pricing.PeakMultiplier;
                    }
                    // The multipliers compound: a rate of 5 with peak 1.5 and VIP 2 gives 15 per
                    // hour.
                    if (selectedType == SpotType.VIP) rate *= _pricing.VipMultiplier;
                    if (selectedType == SpotType.EV) rate *= _pricing.EvMultiplier;
                    if (selectedType == SpotType.Camper) rate *= _pricing.CamperMultiplier;
                    if (selectedType == SpotType.Large) rate *= _pricing.LargeMultiplier;
                    baseAmt = h * rate;
                }
                else if (TimeSpan.TryParse(TimeFromBox?.Text, out var tFrom) &&
                         TimeSpan.TryParse(TimeToBox?.Text, out var tTo))
                {
                    int freeMin = SessionContext.Current.Settings?.FreeMinutes ?? 0;
                    // Typed times are billed in fractional hours with no rounding: 09:00–11:30
                    // with no free minutes gives 2.5 h; an end time before the start clamps to 0.
                    double h = Math.Max((tTo - tFrom).TotalMinutes - freeMin, 0) / 60.0;
                    decimal rate = _pricing.HourlyRate;
                    if (SessionContext.Current.Settings?.NightHoursEnabled == true)
                    {
                        int hr = tFrom.Hours;
                        bool isPeak = _pricing.PeakHourStart > _pricing.PeakHourEnd ? hr >= _pricing.PeakHourStart || hr < _pricing.PeakHourEnd : hr >= _pricing.PeakHourStart && hr < _pricing.PeakHourEnd;
                        if (isPeak) rate *= _pricing.PeakMultiplier;
                    }
                    if (selectedType == SpotType.VIP) rate *= _pricing.VipMultiplier;
                    if (selectedType == SpotType.EV) rate *= _pricing.EvMultiplier;
                    if (selectedType == SpotType.Camper) rate *= _pricing.CamperMultiplier;
                    if (selectedType == SpotType.Large) rate *= _pricing.LargeMultiplier;
                    baseAmt = (decimal)h * rate;
                }
            }
            else
            {
                // Subscription: per month, with type multiplier
                if (DateFromSubPicker?.SelectedDate != null && DateToSubPicker?.SelectedDate != null)
                {
                    // Months are a plain calendar-month difference that ignores the day: Jan 31 to
                    // Feb 1 counts 1, Jan 15 to Mar 14 counts 2, and a same-month range is raised
                    // to the minimum of 1.
                    int months = Math.Max(
                        ((DateToSubPicker.SelectedDate.Value.Year - DateFromSubPicker.SelectedDate.Value.Year) * 12) +
                        DateToSubPicker.SelectedDate.Value.Month - DateFromSubPicker.SelectedDate.Value.Month, 1);
                    decimal rate = _pricing.MonthlyRate;
                    if (selectedType == SpotType.VIP) rate *= _pricing.VipMultiplier;
                    if (selectedType == SpotType.EV) rate *= _pricing.EvMultiplier;
                    if (selectedType == SpotType.Camper) rate *= _pricing.CamperMultiplier;
                    if (selectedType == SpotType.Large) rate *= _pricing.LargeMultiplier;
                    baseAmt = months * rate;
                }
            }

            // A comma is turned into a dot before invariant parsing, so "12,5" reads as 12.5;
            // negative values become 0 and unparsable text gives no discount.
            decimal discount = decimal.TryParse(DiscountBox?.Text?.Replace(",", "."), System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture, out var d)
                ? Math.Max(d, 0m) : 0m;

            // A discount above the base floors the total at 0, yet DiscountAmount still keeps the
            // full typed figure: base 20 with a discount of 30 gives 0 and 30.
            decimal finalAmt = Math.Max(baseAmt - discount, 0m);
            DiscountAmount = discount;
            CalculatedAmount = finalAmt;

            // Integer truncation awards points per full 10 of the final amount: 47.50 gives 4 ×
            // LoyaltyPointsPerHour, and anything under 10 gives none.
            LoyaltyPointsEarned = (int)(finalAmt / 10m) * _pricing.LoyaltyPointsPerHour;

            // Update labels
            if (BasePriceLbl != null) BasePriceLbl.Text = $"{baseAmt:F2} {Strings.RON}";
            if (AmountPriceLbl != null) AmountPriceLbl.Text = $"{finalAmt:F2} {Strings.RON}";
            if (PointsLbl != null) PointsLbl.Text = $"{Strings.PointsPrefix}{LoyaltyPointsEarned} {Strings.PointsLabel}";

            if (CheckoutAmountLbl != null)
                CheckoutAmountLbl.Text = $"{finalAmt:F2} {Strings.RON}";
        }

        private void GenPdf_Click(object sender, RoutedEventArgs e)
        {
            var type = TypeCombo.SelectedIndex switch { 1 => SpotType.VIP, 2 => SpotType.EV, 3 => SpotType.Electric, 4 => SpotType.Camper, 5 => SpotType.Large, _ => SpotType.Standard };
            // If both name fields are blank, the trimmed result is empty and the generator
            // receives null as the name.
            string name = (FirstNameBox.Text.Trim() + Strings.NameSeparator + LastNameBox.Text.Trim()).Trim();
            string path = ReservationPdfGenerator.Generate(_spot.SpotId, PlateBox.Text.Trim(), ModelBox.Text.Trim(),
                string.IsNullOrWhiteSpace(name) ? null : name, DateFromSubPicker.SelectedDate, DateToSubPicker.SelectedDate, type);

            // A null path means generation failed; otherwise the file is opened with the shell's
            // default handler for its type.
            if (path != null) Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            else MessageDialog.ShowWarning(this, Strings.PdfErrorTitle, Strings.PdfErrorMessage);
        }

        // ── Save ──────────────────────────────────────────────────────────────

        private void DoneBtn_Click(object sender, RoutedEventArgs e)
        {
            // Recalculating here, before the spot takes the new values, reflects the final field
            // values in CalculatedAmount, DiscountAmount and LoyaltyPointsEarned before the caller
            // reads them; a spot only now made occupied is priced from its typed times, not as a
            // stay that started this moment.
            RecalculateAmount();
            // Same index-to-type mapping as in Initialize and RecalculateAmount.
            _spot.Type = TypeCombo.SelectedIndex switch { 1 => SpotType.VIP, 2 => SpotType.EV, 3 => SpotType.Electric, 4 => SpotType.Camper, 5 => SpotType.Large, _ => SpotType.Standard };
            // The EV-charging flag is derived from the type, so choosing any other type clears it.
            _spot.IsEvCharging = _spot.Type == SpotType.EV;

            _spot.Status = StatusCombo.SelectedIndex switch { 1 => SpotStatus.Occupied, 2 => SpotStatus.Reserved, _ => SpotStatus.Free };
            _spot.Notes = NotesBox.Text;

            // Only an occupied or reserved spot keeps owner, vehicle and period data; a Free spot
            // has all of it cleared below.
            if (_spot.Status != SpotStatus.Free)
            {
                string fName = FirstNameBox.Text.Trim();
                string lName = LastNameBox.Text.Trim();
                _spot.OwnerName = (fName + Strings.NameSeparator + lName).Trim();
                _spot.OwnerLastName = lName;
                _spot.OwnerEmail = EmailBox.Text.Trim();
                _spot.OwnerPhone = PhoneBox.Text.Trim();
                _spot.CarModel = ModelBox.Text.Trim();
                _spot.LicensePlate = PlateBox.Text.Trim();
                _spot.IsHourly = RbHourly.IsChecked == true;
                _spot.IsPaid = ShortPaidCheck.IsChecked == true;

                if (_spot.IsHourly)
                {
                    // If the date is missing or either time fails to parse, the previous
                    // ReservedFrom/ReservedTo are kept. Both times are placed on the same start
                    // date, so an end time earlier than the start gives an end before the start.
                    if (DateFromPicker.SelectedDate.HasValue && TimeSpan.TryParse(TimeFromBox.Text, out var tFrom) && TimeSpan.TryParse(TimeToBox.Text, out var tTo))
                    {
                        _spot.ReservedFrom = DateFromPicker.SelectedDate.Value + tFrom;
                        _spot.ReservedTo = DateFromPicker.SelectedDate.Value + tTo;
                    }
                }
                else
                {
                    _spot.ReservedFrom = DateFromSubPicker.SelectedDate;
                    _spot.ReservedTo = DateToSubPicker.SelectedDate;
                }
            }
            else
            {
                // The chained assignment gives every one of these fields an empty string rather
                // than null.
                _spot.OwnerName = _spot.OwnerEmail = _spot.OwnerPhone = _spot.OwnerLastName =
                _spot.LicensePlate = _spot.CarModel = string.Empty;
                _spot.ReservedFrom = _spot.ReservedTo = null;
                _spot.IsPaid = false;
            }

            IsPaid = ShortPaidCheck.IsChecked == true;
            // Index 0 and any unlisted index map to no payment method.
            SelectedPayment = PaymentCombo.SelectedIndex switch
            {
                1 => PaymentMethod.Cash,
                2 => PaymentMethod.Card,
                3 => PaymentMethod.Transfer,
                _ => PaymentMethod.None
            };
            // Setting DialogResult closes a window shown with ShowDialog and returns true to the
            // caller, who then reads the result properties.
            DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e) => DialogResult = false;

        // ── Keyboard — Escape cancels the dialog ──────────────────────────────
        private void Dialog_KeyDown(object s, System.Windows.Input.KeyEventArgs e)
        {
            // The same as Cancel: the dialog closes with false and the spot is left untouched.
            if (e.Key == System.Windows.Input.Key.Escape) DialogResult = false;
        }
    }
}
