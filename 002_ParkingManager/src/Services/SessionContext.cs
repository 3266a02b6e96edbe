using System;
using System.Security.Cryptography;
using System.Text;
using System.Net.Http;
using System.Net.Http.Json;
using ParkingManager.DataModel;
using ParkingManager.DataModel.Enums;
using ParkingManagement.Shared.Constants;
using ParkingManagement.Shared.DTOs;

namespace ParkingManager.Services;

public sealed class SessionContext
{
    /// <summary>
    /// One shared instance holds the whole session state for the process.
    /// </summary>
    public static readonly SessionContext Current = new();

    /// <summary>
    /// Tenant id of the demo data; local records stored under it are read with every tenant's own.
    /// </summary>
    public const string DemoTenantId = "00000000-0000-0000-0000-000000000000";

    /// <summary>
    /// A new random 256-byte key is drawn each process start, so the stored bytes only make sense
    /// within this run. Tokens longer than 256 bytes reuse the key cyclically through i % length.
    /// </summary>
    private static readonly byte[] _xorKey = System.Security.Cryptography.RandomNumberGenerator.GetBytes(256);

    /// <summary>JWT almacenado XOR-obfuscated en heap. Se zero-ea al logout.</summary>
    private byte[]? _tokenXor;
    public string? Token
    {
        get
        {
            // Each read decodes into a temporary buffer that is zeroed afterwards. The returned
            // string is a new copy on every access.
            if (_tokenXor == null) return null;
            var bytes = new byte[_tokenXor.Length];
            for (int i = 0; i < bytes.Length; i++) bytes[i] = (byte)(_tokenXor[i] ^ _xorKey[i % _xorKey.Length]);
            var value = Encoding.UTF8.GetString(bytes);
            CryptographicOperations.ZeroMemory(bytes);
            return value;
        }
    }

    private byte[]? _refreshTokenXor;
    /// <summary>
    /// Refresh token JWT almacenado XOR-obfuscated en memoria.
    /// </summary>
    public string? RefreshToken
    {
        get
        {
            if (_refreshTokenXor == null) return null;
            var bytes = new byte[_refreshTokenXor.Length];
            for (int i = 0; i < bytes.Length; i++) bytes[i] = (byte)(_refreshTokenXor[i] ^ _xorKey[i % _xorKey.Length]);
            var value = Encoding.UTF8.GetString(bytes);
            CryptographicOperations.ZeroMemory(bytes);
            return value;
        }
    }

    public string? UserId { get; private set; }
    /// <summary>Email del usuario — almacenado en claro en memoria (necesario para llamadas API).</summary>
    public string? Email { get; private set; }
    public Guid? TenantId { get; private set; }
    public string? UserName { get; private set; }
    public string? Role { get; private set; }
    /// <summary>Días restantes de licencia del tenant. null si no aplica.</summary>
    public int? LicenseDaysRemaining { get; private set; }

    /// <summary>Configuración del tenant actual (en memoria).</summary>
    public TenantSettingsDto? Settings { get; set; }

    /// <summary>Perfil completo del tenant actual (en memoria).</summary>
    public TenantProfileDto? Profile { get; set; }

    private void SetToken(string? rawToken)
    {
        // The previous buffer is zeroed before being replaced, so an old token is not left in the
        // dropped array. Passing null clears the stored token.
        if (_tokenXor != null) CryptographicOperations.ZeroMemory(_tokenXor);
        if (rawToken == null) { _tokenXor = null; return; }
        var bytes = Encoding.UTF8.GetBytes(rawToken);
        _tokenXor = new byte[bytes.Length];
        for (int i = 0; i < bytes.Length; i++) _tokenXor[i] = (byte)(bytes[i] ^ _xorKey[i % _xorKey.Length]);
        CryptographicOperations.ZeroMemory(bytes);
    }

    private void SetRefreshToken(string? rawToken)
    {
        if (_refreshTokenXor != null) CryptographicOperations.ZeroMemory(_refreshTokenXor);
        if (rawToken == null) { _refreshTokenXor = null; return; }
        var bytes = Encoding.UTF8.GetBytes(rawToken);
        _refreshTokenXor = new byte[bytes.Length];
        for (int i = 0; i < bytes.Length; i++) _refreshTokenXor[i] = (byte)(bytes[i] ^ _xorKey[i % _xorKey.Length]);
        CryptographicOperations.ZeroMemory(bytes);
    }

    /// <summary>
    /// Being authenticated needs both a token and a tenant. A token without a tenant means the user
    /// is still choosing one. After Clear both are false.
    /// </summary>
    public bool IsAuthenticated  => Token != null && TenantId != null;
    public bool IsPendingTenantSelection => Token != null && TenantId == null;

    /// <summary>
    /// Returns true if the current user's role rank is greater than or equal to the
    /// rank of <paramref name="minRole"/>. Returns false if either role is unknown.
    /// </summary>
    public bool HasMinRole(string minRole)
    {
        // A null role is looked up under a fixed fallback key. Any role missing from Ranks, on
        // either side, yields false rather than throwing.
        return UserRoles.Ranks.TryGetValue(Role ?? lr.sr.w(), out var userRank)
               && UserRoles.Ranks.TryGetValue(minRole, out var requiredRank)
               && userRank >= requiredRank;
    }

    public void SetAuth(string token, string userId, Guid? tenantId, string userName, string role,
                        int? licenseDaysRemaining = null, string? refreshToken = null,
                        string? email = null)
    {
        SetToken(token);
        SetRefreshToken(refreshToken);
        UserId  = userId;
        // Passing a null email keeps the one already stored, so UpdateTokens can still persist
        // tokens after a login that omits it.
        Email   = email ?? Email; // preservar si ya estaba
        TenantId  = tenantId;
        UserName  = userName;
        Role      = role;
        LicenseDaysRemaining = licenseDaysRemaining;
    }

    public void SetPendingAuth(string token, string userId, string userName, string role,
                               string? refreshToken = null, string? email = null)
    {
        SetToken(token);
        SetRefreshToken(refreshToken);
        UserId   = userId;
        Email    = email ?? Email;
        // Tenant and license are reset, so IsPendingTenantSelection becomes true while
        // IsAuthenticated becomes false.
        TenantId = null;
        UserName = userName;
        Role     = role;
        LicenseDaysRemaining = null;
    }

    public void SetTenant(Guid tenantId, string newToken, int? licenseDaysRemaining = null,
                          string? refreshToken = null)
    {
        TenantId  = tenantId;
        SetToken(newToken);
        // A null refresh token leaves the existing one in place instead of clearing it.
        if (refreshToken != null) SetRefreshToken(refreshToken);
        LicenseDaysRemaining = licenseDaysRemaining;
    }

    /// <summary>
    /// Actualiza tokens en memoria tras un refresh exitoso.
    /// También persiste el access token y el refresh token en CredentialManager (si hay email y tenant).
    /// </summary>
    public void UpdateTokens(string accessToken, string refreshToken)
    {
        SetToken(accessToken);
        SetRefreshToken(refreshToken);
        // Persistir ambos tokens vía CredentialManagerService
        if (Email is not null && TenantId.HasValue)
        {
            CredentialManagerService.SaveJwt(Email, TenantId.Value.ToString()!, accessToken);
            CredentialManagerService.SaveRefreshToken(Email, TenantId.Value.ToString()!, refreshToken);
        }
    }

    public void Clear()
    {
        // Both token buffers are zeroed here. Unlike SetAuth, Email is also cleared, along with
        // tenant settings and profile.
        SetToken(null);
        SetRefreshToken(null);
        UserId = null; Email = null; TenantId = null;
        UserName = null; Role = null;
        LicenseDaysRemaining = null;
        Settings = null;
        Profile  = null;
    }
}
