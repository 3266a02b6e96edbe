/*
 * A WPF dialog for editing a PricingRule in place. The constructor copies the rule's values into
 * text boxes, then enables or disables the peak-hour fields according to the session settings.
 * Every text change re-checks the edited box and rebuilds a live price preview. Save parses the
 * inputs, requires positive multipliers, and writes the results back into the same PricingRule
 * object the caller passed in. It then closes with DialogResult true, while Cancel closes with
 * false and leaves the rule unchanged. In offline mode a warning is shown and the inputs and Save
 * are disabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ParkingManager.Models;

namespace ParkingManager.Windows
{
    public partial class PricingDialog : Window
    {
        private readonly PricingRule _pricing;
        /// <summary>
        /// Input_Changed returns early until this is set, so text assigned while LoadValues fills
        /// the boxes does not trigger validation or a preview over half-filled fields.
        /// </summary>
        private bool _initialized;

        public PricingDialog(PricingRule pricing, bool isOffline = false)
        {
            InitializeComponent();
            _pricing = pricing;
            // Values are loaded before the flag is raised, and then a single explicit preview is
            // drawn once every box holds its value.
            LoadValues();
            _initialized = true;
            UpdatePreview();

            if (isOffline)
            {
                OfflineWarningBorder.Visibility = Visibility.Visible;
                // This runs after LoadValues so that the peak-hour boxes, which LoadValues may
                // already have disabled, keep that state.
                SetFieldsEnabled(false);
            }
        }

        private void SetFieldsEnabled(bool enabled)
        {
            TxtHourly.IsEnabled = enabled;
            TxtDaily.IsEnabled = enabled;
            TxtMonthly.IsEnabled = enabled;
            TxtVipMultiplier.IsEnabled = enabled;
            TxtEvMultiplier.IsEnabled = enabled;
            TxtCamperMultiplier.IsEnabled = enabled;
            TxtLargeMultiplier.IsEnabled = enabled;
            // The peak fields are ANDed with their current state, so passing true never re-enables
            // boxes that LoadValues locked because night-hour editing is off, while passing false
            // disables them all.
            TxtPeakStart.IsEnabled = enabled && TxtPeakStart.IsEnabled;
            TxtPeakEnd.IsEnabled = enabled && TxtPeakEnd.IsEnabled;
            TxtPeakMultiplier.IsEnabled = enabled && TxtPeakMultiplier.IsEnabled;
            TxtLoyaltyPoints.IsEnabled = enabled;
            BtnSave.IsEnabled = enabled;
        }

        private void LoadValues()
        {
            // "F2" formats with the current culture and may emit a comma decimal separator.
            // TryParse swaps commas for dots, so these texts parse back correctly, for example
            // "12,50" becomes 12.50.
            TxtHourly.Text = _pricing.HourlyRate.ToString("F2");
            TxtDaily.Text = _pricing.DailyRate.ToString("F2");
            TxtMonthly.Text = _pricing.MonthlyRate.ToString("F2");
            TxtVipMultiplier.Text = _pricing.VipMultiplier.ToString("F2");
            TxtEvMultiplier.Text = _pricing.EvMultiplier.ToString("F2");
            TxtCamperMultiplier.Text = _pricing.CamperMultiplier.ToString("F2");
            TxtLargeMultiplier.Text = _pricing.LargeMultiplier.ToString("F2");
            TxtLoyaltyPoints.Text = _pricing.LoyaltyPointsPerHour.ToString();
            TxtPeakStart.Text = _pricing.PeakHourStart.ToString();
            TxtPeakEnd.Text = _pricing.PeakHourEnd.ToString();
            TxtPeakMultiplier.Text = _pricing.PeakMultiplier.ToString("F2");

            // When Settings is null, both flags fall back to false, so the peak boxes are disabled
            // and the disabled-info text is shown.
            var settings = Services.SessionContext.Current.Settings;
            var nightEnabled = settings?.NightHoursEnabled ?? false;
            var nightEditable = settings?.AllowNightHoursEditing ?? false;

            TxtNightHoursInfo.Text = nightEnabled ? Strings.NightHoursEnabledInfo() : Strings.NightHoursDisabledInfo();
            TxtNightHoursInfo.Foreground = nightEnabled
                ? new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(100, 149, 237))
                : new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(150, 150, 150));

            TxtPeakStart.IsEnabled = nightEditable;
            TxtPeakEnd.IsEnabled = nightEditable;
            TxtPeakMultiplier.IsEnabled = nightEditable;
            TxtPeakHoursLabel.Text = nightEditable ? Strings.PeakHoursEditableLabel() : Strings.PeakHoursReadOnlyLabel();
        }

        private void Input_Changed(object sender, TextChangedEventArgs e)
        {
            if (!_initialized) return;
            ValidateField(sender as TextBox);
            UpdatePreview();
        }

        /// <summary>
        /// Commas become dots before parsing with the invariant culture, so "7,5" and "7.5" both
        /// yield 7.5. When the box or its text is null, parsing fails and val is 0.
        /// </summary>
        private static bool TryParse(TextBox? tb, out decimal val)
            => decimal.TryParse(tb?.Text?.Replace(',', '.'),
                System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture,
                out val);

        /// <summary>
        /// Integers are parsed with the current culture and without the comma replacement applied
        /// to decimals.
        /// </summary>
        private static bool TryParse(TextBox? tb, out int val)
            => int.TryParse(tb?.Text, out val);

        private void ValidateField(TextBox? tb)
        {
            if (tb == null) return;
            // Every box is checked as a decimal, including the integer boxes, so the border shows
            // only whether the text parses as a decimal.
            var valid = decimal.TryParse(tb.Text?.Replace(',', '.'),
                System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture, out _);
            tb.BorderBrush = valid
                ? new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(Strings.ValidBorderColor()))
                : new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
        }

        private void UpdatePreview()
        {
            // Any exception is swallowed, leaving whichever preview texts were already set.
            try
            {
                // Parse results are ignored here, so an unparsable box contributes 0 to the
                // preview.
                TryParse(TxtHourly, out decimal hourly);
                TryParse(TxtMonthly, out decimal monthly);
                TryParse(TxtVipMultiplier, out decimal vip);
                TryParse(TxtEvMultiplier, out decimal ev);
                TryParse(TxtCamperMultiplier, out decimal camper);
                TryParse(TxtLargeMultiplier, out decimal large);
                TryParse(TxtPeakMultiplier, out decimal peakMul);
                TryParse(TxtPeakStart, out int nightStart);
                TryParse(TxtPeakEnd, out int nightEnd);
                TryParse(TxtPreviewHours, out int hours);
                // An empty, invalid or non-positive preview duration is treated as one hour.
                if (hours <= 0) hours = 1;

                var settings = Services.SessionContext.Current.Settings;
                var nightEnabled = settings?.NightHoursEnabled ?? false;

                // Ночной тариф через интервал [NightStart, NightEnd), включая полночь.
                bool isNightNow = false;
                if (nightEnabled)
                {
                    // When start is greater than end, the interval wraps past midnight: with start
                    // 22 and end 6, hours 23 and 3 count as night and hour 12 does not. If start
                    // equals end, neither branch matches any hour, so it is never night.
                    int hour = DateTime.Now.Hour;
                    isNightNow = nightStart > nightEnd
                        ? (hour >= nightStart || hour < nightEnd)
                        : (hour >= nightStart && hour < nightEnd);
                }

                // For example, a rate of 10 over 3 hours gives 30, and with a multiplier of 1.5 at
                // night the effective price becomes 45.
                var hourlyPrice = hourly * hours;
                decimal effectiveHourly = (nightEnabled && isNightNow) ? hourlyPrice * peakMul : hourlyPrice;

                TxtHourlyPreview.Text = $"{Strings.HourlyPreviewPrefix()}{hours}{Strings.HourlyPreviewMiddle()}{hourlyPrice:F2}{Strings.CurrencySuffix()}";

                if (!nightEnabled)
                    TxtNightHoursPreview.Text = Strings.NightHoursOffPreview();
                else if (isNightNow)
                    TxtNightHoursPreview.Text = $"{Strings.NightHoursActivePreviewPrefix()}{peakMul:F2}{Strings.ResultSeparator()}{effectiveHourly:F2}{Strings.CurrencySuffix()}";
                else
                    TxtNightHoursPreview.Text = $"{Strings.NightHoursInactivePreviewPrefix()}{hourlyPrice:F2}{Strings.CurrencySuffix()}";

                // Vehicle-type previews build on the night-adjusted total, and a multiplier of
                // zero or below, including an unparsed one, shows the "off" text instead.
                var vipPrice = effectiveHourly * vip;
                TxtVipPreview.Text = vip > 0 ? $"{Strings.VipPreviewPrefix()}{hours}{Strings.MultiplierSeparator()}{vip:F2}{Strings.ResultSeparator()}{vipPrice:F2}{Strings.CurrencySuffix()}" : Strings.VipPreviewOff();

                var evPrice = effectiveHourly * ev;
                TxtEvPreview.Text = ev > 0 ? $"{Strings.EvPreviewPrefix()}{hours}{Strings.MultiplierSeparator()}{ev:F2}{Strings.ResultSeparator()}{evPrice:F2}{Strings.CurrencySuffix()}" : Strings.EvPreviewOff();

                var camperPrice = effectiveHourly * camper;
                TxtCamperPreview.Text = camper > 0 ? $"{Strings.CamperPreviewPrefix()}{hours}{Strings.MultiplierSeparator()}{camper:F2}{Strings.ResultSeparator()}{camperPrice:F2}{Strings.CurrencySuffix()}" : Strings.CamperPreviewOff();

                var largePrice = effectiveHourly * large;
                TxtLargePreview.Text = large > 0 ? $"{Strings.LargePreviewPrefix()}{hours}{Strings.MultiplierSeparator()}{large:F2}{Strings.ResultSeparator()}{largePrice:F2}{Strings.CurrencySuffix()}" : Strings.LargePreviewOff();

                TxtMonthlyPreview.Text = $"{Strings.MonthlyPreviewPrefix()}{monthly:F2}{Strings.MonthlyPreviewSuffix()}";
            }
            catch { }
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // The daily rate and loyalty points are checked only here. The conditions
            // short-circuit, so the first unparsable box shows the message and nothing is written.
            if (!TryParse(TxtHourly, out decimal hourly) ||
                !TryParse(TxtDaily, out decimal daily) ||
                !TryParse(TxtMonthly, out decimal monthly) ||
                !TryParse(TxtVipMultiplier, out decimal vip) ||
                !TryParse(TxtEvMultiplier, out decimal ev) ||
                !TryParse(TxtCamperMultiplier, out decimal camper) ||
                !TryParse(TxtLargeMultiplier, out decimal large) ||
                !TryParse(TxtLoyaltyPoints, out int loyaltyPts))
            {
                MessageBox.Show(Strings.InvalidInputMessage(),
                    Strings.ValidationTitle(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Only the four multipliers are checked for sign, so the rates and loyalty points are
            // accepted at any parsed value.
            if (vip <= 0 || ev <= 0 || camper <= 0 || large <= 0)
            {
                MessageBox.Show(Strings.InvalidMultiplierMessage(),
                    Strings.ValidationTitle(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // From here on, the caller's PricingRule object is modified directly, before
            // DialogResult is set.
            _pricing.HourlyRate = hourly;
            _pricing.DailyRate = daily;
            _pricing.MonthlyRate = monthly;
            _pricing.VipMultiplier = vip;
            _pricing.EvMultiplier = ev;
            _pricing.CamperMultiplier = camper;
            _pricing.LargeMultiplier = large;
            _pricing.LoyaltyPointsPerHour = loyaltyPts;

            // Сохраняем параметры ночного тарифа только если они доступны для редактирования
            if (Services.SessionContext.Current.Settings?.AllowNightHoursEditing == true &&
                TryParse(TxtPeakStart, out int ps) &&
                TryParse(TxtPeakEnd, out int pe) &&
                TryParse(TxtPeakMultiplier, out decimal pm) &&
                ps >= 0 && ps <= 23 &&
                pe >= 0 && pe <= 23 &&
                pm > 0)
            {
                // This is reached only when editing is allowed, both hours are in the range 0 to
                // 23, and the multiplier is positive. Otherwise the old peak values stay while the
                // fields above are still saved.
                _pricing.PeakHourStart = ps;
                _pricing.PeakHourEnd = pe;
                _pricing.PeakMultiplier = pm;
            }

            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }

        /// <summary>
        /// Cancel leaves _pricing untouched, because writes happen only in BtnSave_Click.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e) => DialogResult = false;
    }
}
