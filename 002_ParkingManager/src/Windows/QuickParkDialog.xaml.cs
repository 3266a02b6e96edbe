/*
 * Checks a vehicle into one parking spot and collects the entry details. The constructor
 * pre-selects the spot type from the spot and seeds the contract dates with today and one month
 * later. A once-per-second timer refreshes the summary line, and the mode radios switch between a
 * clock display and a monthly contract whose price is the number of months times the monthly rate
 * times a type multiplier. Confirming runs a blacklist check and then CommitResults, which copies
 * the control values into the public properties and sets DialogResult to true, so the caller
 * should read them only after ShowDialog returns true.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ParkingManager.Models;
using ParkingManager.Services;
using ParkingManager.DataModel.Enums;

namespace ParkingManager.Windows;

public partial class QuickParkDialog : Window
{
    // ── Cena a konfigurace (nastavena v konstruktoru) ────────────────────────
    private readonly PricingRule? _pricing;
    /// <summary>
    /// Only SpotId is read later, when printing the reservation.
    /// </summary>
    private readonly ParkingSpot  _spot;

    // Flag — brání tomu, aby se při každé změně data spouštělo přepočítání
    private bool _updatingContracts;

    // Public výsledky — inicializovány v CommitResults() před zavřením okna
    public string           LicensePlate         { get; private set; } = string.Empty;
    /// <summary>
    /// These keep their initial values until CommitResults runs.
    /// </summary>
    public string           CarModel            { get; private set; } = string.Empty;
    public string           Notes               { get; private set; } = string.Empty;
    public PaymentMethod    SelectedPayment     { get; private set; }
    public SpotType         SelectedType        { get; private set; }
    public bool             IsMonthly           { get; private set; }
    public bool             IsDaily             { get; private set; }
    /// <summary>
    /// IsPaid is written only in monthly mode and otherwise stays false.
    /// </summary>
    public bool             IsPaid              { get; private set; }

    // Kontraktové výsledky
    public string           OwnerName           { get; private set; } = string.Empty;
    /// <summary>
    /// The owner fields and both dates are filled only in monthly mode; otherwise they stay empty
    /// or null.
    /// </summary>
    public string           OwnerPhone          { get; private set; } = string.Empty;
    public string           OwnerEmail          { get; private set; } = string.Empty;
    public string           OwnerAddress        { get; private set; } = string.Empty;
    public DateTime?        DateFrom            { get; private set; }
    public DateTime?        DateTo              { get; private set; }
    /// <summary>
    /// CalculatedAmount is set by UpdateContractCalculation, not CommitResults, so it holds the
    /// last monthly price computed, even after the mode is switched away from monthly.
    /// </summary>
    public decimal          CalculatedAmount    { get; private set; }

    /// <summary>
    /// When floorName is given it replaces the label built from spot.Floor.
    /// </summary>
    public QuickParkDialog(ParkingSpot spot, PricingRule? pricing, string? floorName = null)
    {
        InitializeComponent();
        _pricing = pricing;
        _spot    = spot;

        // Popis místa v horním pruhu
        var floorLabel = floorName ?? (spot.Floor != 0 ? $"Level {spot.Floor}" : "Ground Floor");
        // For example, Floor 0 gives "Ground Floor" and Floor 2 gives "Level 2".
        headerText.Text = $"{spot.TypeIcon} Spot {spot.SpotId}  ·  {floorLabel}";

        // Typ místa — přednastav ComboBox na aktuální typ místa
        spotTypeCombo.SelectedIndex = spot.Type switch
        {
            SpotType.VIP       => 1,
            SpotType.EV        => 2,
            SpotType.Disabled  => 3,
            SpotType.Camper    => 4,
            SpotType.Large     => 5,
            _                  => 0,
        };

        // Smlouva — přednastav datumy: dnes → za měsíc. Nesmí se cyklit updateContractCalculation.
        _updatingContracts = true;
        // With the flag set, both date handlers return at once, so seeding the pickers triggers no
        // recalculation.
        dateFromPicker.SelectedDate = DateTime.Today;
        dateToPicker.SelectedDate   = DateTime.Today.AddMonths(1);
        _updatingContracts = false;
        UpdatePreview();
        // The clock in the summary stays current because the timer calls UpdatePreview every
        // second.
        _timer.Tick   += (_, _) => UpdatePreview();
        _timer.Start();
        // Stopping the timer on close keeps it from writing into a closed window.
        Closed       += (_, _) => _timer.Stop();
        Loaded       += (_, _) => licensePlateBox.Focus();
    }
    /// <summary>
    /// Field initializers run before the constructor body, so the timer already exists when the
    /// constructor subscribes to it.
    /// </summary>
    private readonly System.Windows.Threading.DispatcherTimer _timer = new()
        { Interval = TimeSpan.FromSeconds(1) };

    // ── Bindings ─────────────────────────────────────────────────────────────

    private void UpdatePreview()
    {
        // A null radio counts as not monthly. Monthly mode shows a day count instead of the clock.
        if (monthlyRadio?.IsChecked == true) { UpdateDaysPreview(); return; }
        // This gives the current time and date, for example "14:05 – 03.06.2025".
        summaryText.Text = DateTime.Now.ToString("HH:mm – dd.MM.yyyy");
    }

    private void UpdateDaysPreview()
    {
        // If either picker is empty, a placeholder is shown instead of a count.
        if (dateFromPicker.SelectedDate is not { } from || dateToPicker.SelectedDate is not { } to)
        {
            summaryText.Text = "Amount due: —";
            return;
        }

        // Time parts are dropped, so 15 January to 15 February gives 31. The count is negative if
        // To is earlier than From.
        int days = (to.Date - from.Date).Days;
        summaryText.Text = $"{days} days";
    }

    /// <summary>
    /// The Enter key path in Window_KeyDown also depends on this enabled state.
    /// </summary>
    private void OnContractTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        // Dokud je poznávací značka prázdná, tlačítko V zablokováno.
        checkButton.IsEnabled = !string.IsNullOrWhiteSpace(licensePlateBox.Text);
    }

    private void OnModeChanged(object sender, RoutedEventArgs e)
    {
        // Mode events can fire while the window is still being built and these named controls are
        // still null.
        if (monthlyPanel == null || timeRangeBorder == null) return;

        bool isTimed   = hourlyRadio.IsChecked == true;
        bool isDaily   = dailyRadio?.IsChecked == true;
        bool isMonthly = monthlyRadio.IsChecked == true;

        monthlyPanel.Visibility    = isMonthly                ? Visibility.Visible : Visibility.Collapsed;
        // Hourly and daily modes share the same time range panel.
        timeRangeBorder.Visibility = (isTimed || isDaily)     ? Visibility.Visible : Visibility.Collapsed;

        if (generatePdfButton is not null)
            generatePdfButton.Visibility = isMonthly ? Visibility.Visible : Visibility.Collapsed;

        // The price is recalculated first and then the summary is refreshed.
        UpdateContractCalculation();
        UpdatePreview();
    }

    private void OnDateFromChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        // Returns on programmatic changes made under the flag and when the picker is cleared.
        if (_updatingContracts || dateFromPicker.SelectedDate is not { } newFrom) return;

        // Při změně pickeru "Valid from" vždy posunout platnost na +1 měsíc.
        // (Freeze flag blokuje echo, aby se handler nezpouštěl do nekonečna)
        _updatingContracts = true;
        // AddMonths clamps the day, so 31 January moves To to the last day of February. Because
        // the flag is set, the normalization in OnDateToChanged is skipped.
        dateToPicker.SelectedDate = newFrom.AddMonths(1);
        _updatingContracts = false;
        UpdateContractCalculation();
    }

    private void OnDateToChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        if (_updatingContracts || dateFromPicker.SelectedDate is not { } newFrom || dateToPicker.SelectedDate is not { } to) return;

        // Zachovat KALENDÁŘNÍ den (Od 15 → Do 15), ne konstantních 30 dnů.
        var fromDay = newFrom.Day;
        // For example, if From is the 31st and the user picks a date in April, the day is clamped
        // to 30 April.
        int lastDayOfTarget = DateTime.DaysInMonth(to.Year, to.Month);
        var desired = new DateTime(to.Year, to.Month, Math.Min(fromDay, lastDayOfTarget));

        // Pokud normalizace shodila datum na Od (nebo před něj) → tichý posun o +1 měsíc.
        if (desired <= newFrom) desired = newFrom.AddMonths(1);

        // The picker is written only when the value changes, which avoids an extra selection
        // event.
        if (desired != to)
        {
            _updatingContracts = true;
            dateToPicker.SelectedDate = desired;
            _updatingContracts = false;
        }
        UpdateContractCalculation();
    }

    private void UpdateContractCalculation()
    {
        // Returns early while the window is still being built.
        if (monthlyBorder == null) return;

        bool isMonthly = monthlyRadio?.IsChecked == true;

        monthlyBorder.Visibility = isMonthly ? Visibility.Visible : Visibility.Collapsed;

        // Outside monthly mode, this returns before CalculatedAmount is touched.
        if (!isMonthly || dateFromPicker.SelectedDate == null || dateToPicker.SelectedDate == null)
            return;

        DateTime from   = dateFromPicker.SelectedDate.Value;
        DateTime to     = dateToPicker.SelectedDate.Value;

        // Spočítat uplynulé celé měsíce na základě kalendářních dat (Od do Do),
        // ne konstantních 30 dnů. Minimálně 1 měsíc.
        int months = Math.Max(1, (to.Year - from.Year) * 12 + (to.Month - from.Month));

        // The months value counts calendar month steps and ignores the day, so 31 January to 1
        // March gives 2. A To date in the same month or earlier gives 0 or less, which is raised
        // to 1. Without a pricing rule the rate is 0.
        decimal rate = _pricing?.MonthlyRate ?? 0;

        // The index mapping matches the constructor and CommitResults. Disabled and Standard keep
        // the base rate.
        SpotType effectiveType =
            spotTypeCombo.SelectedIndex == 1 ? SpotType.VIP      :
            spotTypeCombo.SelectedIndex == 2 ? SpotType.EV       :
            spotTypeCombo.SelectedIndex == 3 ? SpotType.Disabled :
            spotTypeCombo.SelectedIndex == 4 ? SpotType.Camper   :
            spotTypeCombo.SelectedIndex == 5 ? SpotType.Large :
            SpotType.Standard;

        if (_pricing != null)
        {
            // At most one multiplier applies, because effectiveType has a single value.
            if (effectiveType == SpotType.VIP)      rate *= _pricing.VipMultiplier;
            if (effectiveType == SpotType.EV)       rate *= _pricing.EvMultiplier;
            if (effectiveType == SpotType.Camper)   rate *= _pricing.CamperMultiplier;
            if (effectiveType == SpotType.Large)    rate *= _pricing.LargeMultiplier;
        }

        // For example, 3 months at a rate of 1000 with a VIP multiplier of 1.5 gives 4500.
        decimal amount = months * rate;
        CalculatedAmount = amount;

        periodText.Text = months == 1
            ? "1 month (30 days)"
            : $"{months} months ({(months < 5 ? "krát" : "krát")} 30 dní)";

        // The amount is shown with two decimals followed by the currency symbol.
        amountText.Text  = $"{amount:F2} {Services.CurrencyService.Symbol}";

        // Only the day of the month is compared. A clamp from the 31st to the 30th, for example,
        // makes the note visible.
        bool sameDay = to.Day == from.Day;
        if (endDayNoteText is not null)
        {
            endDayNoteText.Visibility = sameDay ? Visibility.Collapsed : Visibility.Visible;
            if (!sameDay)
                endDayNoteText.Text =
                    $"Valid to is not today ({to:dd.MM.yyyy}) — permit is months long, counting from check-in.";
        }

        UpdateDaysPreview();
    }

    // ── Akce tlačítek ─────────────────────────────────────────────────────────

    // Freeze — V je do potvrzení zablokováno.
    private bool _confirming;
    /// <summary>
    /// No exception escapes this async void handler, because the awaited method catches everything.
    /// </summary>
    private async void Confirm_Click(object sender, RoutedEventArgs e)
    {
        await CheckBlacklistAndConfirmAsync();
    }

    private async Task CheckBlacklistAndConfirmAsync()
    {
        // Online pre verifikaci zakázaných SPZ na centrále.
        if (_confirming) return;
        // The flag blocks re-entry from a double click or from Enter while the check is awaited.
        // After a successful commit it stays set, since the dialog closes.
        _confirming = true;

        // Blokujeme V, dokud asynchronní kontrola nedoběhne.
        checkButton.IsEnabled = false;
        try
        {
            // The plate is normalized the same way CommitResults stores it.
            string plate = licensePlateBox.Text.Trim().ToUpperInvariant();
            // An empty plate skips the check and goes straight to CommitResults.
            if (!string.IsNullOrEmpty(plate))
            {
                bool banned   = false;
                string reason = string.Empty;

                // Známý offline stav → rovnou lokální kontrola.
                if (ParkingManager.Services.OfflineSyncService.IsKnownOffline)
                {
                    (banned, reason) = LocalBlacklistService.Check(plate);
                }
                else
                {
                    try
                    {
                        // If the API call has not finished within 800 ms, or has faulted, banned
                        // stays false and check-in continues. The request is not awaited any
                        // further.
                        var check = ParkingManager.Services.ApiService.Instance.CheckBlacklistAsync(plate);
                        // Timeout 800ms — po vypršení se pokračuje bez zákazu.
                        var winner = await Task.WhenAny(check, Task.Delay(800));
                        if (ReferenceEquals(winner, check) && check.IsCompletedSuccessfully)
                            (banned, reason) = check.Result;
                    }
                    catch { }
                }

                if (banned)
                {
                    var msg = $"⚠️ VEHICLE IS ON BLACKLIST!\n\nLicense plate: {plate}\nReason: {(string.IsNullOrEmpty(reason) ? "—" : reason)}\n\nContinue anyway?";
                    // The modal prompt blocks until the operator answers. Yes falls through to
                    // CommitResults.
                    if (System.Windows.MessageBox.Show(msg, "Blacklist warning",
                            System.Windows.MessageBoxButton.YesNo,
                            System.Windows.MessageBoxImage.Warning)
                        == System.Windows.MessageBoxResult.No)
                    {
                        // Operátor se rozmyslel — umožníme další V, nezavíráme dialog.
                        _confirming = false;
                        checkButton.IsEnabled = true;
                        return;
                    }
                }
            }

            CommitResults();
        }
        catch
        {
            // Any failure re-enables confirming so the operator can try again.
            _confirming = false;
            checkButton.IsEnabled = true;
        }
    }

    /// <summary>
    /// Setting DialogResult closes the modal dialog, and ShowDialog returns false.
    /// </summary>
    private void Cancel_Click(object sender, RoutedEventArgs e) => DialogResult = false;

    private void PrintContract_Click(object sender, RoutedEventArgs e)
    {
        var type = spotTypeCombo.SelectedIndex switch
        {
            1 => SpotType.VIP,
            2 => SpotType.EV,
            3 => SpotType.Disabled,
            4 => SpotType.Camper,
            5 => SpotType.Large,
            _ => SpotType.Standard,
        };

        // A blank owner name is passed as null.
        var ownerName = ownerNameBox.Text.Trim();

        string? path = ReservationPdfGenerator.Generate(
            _spot.SpotId,
            licensePlateBox.Text.Trim(),
            carModelBox.Text.Trim(),
            string.IsNullOrWhiteSpace(ownerName) ? null : ownerName,
            dateFromPicker.SelectedDate,
            dateToPicker.SelectedDate,
            type);

        // A null path means the PDF was not produced. Otherwise the file opens in the default
        // shell application.
        if (path is not null)
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true });
        else
            MessageDialog.ShowWarning(this, "Print Error", "Unable to generate reservation.");
    }

    /// <summary>
    /// Enter goes through the same re-entry guard as the button.
    /// </summary>
    private async void Window_KeyDown(object sender, KeyEventArgs e)
    {
        // Enter potvrdí jen když je V povolené — jinak by Enter proklouzl dialogem.
        if (e.Key == Key.Enter && checkButton.IsEnabled)
            await CheckBlacklistAndConfirmAsync();
        // Escape cancels the dialog the same way Cancel does.
        if (e.Key == Key.Escape)
            DialogResult = false;
    }

    /// <summary>
    /// Text is trimmed, the plate is upper-cased, and unknown combo indexes fall back to Cash and
    /// Standard.
    /// </summary>
    private void CommitResults()
    {
        LicensePlate     = licensePlateBox.Text.Trim().ToUpperInvariant();
        CarModel         = carModelBox.Text.Trim();
        Notes           = notesBox.Text.Trim();
        SelectedPayment = paymentCombo.SelectedIndex switch
        {
            1 => PaymentMethod.Card,
            2 => PaymentMethod.Voucher,
            3 => PaymentMethod.Invoice,
            _ => PaymentMethod.Cash,
        };

        SelectedType = spotTypeCombo.SelectedIndex switch
        {
            1 => SpotType.VIP,
            2 => SpotType.EV,
            3 => SpotType.Disabled,
            4 => SpotType.Camper,
            5 => SpotType.Large,
            _ => SpotType.Standard,
        };

        IsMonthly = monthlyRadio.IsChecked == true;
        // A null daily radio counts as false.
        IsDaily   = dailyRadio?.IsChecked == true;

        // Owner and date fields are captured only for monthly contracts.
        if (IsMonthly)
        {
            OwnerName         = ownerNameBox.Text.Trim();
            OwnerPhone        = ownerPhoneBox.Text.Trim();
            OwnerEmail        = ownerEmailBox.Text.Trim();
            OwnerAddress      = ownerAddressBox.Text.Trim();
            DateFrom          = dateFromPicker.SelectedDate;
            DateTo            = dateToPicker.SelectedDate;
            IsPaid            = isPaidCheckBox.IsChecked == true;
        }

        // Setting DialogResult to true closes the dialog, so ShowDialog returns true.
        DialogResult = true;
    }
}
