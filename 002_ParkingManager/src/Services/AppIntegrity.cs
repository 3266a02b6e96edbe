using System.Security.Cryptography;
using lr;

namespace ParkingManager.Services
{
    /// <summary>
    /// Computes and verifies the client binary's SHA256 hash.
    /// </summary>
    public static class AppIntegrity
    {
        /// <summary>
        /// Returns the uppercase hex SHA256 of the launcher exe (the one the OS actually ran).
        /// If a companion file exists alongside it, that file is hashed instead.
        /// Returns null if the process path cannot be determined.
        /// </summary>
        public static string? ComputeOwnHash()
        {
            try
            {
                var launcher = Environment.ProcessPath
                               ?? System.Diagnostics.Process.GetCurrentProcess().MainModule?.FileName;
                // ProcessPath can be null, so the main module is tried next. If both are
                // unavailable, no hash is produced.
                if (launcher is null) return null;

                var companion = Path.Combine(
                    Path.GetDirectoryName(launcher)!,
                    lr.sr.GN());
                // When the companion file exists next to the launcher, the companion's hash is
                // reported instead of the launcher's.
                var target = File.Exists(companion) ? companion : launcher;

                using var sha = SHA256.Create();
                using var stream = File.OpenRead(target);
                // SHA-256 yields 32 bytes, which become 64 uppercase hex characters.
                return Convert.ToHexString(sha.ComputeHash(stream));
            }
            catch { return null; }
        }

        /// <summary>
        /// Asynchronously asks the server whether this client's hash is recognised.
        /// Fails open — returns <c>true</c> — if the hash cannot be computed or the
        /// check fails unexpectedly.
        /// </summary>
        public static async Task<bool> VerifyWithServerAsync()
        {
            try
            {
                var hash = ComputeOwnHash();
                if (hash is null) return true;  // can't determine hash → fail open
                // The server's answer is returned unchanged. Any exception it throws is caught
                // below and counts as verified.
                return await ApiService.Instance.VerifyIntegrityAsync(hash);
            }
            catch { return true; }  // any unexpected error → fail open
        }
    }
}
