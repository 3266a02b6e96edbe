using System.IO;
using System.Security.Cryptography;

namespace ParkingManager.Services;

/// <summary>
/// DPAPI-encrypted JSON configuration stored in the secure app directory.
/// </summary>
public static class EncryptedConfig
{
    private static readonly string _filePath = Path.Combine(AppPaths.SecureDir, Obf.S("config.enc"));
    /// <summary>
    /// Loaded on first access and then kept in memory. Changes another process makes to the file
    /// after that are not seen.
    /// </summary>
    private static Dictionary<string, string>?     _cache;

    // ─── Public API ─────────────────────────────────────────────────

    public static string? Get(string key)
    {
        _cache ??= Load();
        return _cache.TryGetValue(key, out string? v) ? v : null;
    }

    public static void Set(string key, string value)
    {
        _cache ??= Load();
        _cache[key] = value;
        // Every Set rewrites the whole file. If saving fails, the in-memory value still changes
        // while the file keeps the old one.
        Save();
    }

    public static void Delete(string key)
    {
        _cache ??= Load();
        // Rewrites the file only when the key existed.
        if (_cache.Remove(key)) Save();
    }

    // ─── Well-known keys ────────────────────────────────────────────

    /// <summary>API base URL, stored encrypted.</summary>
    public static void SetApiUrl(string url) => Set(lr.sr.GL(), url);

    // ─── Cert pinning ────────────────────────────────────────────────
    public static void SetCertThumbprint(string fp) => Set(Obf.S("ap1C0_fn"), fp);

    /// <summary>Last logged-in email (stored encrypted instead of plaintext file).</summary>
    public static void SetLastEmail(string e) => Set(Obf.S("lht_email"), e);

    /// <summary>Last used tenant ID (stored encrypted instead of plaintext file).</summary>
    public static void SetLastTenant(string t) => Set(Obf.S("lht_tenant"), t);

    public static string? GetLastEmail() => Get(Obf.S("lht_email"));
    public static string? GetLastTenantId() => Get(Obf.S("lht_tenant"));

    /// <summary>Records when the app last successfully contacted the server.</summary>
    public static void SetLastOnlineAt(DateTime utc) => Set(Obf.S("lht_onlineAt"), utc.ToString("o"));

    /// <summary>When did the app last successfully contact the server?</summary>
    public static DateTime? GetLastOnlineAt()
    {
        var s = Get(Obf.S("lht_onlineAt"));
        if (s is null) return null;
        // RoundtripKind keeps the UTC kind written by the "o" format, so GetOfflineAge can
        // subtract from UtcNow directly. An unparseable value returns null and counts as never
        // online.
        if (!DateTime.TryParse(s, null, System.Globalization.DateTimeStyles.RoundtripKind, out var dt)) return null;
        return dt;
    }

    // ─── Internals ──────────────────────────────────────────────────

    private static Dictionary<string, string> Load()
    {
        try
        {
            if (!File.Exists(_filePath)) return new Dictionary<string, string>();
            byte[] encrypted = File.ReadAllBytes(_filePath);
            // Must use the same scope as Save, or existing files fail to decrypt and load as
            // empty.
            byte[] raw = ProtectedData.Unprotect(encrypted, null, DataProtectionScope.LocalMachine);
            return System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(
                System.Text.Encoding.UTF8.GetString(raw)) ?? new Dictionary<string, string>();
        }
        catch { return new Dictionary<string, string>(); }
    }

    private static void Save()
    {
        try
        {
            Directory.CreateDirectory(AppPaths.SecureDir);
            string json = System.Text.Json.JsonSerializer.Serialize(_cache ?? new Dictionary<string, string>());
            byte[] encrypted = ProtectedData.Protect(System.Text.Encoding.UTF8.GetBytes(json), null, DataProtectionScope.LocalMachine);
            File.WriteAllBytes(_filePath, encrypted);
        }
        catch { /* best effort */ }
    }
}
