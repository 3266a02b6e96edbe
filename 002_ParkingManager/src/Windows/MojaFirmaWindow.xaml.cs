/*
 * Shows the tenant's company profile in an editable form and saves changes back through the shared
 * API service. The constructor fills the form from the profile cached in SessionContext, and the
 * Loaded handler then fetches a fresh copy and refills the form. Saving builds an
 * UpdateProfileRequest from the trimmed fields. On success it refetches the profile into the
 * session, fires an audit entry and closes with a true DialogResult. The company name field is
 * displayed but not sent in the request.
 */
using ParkingManager.Services;
using System.Windows;
using System.Windows.Input;
using ParkingManagement.Shared.DTOs;
using ParkingManagement.Shared.Requests.Profile;

namespace ParkingManager.Windows
{
    public partial class MojaFirmaWindow : Window
    {
        private readonly ApiService _api = ApiService.Instance;

        public MojaFirmaWindow()
        {
            InitializeComponent();
            // Fills the form from the cached profile so it is not empty while the fetch runs. A
            // null profile gives empty fields and "EUR" as the currency.
            PopuniFormu(SessionContext.Current.Profile);
            Loaded += MojaFirmaWindow_Loaded;
        }

        private async void MojaFirmaWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The form keeps the cached values until this fetch completes.
            await UcitajAsync();
        }

        private async Task UcitajAsync()
        {
            var profil = await _api.GetTenantProfileAsync();
            // A null result leaves both the session cache and the form unchanged.
            if (profil is not null)
            {
                SessionContext.Current.Profile = profil;
                PopuniFormu(profil);
            }
        }

        private void PopuniFormu(TenantProfileDto? p)
        {
            TxtNazivFirme.Text    = p?.TenantName    ?? string.Empty;
            // The header copies the name field after it is set, so both show the same text.
            TxtNazivHeader.Text   = TxtNazivFirme.Text;
            TxtGrad.Text          = p?.City          ?? string.Empty;
            TxtDzava.Text         = p?.Country       ?? string.Empty;
            TxtAdresa.Text        = p?.Address       ?? string.Empty;
            TxtPostanski.Text     = p?.PostalCode    ?? string.Empty;
            TxtWebsite.Text       = p?.Website       ?? string.Empty;
            TxtTelefon.Text       = p?.Phone         ?? string.Empty;
            TxtEmail.Text         = p?.Email         ?? string.Empty;
            TxtDirektor.Text      = p?.Director      ?? string.Empty;
            TxtPIB.Text           = p?.TaxId         ?? string.Empty;
            TxtPDV.Text           = p?.VatNumber     ?? string.Empty;
            TxtSudReg.Text        = p?.CourtAndNumber ?? string.Empty;
            TxtValuta.Text        = p?.Currency      ?? "EUR";
            TxtBankaNaziv.Text    = p?.BankName      ?? string.Empty;
            TxtBankaRacun.Text    = p?.BankAccountNumber ?? string.Empty;
            TxtBeleske.Text       = p?.Notes         ?? string.Empty;
        }

        private async void Sacuvaj_Click(object sender, RoutedEventArgs e)
        {
            // Disabling the button blocks a second save while one is in flight. The finally block
            // re-enables it on every path, including exceptions.
            BtnSacuvaj.IsEnabled = false;
            try
            {
                // Each field is trimmed, and OrNull then turns a blank result into null, so "  "
                // becomes null and " Novi Sad " becomes "Novi Sad". Currency instead falls back to
                // "EUR" when blank.
                var req = new UpdateProfileRequest
                {
                    City                = TxtGrad.Text.Trim().OrNull(),
                    Country             = TxtDzava.Text.Trim().OrNull(),
                    Address             = TxtAdresa.Text.Trim().OrNull(),
                    PostalCode          = TxtPostanski.Text.Trim().OrNull(),
                    Website             = TxtWebsite.Text.Trim().OrNull(),
                    Phone               = TxtTelefon.Text.Trim().OrNull(),
                    Email               = TxtEmail.Text.Trim().OrNull(),
                    Director            = TxtDirektor.Text.Trim().OrNull(),
                    TaxId               = TxtPIB.Text.Trim().OrNull(),
                    VatNumber           = TxtPDV.Text.Trim().OrNull(),
                    CourtAndNumber      = TxtSudReg.Text.Trim().OrNull(),
                    Currency            = string.IsNullOrWhiteSpace(TxtValuta.Text) ? "EUR" : TxtValuta.Text.Trim(),
                    BankName            = TxtBankaNaziv.Text.Trim().OrNull(),
                    BankAccountNumber   = TxtBankaRacun.Text.Trim().OrNull(),
                    Notes               = TxtBeleske.Text.Trim().OrNull(),
                };

                var ok = await _api.UpdateProfileAsync(req);
                if (ok)
                {
                    var profile = await _api.GetTenantProfileAsync();
                    // If the refetch returns null, the previously cached profile is kept.
                    SessionContext.Current.Profile = profile ?? SessionContext.Current.Profile;
                    // The audit call is discarded rather than awaited, so it does not delay the
                    // confirmation. The entity id is the tenant id as a string, or empty when
                    // there is none.
                    _ = _api.LogAuditAsync(
                        DataModel.Enums.AuditAction.ProfileChanged,
                        "TenantProfile",
                        SessionContext.Current.TenantId?.ToString() ?? string.Empty,
                        $"User: {SessionContext.Current.UserName}");
                    MessageBox.Show("✅ Podaci firme su uspešno sačuvani.",
                        "Moja Firma", MessageBoxButton.OK, MessageBoxImage.Information);
                    // Setting DialogResult closes the dialog and reports success to the caller.
                    DialogResult = true;
                }
                else
                {
                    MessageBox.Show("Greška pri čuvanju. Pokušajte ponovo.",
                        "Greška", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            finally { BtnSacuvaj.IsEnabled = true; }
        }

        private void Otkazi_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void NumerickoPolje_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Dozvoli samo cifre za PIB i Poreski broj
            e.Handled = !e.Text.All(char.IsDigit);
        }
    }

    /// <summary>Helper ekstenzija za null ako je string prazan.</summary>
    file static class StringExtensions
    {
        /// <summary>
        /// Returns null for null, empty or whitespace-only input and otherwise returns the string
        /// unchanged, which is why callers trim first.
        /// </summary>
        public static string? OrNull(this string s) => string.IsNullOrWhiteSpace(s) ? null : s;
    }
}
