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
        // The key is cached for the process lifetime, and every later call returns the same key,
        // including a session-only one.
        if (_cachedKey != null) return _cachedKey;

        bool keyFileFound = false;
        try
        {
            if (File.Exists(KeyFilePath))
            {
                // This is set before reading, so if the read or unprotect below fails, the file
                // still counts as found and is not overwritten.
                keyFileFound = true;
                var enc = File.ReadAllBytes(KeyFilePath);
                var raw = ProtectedData.Unprotect(enc, null, DataProtectionScope.CurrentUser);
                _cachedKey = Encoding.UTF8.GetString(raw);
                return _cachedKey;
            }
        }
        catch
        {
            // Key file unreadable or DPAPI failed — a key for this session only
        }

        // Generate a new 256-bit key
        _cachedKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
        // A stored key that could not be read now is not overwritten, so a later start can
        // still read it and the data kept under it.
        if (keyFileFound) return _cachedKey;

        // This is reached only when no key file existed. If the write fails, data encrypted under
        // this key cannot be opened after a restart.
        try
        {
            // 32 random bytes give 64 hex characters, stored as UTF-8 text to match the decoding
            // on read.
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
