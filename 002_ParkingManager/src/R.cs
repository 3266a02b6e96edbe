/*
 * Constant texts and file names for start-up and error handling, kept in two static classes; as
 * const fields their values are copied into each caller at compile time.
 */
namespace ParkingManager;

/// <summary>Texts and file names of the application's start and error log.</summary>
internal static class R
{
    public const string MsgUnexpectedError = "Došlo je do neočekivane greške. Detalji su zapisani u dnevnik grešaka.";
    public const string MsgErrorTitle = "Greška";
    public const string MsgIntegrityCheckFail = "Provjera integriteta nije uspjela";
    public const string MsgIntegrityChokeBody = "Instalacija aplikacije nije ispravna, a novija verzija nije dostupna. Aplikacija će se zatvoriti.";
    public const string MsgStartFailed = "Pokretanje aplikacije nije uspjelo. Detalji su zapisani u dnevnik grešaka.";
    public const string MsgBtnCancel = "Odustani";
    public const string MsgNoErrorLog = "Dnevnik grešaka ne postoji.";
    public const string MsgErrorLogReadFail = "Čitanje dnevnika grešaka nije uspjelo: ";

    /// <summary>
    /// Bare names with no folder: the error log, its plain-text variant and its backup folder end
    /// up wherever the caller joins these names to a path.
    /// </summary>
    public const string S_ERROR_LOG = "error.log";
    public const string S_ERROR_LOG_PLAIN = "error_plain.log";
    public const string S_ERROR_DIR = "ErrorBackups";
}

/// <summary>The application's display name as the main window shows it.</summary>
internal static class UiInfo
{
    public const string AppDisplayName = "Parking Manager";
    /// <summary>
    /// Built from AppDisplayName at compile time, so a title "X" plus this suffix reads "X -
    /// Parking Manager", and renaming the display name changes both.
    /// </summary>
    public const string AppVersionWindowTitleSuffix = " - " + AppDisplayName;
}
