/*
 * Fixed texts for the monthly-clients window. The nested SR class adds texts for the update
 * download and the colours and icons of the message dialog. A second class holds the texts and
 * presets for adding parking areas and spots. A few methods format a number or a version into
 * their text; the rest return fixed strings.
 */
namespace ParkingManager.Windows;

/// <summary>Texts of the monthly-clients window, and (in <see cref="SR"/>) of the update and message dialogs.</summary>
public static class Loc
{
    public const string Common_Ok = "U redu";
    public const string Common_Error = "Greška";

    // Must equal the labels that ParkingSession.StatusLabel gives, since the status filter compares them.
    public const string Status_ActiveLabel = "Aktivno";
    public const string Status_OverdueLabel = "Isteklo";

    /// <summary>
    /// Ends in a space, and MonthClients_Records starts with one, so a count fits between the two.
    /// </summary>
    public const string MonthClients_Found = "Pronađeno: ";
    public const string MonthClients_Records = " zapisa";
    public const string MonthClients_Extended = "Pretplata je produžena.";
    public const string MonthClients_ExtendError = "Produženje pretplate nije uspjelo.";
    public const string MonthClients_EndConfirmTitle = "Završetak pretplate";
    public const string MonthClients_EndConfirmText = "Završiti mjesečnu pretplatu klijenta ";
    /// <summary>
    /// Opens a bracket that MonthClients_EndConfirmRefund closes, so the two are used together.
    /// </summary>
    public const string MonthClients_EndConfirmPlate = " (tablice ";
    public const string MonthClients_EndConfirmRefund = ")? Uplaćeni iznos se ne vraća.";
    public const string MonthClients_Ended = "Pretplata je završena.";
    public const string MonthClients_EndError = "Završetak pretplate nije uspio.";

    public static class SR
    {
        public const string NoValue = "—";

        /// <summary>
        /// A null version leaves the end of the title empty.
        /// </summary>
        public static string MandatoryUpdateTitle(string? version) => $"Obavezno ažuriranje na verziju {version}";
        public static string UpdateDownloading() => "Preuzimanje ažuriranja...";
        public static string UpdateZeroPercent() => "0%";
        public static string UpdateFullPercent() => "100%";
        public static string UpdateReadyToInstall() => "Ažuriranje je preuzeto i spremno za instalaciju.";
        public static string UpdateReadyTitle() => "Ažuriranje je spremno";
        public static string UpdateDownloadFailed(string? error) => $"Preuzimanje nije uspjelo: {error}";
        public static string UpdateFailedTitle() => "Ažuriranje nije preuzeto";
        /// <summary>
        /// The "0" format rounds to a whole number: 42.6 gives "43%".
        /// </summary>
        public static string UpdatePercent(double percent) => $"{percent:0}%";
        /// <summary>
        /// Same rounding as UpdatePercent, with the word in front of the number.
        /// </summary>
        public static string UpdateDownloadingPercent(double percent) => $"Preuzimanje... {percent:0}%";
        public static string UpdateVerifying() => "Provjera preuzetih datoteka...";

        // Header colours and icons of MessageDialog: error, warning, question and info.
        public static string ErrorHeaderColor() => "#C62828";
        public static string ErrorIcon() => "✖";
        /// <summary>
        /// The same colour as the error header, so the error button matches it.
        /// </summary>
        public static string ErrorButtonColor() => "#C62828";
        public static string WarningColor() => "#EF6C00";
        public static string WarningIcon() => "⚠";
        public static string InfoColor() => "#1565C0";
        public static string QuestionIcon() => "?";
        public static string InfoIcon() => "ℹ";
    }
}

/// <summary>Texts and presets of the layout editor's "add parking area" dialog and of new spots.</summary>
public static class StringsResources
{
    public static string AddParkingTitle() => "Dodaj parking površinu";
    public static string AddParkingType() => "Vrsta:";
    public static string AddParkingCar() => "Automobili";
    public static string AddParkingSideways() => "Bočno parkiranje";
    public static string AddParkingForecourt() => "Predprostor";
    public static string AddParkingWidth() => "Širina:";
    public static string AddParkingHeight() => "Visina:";
    /// <summary>
    /// Default texts for the width and height boxes, given as strings rather than numbers.
    /// </summary>
    public static string AddParkingDefaultWidth() => "80";
    public static string AddParkingDefaultHeight() => "30";
    public static string AddParkingConfirm() => "Dodaj";
    public static string AddParkingCancel() => "Odustani";
    public static string AddParkingStatus() => "Dodana površina: ";

    public static string ShapeRect() => lr.sr.BH();
    /// <summary>
    /// Fill colours of the three area presets as #RRGGBB strings, with white as the stroke they
    /// share.
    /// </summary>
    public static string ShapePresetCar() => "#2A3A5E";
    public static string ShapePresetSideways() => "#2A5E3A";
    public static string ShapePresetForecourt() => "#5E4A2A";
    public static string ShapePresetStroke() => "#FFFFFF";

    public static string Slot() => "P";
    /// <summary>
    /// "D2" pads to at least two digits: 7 gives "07", while 123 stays "123".
    /// </summary>
    public static string SpotNumberFormat() => "D2";
    public static string SpotAddedPrefix() => "Dodano mjesto ";
    public static string SpotAddedSuffix() => ".";
    public static string AuditSpotCreatedPrefix() => "Kreirano mjesto ";
    /// <summary>
    /// Opens a bracket that AuditSpotSuffix closes.
    /// </summary>
    public static string AuditSpotTypeSeparator() => " (vrsta: ";
    public static string AuditSpotSuffix() => ")";
}
