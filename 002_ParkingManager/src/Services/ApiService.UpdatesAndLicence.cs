using System.Net.Http.Json;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Security.Cryptography;
using lr;
using ParkingManagement.Shared.DTOs;
using ParkingManagement.Shared.Requests.Profile;
using ParkingManagement.Shared.Requests.Settings;
using ParkingManagement.Shared.Requests.Spots;
using ParkingManagement.Shared.Responses;
using ParkingManager.Models;

namespace ParkingManager.Services;

/// <summary>
/// Singleton HTTP client for all API communication with the backend.
/// </summary>
public sealed partial class ApiService
{
    // ────────────────────────────────────────────────────────────────────
    // Profile, settings and spot updates
    // ────────────────────────────────────────────────────────────────────

    public async Task<bool> UpdateProfileAsync(UpdateProfileRequest request)
    {
        ApplyAuthHeader();
        try
        {
            var response = await _http.PutAsJsonAsync(lr.sr.kk(), request, _jsonOpts);
            return response.IsSuccessStatusCode;
        }
        catch
        {
            return false;
        }
    }

    public async Task<bool> UpdateSettingsAsync(UpdateSettingsRequest request)
    {
        ApplyAuthHeader();
        try
        {
            var response = await _http.PutAsJsonAsync(lr.sr.kN(), request, _jsonOpts);
            return response.IsSuccessStatusCode;
        }
        catch
        {
            return false;
        }
    }

    public async Task<bool> UpdateSpotAsync(Guid spotId, UpdateSpotRequest request)
    {
        ApplyAuthHeader();
        try
        {
            var response = await _http.PutAsJsonAsync($"{lr.sr.Kz()}{spotId}", request, _jsonOpts);
            return response.IsSuccessStatusCode;
        }
        catch
        {
            return false;
        }
    }

    public async Task<bool> UpdateSpotSessionAsync(Guid spotId, UpdateSpotSessionRequest request)
    {
        ApplyAuthHeader();
        try
        {
            var response = await _http.PutAsJsonAsync($"{lr.sr.Kz()}{spotId}{lr.sr.Lb()}", request, _jsonOpts);
            return response.IsSuccessStatusCode;
        }
        catch
        {
            return false;
        }
    }

    // ────────────────────────────────────────────────────────────────────
    // Hotfix server integrity check
    // ────────────────────────────────────────────────────────────────────

    /// <summary>
    /// Asks the server whether <paramref name="currentHash"/> is a recognised client hash.
    /// Returns <c>false</c> only when the server answers 403; otherwise returns <c>true</c>
    /// (fail-open), also when the server is unreachable.
    /// </summary>
    public async Task<bool> VerifyIntegrityAsync(string currentHash)
    {
        try
        {
            ApplyAuthHeader();
            var url = lr.sr.LC() + Uri.EscapeDataString(currentHash);

            var response = await _http.GetAsync(url);

            if (response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                return false;   // hash not recognised → tampered

            return true;        // 200 OK → trusted; 401 (no token) → fail-open
        }
        catch
        {
            return true; // network unreachable → fail-open
        }
    }

    /// <summary>
    /// Asks the server whether the tenant holds an active licence: <c>false</c> only when the
    /// server answers 403, <c>true</c> on success, <c>null</c> when the answer is unknown.
    /// </summary>
    public async Task<bool?> CheckLicenceAsync()
    {
        try
        {
            ApplyAuthHeader();
            var response = await _http.GetAsync(ApiRoutes.LicenceStatus);
            if (response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                return false;
            return response.IsSuccessStatusCode ? true : null;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>The licence's plan and status as the server reports them at the given path.</summary>
    internal async Task<LicenceStatusResponse?> GetLicenceStatusAsync(string path)
    {
        ApplyAuthHeader();
        return await _http.GetFromJsonAsync<LicenceStatusResponse>(path, _jsonOpts);
    }

    /// <summary>Fetches the server-signed offline grant; null when none could be had.</summary>
    public async Task<string?> FetchOfflineGrantAsync()
    {
        ApplyAuthHeader();
        try
        {
            var response = await _http.GetFromJsonAsync<ApiResponse<string>>(ApiRoutes.OfflineGrant, _jsonOpts);
            return response?.Data;
        }
        catch
        {
            return null;
        }
    }
}
