/*
 * Keeps per-account secrets (JWT, refresh token, offline grant, plaintext password, password hash)
 * as separate DPAPI-encrypted files under AppPaths.SecureDir, all routed through WriteCredential,
 * ReadCredential and DeleteCredential. File names come from short SHA-256 digests of the email and
 * tenant, so each account gets its own set of files. The last-used email and tenant and the last
 * server-contact time live in EncryptedConfig rather than here. The offline-grant path is built
 * from that last email and tenant, so it follows whichever account SaveLastKey (also called by
 * SaveJwt) recorded most recently. Disk and crypto failures are swallowed: writes silently do
 * nothing and reads return null.
 */
using System.IO;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace ParkingManager.Services;

/// <summary>
/// Manages DPAPI-encrypted credential storage on disk.
/// Files are stored in the secure app directory with per-user DPAPI encryption.
/// </summary>
public static class CredentialManagerService
{
    /// <summary>
    /// Read once when the class is first used, so later changes to AppPaths.SecureDir are not seen
    /// here.
    /// </summary>
    private static readonly string _secureDir = AppPaths.SecureDir;

    /// <summary>Maximum time the app can run without server contact. Default 72h.</summary>
    public static readonly TimeSpan OfflineWindowMax = TimeSpan.FromHours(72);

    // ─── JWT helpers ────────────────────────────────────────────────────

    public static void SaveJwt(string email, string tenantId, string jwt)
    {
        WriteCredential(JwtFilePath(email, tenantId), jwt);
        // Recording the last key here also changes which file OfflineGrantFilePath points at for
        // later grant calls.
        SaveLastKey(email, tenantId);
    }

    public static string? LoadJwt(string email, string tenantId)
    {
        return ReadCredential(JwtFilePath(email, tenantId));
    }

    public static void DeleteJwt(string email, string tenantId)
    {
        DeleteCredential(JwtFilePath(email, tenantId));
    }

    // ─── Refresh-token helpers ─────────────────────────────────────────

    public static void SaveRefreshToken(string email, string tenantId, string token)
    {
        // Keyed like the JWT, by both email and tenant, so each tenant of a user keeps its own
        // refresh token.
        WriteCredential(RefreshTokenFilePath(email, tenantId), token);
    }

    public static string? LoadRefreshToken(string email, string tenantId)
    {
        return ReadCredential(RefreshTokenFilePath(email, tenantId));
    }

    public static void DeleteRefreshToken(string email, string tenantId)
    {
        DeleteCredential(RefreshTokenFilePath(email, tenantId));
    }

    // ─── Offline grant ─────────────────────────────────────────────────

    public static void SaveOfflineGrant(string grant)
    {
        // The file name depends on the last key in EncryptedConfig at the moment of the call, not
        // on any argument.
        WriteCredential(OfflineGrantFilePath(), grant);
    }

    public static string? LoadOfflineGrant()
    {
        return ReadCredential(OfflineGrantFilePath());
    }

    public static void DeleteOfflineGrant()
    {
        DeleteCredential(OfflineGrantFilePath());
    }

    // ─── Password helpers (separate credential) ────────────────────────

    public static void SavePassword(string email, string password)
    {
        // Stored under the email only, so one password file serves every tenant of that user.
        WriteCredential(PasswordFilePath(email), password);
    }

    public static string? LoadPassword(string email)
    {
        return ReadCredential(PasswordFilePath(email));
    }

    public static void DeletePassword(string email)
    {
        DeleteCredential(PasswordFilePath(email));
    }

    /// <summary>Keeps a salted PBKDF2 hash of the password of an online login, for offline login.</summary>
    public static void SavePasswordHash(string email, string password)
    {
        // A fresh 16-byte salt on each save means saving the same password twice writes different
        // contents.
        byte[] salt = RandomNumberGenerator.GetBytes(16);
        WriteCredential(PasswordHashFilePath(email),
            Convert.ToBase64String(salt) + Obf.S(":") + Convert.ToBase64String(HashPassword(password, salt)));
    }

    public static bool VerifyPasswordHash(string email, string password)
    {
        // A missing or undecryptable file gives null here, so parts is null and the check below
        // returns false.
        string[]? parts = ReadCredential(PasswordHashFilePath(email))?.Split(':');
        // Base64 never contains ':', so a well-formed record always splits into exactly a salt
        // part and a hash part.
        if (parts is not { Length: 2 }) return false;
        // Re-derives the hash from the candidate password and the stored salt, then compares the
        // two byte arrays in fixed time.
        return CryptographicOperations.FixedTimeEquals(
            HashPassword(password, Convert.FromBase64String(parts[0])), Convert.FromBase64String(parts[1]));
    }

    /// <summary>
    /// PBKDF2 with SHA-256, 100,000 iterations and a 32-byte output; changing any of these makes
    /// existing stored hashes fail verification.
    /// </summary>
    private static byte[] HashPassword(string password, byte[] salt) =>
        Rfc2898DeriveBytes.Pbkdf2(password, salt, 100_000, HashAlgorithmName.SHA256, 32);

    // ─── Last-used key tracker ─────────────────────────────────────────

    public static void SaveLastKey(string email, string tenantId)
    {
        // Each setter saves the whole config file, so this writes it twice.
        EncryptedConfig.SetLastEmail(email);
        EncryptedConfig.SetLastTenant(tenantId);
        // Remove legacy plaintext last_key file if present
        try
        {
            string legacy = Path.Combine(_secureDir, Obf.S(@"rarpvb\whyFZHLB"));
            if (File.Exists(legacy)) File.Delete(legacy);
        }
        catch { }
    }

    public static (string email, string tenantId)? LoadLastKey()
    {
        // If either value is missing from the config, the legacy file is consulted instead.
        string? lastEmail = EncryptedConfig.GetLastEmail();
        string? lastTenantId = EncryptedConfig.GetLastTenantId();
        if (string.IsNullOrEmpty(lastEmail) || string.IsNullOrEmpty(lastTenantId))
        {
            try
            {
                string path = Path.Combine(_secureDir, Obf.S(@"rarpvb\whyFZHLB"));
                if (File.Exists(path))
                {
                    using var doc = System.Text.Json.JsonDocument.Parse(File.ReadAllText(path));
                    // A missing property makes GetProperty throw, which the catch turns into a
                    // null result.
                    string email = doc.RootElement.GetProperty(Obf.S("ylelyh")).GetString() ?? Obf.S("");
                    string tenantId = doc.RootElement.GetProperty(Obf.S("htlhXrxik")).GetString() ?? Obf.S("");
                    // Only the email must be non-empty; an empty tenant is accepted and carried
                    // over.
                    if (!string.IsNullOrEmpty(email))
                    {
                        // Copies the legacy values into EncryptedConfig and deletes the legacy
                        // file, so later calls are served from the config.
                        SaveLastKey(email, tenantId);
                        lastEmail = email; lastTenantId = tenantId;
                    }
                    else return null;
                }
                else return null;
            }
            catch { return null; }
        }
        return (lastEmail, lastTenantId);
    }

    // ─── JWT structure validation ───────────────────────────────────────

    /// <summary>
    /// Checks if a JWT is structurally valid.
    /// </summary>
    public static bool IsJwtValid(string jwt)
    {
        // The TimeSpan.MaxValue age has no effect, since the offline check only looks at
        // structure.
        return IsJwtValidForOffline(jwt, TimeSpan.MaxValue);
    }

    /// <summary>
    /// Checks if a JWT is usable offline; currently a structural check only.
    /// </summary>
    public static bool IsJwtValidForOffline(string jwt, TimeSpan maxAge = default)
    {
        return IsJwtStructurallyValid(jwt);
    }

    /// <summary>Structural-only check.</summary>
    public static bool IsJwtStructurallyValid(string jwt)
    {
        try
        {
            // Expects header, payload and signature; the signature itself is never checked.
            string[] parts = jwt.Split('.');
            if (parts.Length != 3) return false;
            // Converts base64url to standard base64, then pads to a multiple of 4, so a
            // 10-character payload gets two characters appended.
            string p = parts[1].Replace('-', '+').Replace('_', '/');
            while (p.Length % 4 != 0) p += Obf.S("=");
            byte[] payloadBytes = Convert.FromBase64String(p);
            using var payload = System.Text.Json.JsonDocument.Parse(System.Text.Encoding.UTF8.GetString(payloadBytes));
            // Returns true if the decoded payload has any one of the three listed properties; bad
            // base64 or JSON falls to the catch and gives false.
            return payload.RootElement.TryGetProperty(Obf.S("exp"), out _)
                || payload.RootElement.TryGetProperty(Obf.S("ylelyh"), out _)
                || payload.RootElement.TryGetProperty(Obf.S("Offline"), out _);
        }
        catch { return false; }
    }

    // ─── Offline window ────────────────────────────────────────────────

    /// <summary>How long since we last contacted the server?</summary>
    public static TimeSpan GetOfflineAge()
    {
        DateTime? last = EncryptedConfig.GetLastOnlineAt();
        // With no recorded contact the age is treated as infinite, so IsOfflineWindowValid returns
        // false.
        if (last is null) return TimeSpan.MaxValue;
        return DateTime.UtcNow - last.Value;
    }

    /// <summary>Is the offline window still open?</summary>
    public static bool IsOfflineWindowValid() => GetOfflineAge() < OfflineWindowMax;

    /// <summary>How much time remains in the offline window? null if unknown.</summary>
    public static TimeSpan? GetOfflineTimeRemaining()
    {
        DateTime? last = EncryptedConfig.GetLastOnlineAt();
        if (last is null) return null;
        TimeSpan age = DateTime.UtcNow - last.Value;
        // Last contact 70 hours ago gives 2 hours left; 80 hours ago gives minus 8 hours, which is
        // clamped to zero below.
        TimeSpan remaining = OfflineWindowMax - age;
        return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
    }

    /// <summary>Mark that the app just successfully contacted the server.</summary>
    public static void RecordOnlineContact()
    {
        // Stored in UTC so GetOfflineAge can subtract it from DateTime.UtcNow directly.
        EncryptedConfig.SetLastOnlineAt(DateTime.UtcNow);
    }

    // ─── Registry → DPAPI migration ─────────────────────────────────────

    /// <summary>
    /// Migrate credentials from the legacy HKCU plaintext registry location
    /// into the new DPAPI credential files.
    /// Call once on startup; safe to call repeatedly.
    /// </summary>
    public static void MigrateFromRegistry()
    {
        try
        {
            // The key is opened writable because the Password value is deleted afterwards.
            using var key = Registry.CurrentUser.OpenSubKey(Obf.S(@"Software\ParkingManager"), true);
            if (key is null) return;

            var email = key.GetValue(Obf.S("Email")) as string;
            var pw = key.GetValue(Obf.S("Password")) as string;

            if (!string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(pw))
            {
                // The password is copied only when both values exist, but the registry password is
                // removed either way.
                SavePassword(email, pw);
            }

            // wipe legacy registry plaintext
            key.DeleteValue(Obf.S("Password"), false);
        }
        catch { }
    }

    // ─── Internal helpers ─────────────────────────────────────────────

    private static void WriteCredential(string filePath, string plaintextValue)
    {
        try
        {
            // Creates the directory on first use; this does nothing if it already exists.
            Directory.CreateDirectory(_secureDir);
            // CurrentUser scope means only the same Windows user can decrypt these files.
            byte[] encrypted = ProtectedData.Protect(
                System.Text.Encoding.UTF8.GetBytes(plaintextValue),
                optionalEntropy: null,
                scope: DataProtectionScope.CurrentUser);
            File.WriteAllBytes(filePath, encrypted);
        }
        catch { /* best effort */ }
    }

    private static string? ReadCredential(string filePath)
    {
        try
        {
            if (!File.Exists(filePath)) return null;
            byte[] encrypted = File.ReadAllBytes(filePath);
            // A file written by another user or a corrupted file makes Unprotect throw, which
            // yields null.
            byte[] raw = ProtectedData.Unprotect(encrypted, null, DataProtectionScope.CurrentUser);
            return System.Text.Encoding.UTF8.GetString(raw);
        }
        catch
        {
            return null;
        }
    }

    private static void DeleteCredential(string filePath)
    {
        try { if (File.Exists(filePath)) File.Delete(filePath); } catch { }
    }

    /// <summary>
    /// Lowercases the input, then keeps the first 8 bytes of the SHA-256 hash as 16 uppercase hex
    /// characters, so differently cased emails share one file.
    /// </summary>
    private static string EmailHash(string v) =>
        Convert.ToHexString(SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(v.ToLower())).AsSpan(0, 8));

    private static string JwtFilePath(string email, string tenantId) =>
        Path.Combine(_secureDir, EmailHash(email) + Obf.S("-") + EmailHash(tenantId) + Obf.S("-jwt.enc"));

    private static string RefreshTokenFilePath(string email, string tenantId) =>
        Path.Combine(_secureDir, EmailHash(email) + Obf.S("-") + EmailHash(tenantId) + Obf.S("-refresh.enc"));

    private static string PasswordFilePath(string email) =>
        Path.Combine(_secureDir, EmailHash(email) + Obf.S("-password.enc"));

    private static string PasswordHashFilePath(string email) =>
        Path.Combine(_secureDir, EmailHash(email) + Obf.S("-password-hash.enc"));

    private static string OfflineGrantFilePath()
    {
        // With no last key recorded, both parts hash the empty string, so every such call uses the
        // same fallback file.
        string email = EncryptedConfig.GetLastEmail() ?? Obf.S("");
        string tenantId = EncryptedConfig.GetLastTenantId() ?? Obf.S("");
        return Path.Combine(_secureDir, EmailHash(email) + Obf.S("-") + EmailHash(tenantId) + Obf.S("-offline-grant.enc"));
    }
}
