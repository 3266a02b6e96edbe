namespace ParkingManager.Services;

/// <summary>File and folder names under <see cref="AppPaths.BaseDir"/>.</summary>
public static class AppStorage
{
    public const string DesktopDbFile = AppConstants.LocalUserCacheDbFileName;
    public const string BackupFolder = "Backup";
    public const string BackupFilePrefix = "backup_";
    public const string BackupFileExt = ".db";
    public const string BackupFilePattern = BackupFilePrefix + "*" + BackupFileExt;
}

/// <summary>Field delimiter of the local audit chain's hashed text.</summary>
public static class AppDelimiters
{
    public const string AuditField = "|";
}

/// <summary>Pepper built into the client for the local audit chain's HMAC key.</summary>
public static class AppPrivateKeys
{
    public const string AuditHmacSecret = "ParkingManager.LocalAudit.v1";
}

/// <summary>Plain-text pass-through for names that the callers write as they are.</summary>
public static class Obf
{
    public static string S(string value) => value;
}
