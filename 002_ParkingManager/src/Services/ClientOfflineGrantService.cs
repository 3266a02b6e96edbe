using lr;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace ParkingManager.Services;

/// <summary>
/// Manages the client-side offline authentication grant.
///
/// Flow:
///   <see cref="RefreshAsync"/> fetches a new grant from the server and persists it.
///   <see cref="IsValid"/> / <see cref="VerifyGrant"/> check whether the stored grant
///   has a valid signature and has not expired.
///
/// The grant is RSA-signed by the server, so it cannot be forged without the
/// server's RSA private key.
/// </summary>
public static class ClientOfflineGrantService
{
    /// <summary>
    /// This key can only check signatures. It cannot produce a grant.
    /// </summary>
    private const string PublicKeyPem = """
        -----BEGIN PUBLIC KEY-----
        MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA6LMKkjGlJspoFE0rrZ12
        lf4InZjhlhtqb8xdwgHZlTPaDI23DQfH35Fw35A02XZDgA7qOyW1epdCSX+rUS1s
        CokcdJaPlx45uvrpoM+HBH5oTlGFgX+FNdK0v0sEA2qw+AMdvyU9UuHA9LAY2map
        v9Mc2cbXy62YMpqAvr9l/VJpEzOOm3NzIVg6wSjhL4BRK6lHrUUMcWQnlY4ZwnlA
        heardsHE0OjymghNSNUd+fZbk3Sqk7H4GfkdPPaAbILs+zsXJ8AJgt1tY2KjlKjz
        BKVpf46ExR+PIRVdtCvZJ4NNJ2TIJS4+sDE6KfXZKSdNllRWYN3xaEa+NmGW5QHt
        eQIDAQAB
        -----END PUBLIC KEY-----
        """;

    /// <summary>
    /// Fetches a fresh signed offline grant from the server and persists it locally
    /// when it verifies. Failures are silently ignored.
    /// </summary>
    public static async Task RefreshAsync()
    {
        try
        {
            var grant = await ApiService.Instance.FetchOfflineGrantAsync();
            // Only a grant that verifies as Valid is saved, so an empty, expired or badly signed
            // response never replaces the stored one.
            if (!string.IsNullOrEmpty(grant) && VerifyGrant(grant) == GrantStatus.Valid)
                CredentialManagerService.SaveOfflineGrant(grant);
        }
        catch { }
    }

    /// <summary>
    /// NotFound comes only from GetStatus. VerifyGrant returns only Valid, Expired or Invalid.
    /// </summary>
    public enum GrantStatus { Valid, Expired, Invalid, NotFound }

    /// <summary>Returns true when a stored grant passes signature verification and has not expired.</summary>
    public static bool IsValid() => GetStatus() == GrantStatus.Valid;

    /// <summary>Returns current grant status: valid, expired, invalid, or not found.</summary>
    public static GrantStatus GetStatus()
    {
        var grant = CredentialManagerService.LoadOfflineGrant();
        if (string.IsNullOrEmpty(grant)) return GrantStatus.NotFound;
        return VerifyGrant(grant);
    }

    /// <summary>
    /// Verifies the RSA signature and checks whether the embedded exp has not passed.
    /// Returns Invalid if the signature check fails, Expired if exp is in the past, Valid otherwise.
    /// </summary>
    public static GrantStatus VerifyGrant(string grant)
    {
        try
        {
            var parts = grant.Split('.');
            // The grant needs exactly three dot-separated segments: two signed ones and the
            // signature. Any other count is rejected before any decoding.
            if (parts.Length != 3) return GrantStatus.Invalid;

            // The signed input is the first two segments exactly as received, joined by the
            // lr.sr.bz() separator, not re-encoded.
            var signedData = parts[0] + lr.sr.bz() + parts[1];
            byte[] sigBytes = Base64UrlDecode(parts[2]);
            byte[] data = Encoding.UTF8.GetBytes(signedData);

            using var rsa = RSA.Create();
            rsa.ImportFromPem(PublicKeyPem);
            // The signature is checked before the payload is parsed, so the expiry of an unsigned
            // payload is never trusted.
            if (!rsa.VerifyData(data, sigBytes, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                return GrantStatus.Invalid;

            var payloadJson = Encoding.UTF8.GetString(Base64UrlDecode(parts[1]));
            using var doc = JsonDocument.Parse(payloadJson);
            if (!doc.RootElement.TryGetProperty(lr.sr.GP(), out var expEl))
                return GrantStatus.Invalid;

            // The value is read as Unix seconds. A non-integer value throws and ends as Invalid.
            // Because the comparison is strict, a grant is already Expired at its exact expiry
            // second.
            long exp = expEl.GetInt64();
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds() < exp ? GrantStatus.Valid : GrantStatus.Expired;
        }
        catch { return GrantStatus.Invalid; }
    }

    /// <summary>
    /// Returns the time remaining until the stored offline grant expires.
    /// Returns null if no grant is stored or the grant cannot be parsed. Returns
    /// zero when the grant has already expired.
    /// </summary>
    public static TimeSpan? GetTimeRemaining()
    {
        var grant = CredentialManagerService.LoadOfflineGrant();
        if (string.IsNullOrEmpty(grant)) return null;
        try
        {
            // The signature is not checked here; only the payload's expiry is read. Use
            // VerifyGrant to decide validity.
            var parts = grant.Split('.');
            if (parts.Length != 3) return null;
            using var doc = JsonDocument.Parse(Encoding.UTF8.GetString(Base64UrlDecode(parts[1])));
            if (!doc.RootElement.TryGetProperty(lr.sr.GP(), out var expEl)) return null;
            var expiry = DateTimeOffset.FromUnixTimeSeconds(expEl.GetInt64());
            var remaining = expiry - DateTimeOffset.UtcNow;
            // The result is clamped at zero, so a grant that expired an hour ago returns
            // TimeSpan.Zero rather than minus one hour.
            return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
        }
        catch { return null; }
    }

    private static byte[] Base64UrlDecode(string s)
    {
        // This maps the URL-safe base64 alphabet back to the standard one.
        s = s.Replace('-', '+').Replace('_', '/');
        // A remainder of 1 is never valid base64, so FromBase64String throws, and both callers
        // catch it.
        switch (s.Length % 4)
        {
            case 2: s += lr.sr.Gp();  break;
            case 3: s += lr.sr.GQ(); break;
        }
        return Convert.FromBase64String(s);
    }
}
