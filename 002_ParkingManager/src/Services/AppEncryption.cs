using System.Security.Cryptography;
using System.Text;
using lr;

namespace ParkingManager.Services;

/// <summary>
/// Manages the local database encryption key.
/// The key is a 256-bit random hex string, encrypted with Windows DPAPI and
/// stored in <see cref="AppPaths.SecureDir"/>.
/// It is generated once and reused on every subsequent launch.
/// </summary>
public static class AppEncryption
{
    private static string? _cachedKey;

    public static string GetOrCreateDbKey()
    {
        if (_cachedKey != null) return _cachedKey;

        try
        {
            if (File.Exists(KeyFilePath))
            {
                var enc = File.ReadAllBytes(KeyFilePath);
                var raw = ProtectedData.Unprotect(enc, null, DataProtectionScope.CurrentUser);
                _cachedKey = Encoding.UTF8.GetString(raw);
                return _cachedKey;
            }
        }
        catch
        {
            // Key file corrupted or DPAPI failed — regenerate
        }

        // Generate a new 256-bit key
        _cachedKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));

        try
        {
            var raw = Encoding.UTF8.GetBytes(_cachedKey);
            var enc = ProtectedData.Protect(raw, null, DataProtectionScope.CurrentUser);
            File.WriteAllBytes(KeyFilePath, enc);
        }
        catch
        {
            // If we can't persist, the key is still usable for this session
        }

        return _cachedKey;
    }

    private static readonly string KeyFilePath =
        Path.Combine(AppPaths.SecureDir, lr.sr.Gm());
}
