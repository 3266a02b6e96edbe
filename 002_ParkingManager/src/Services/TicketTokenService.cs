using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace ParkingManager.Services;

/// <summary>
/// Token del ticket de entrada: <c>PM|&lt;fechaYYYYMMDDHHmmss&gt;|&lt;firmaHMAC&gt;</c>,
/// donde la firma son los primeros 8 caracteres hex del HMAC-SHA256 de la fecha con
/// el secreto configurado. Permite recuperar la fecha de entrada embebida en el token.
/// </summary>
public static class TicketTokenService
{
    private const string Prefix = "PM";
    private const string FechaFormat = "yyyyMMddHHmmss";
    /// <summary>
    /// Eight hex characters are the first 4 of the 32 HMAC bytes.
    /// </summary>
    private const int SignatureLength = 8;

    /// <summary>Genera el token para un ticket de entrada con la fecha indicada.</summary>
    public static string Generate(DateTime entryTime)
    {
        // Invariant culture keeps the 14 digits independent of locale. Milliseconds and Kind are
        // dropped, so a decoded time can be up to a second earlier than the original.
        var fecha = entryTime.ToString(FechaFormat, CultureInfo.InvariantCulture);
        return $"{Prefix}|{fecha}|{Sign(fecha)}";
    }

    /// <summary>
    /// Decodifica y valida un token, extrayendo la fecha de entrada embebida.
    /// Devuelve false ante formato inválido, otro prefijo o firma incorrecta.
    /// </summary>
    public static bool TryDecode(string token, out DateTime entryTime)
    {
        entryTime = default;
        if (string.IsNullOrWhiteSpace(token)) return false;

        // Surrounding whitespace is tolerated. Any inner whitespace makes the signature or date
        // check fail.
        var parts = token.Trim().Split('|');
        if (parts.Length != 3 || parts[0] != Prefix) return false;

        // The check uses whichever secret Sign resolves now, so a token signed under a different
        // secret is rejected.
        var firma = Sign(parts[1]);
        // Case-insensitive, so a lower-case copy of the upper-case hex still matches.
        if (!string.Equals(parts[2], firma, StringComparison.OrdinalIgnoreCase)) return false;

        // DateTimeStyles.None yields a DateTime of Kind Unspecified.
        return DateTime.TryParseExact(parts[1], FechaFormat,
            CultureInfo.InvariantCulture, DateTimeStyles.None, out entryTime);
    }

    private static string Sign(string fecha)
    {
        // Precedence is session settings, then local config, then cached settings; the first
        // non-blank secret wins.
        var secret = SessionContext.Current.Settings?.TicketSecret;
        if (string.IsNullOrWhiteSpace(secret)) secret = LocalAppConfig.Instance.TicketSecret;
        if (string.IsNullOrWhiteSpace(secret)) secret = LocalAppConfig.Instance.SettingsCache?.TicketSecret;
        if (string.IsNullOrWhiteSpace(secret))
        {
            // With no secret anywhere a random one is made and kept in the local config, as
            // LocalAppConfig.Load does, so no ticket is signed with a key known outside this install.
            LocalAppConfig.Instance.TicketSecret = secret = Guid.NewGuid().ToString("N").ToUpperInvariant();
            LocalAppConfig.Instance.Save();
        }
        var keyBytes = Encoding.UTF8.GetBytes(secret);
        var fechaBytes = Encoding.UTF8.GetBytes(fecha);
        using var hmac = new HMACSHA256(keyBytes);
        return Convert.ToHexString(hmac.ComputeHash(fechaBytes)).Substring(0, SignatureLength);
    }
}
