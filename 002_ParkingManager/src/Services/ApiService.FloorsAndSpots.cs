/*
 * Wraps the parking server's HTTP endpoints for adding a plate to the blacklist, checking the
 * current token, creating and deleting floors and spots, and ending a parking session. Every
 * method calls ApplyAuthHeader before sending its request on the shared _httpClient. Each method
 * then turns the outcome into a simple result: a success flag with a message, a nullable id with a
 * message, or a bool. The create and end-session calls serialize with the shared _jsonOptions.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using ParkingManagement.Shared;
using ParkingManagement.Shared.Requests.Blacklist;
using ParkingManagement.Shared.Requests.Floors;
using ParkingManagement.Shared.Requests.Spots;
using ParkingManagement.Shared.Responses;
using ParkingManagement.Shared.DTOs;
using ParkingManager.DataModel.Enums;

namespace ParkingManager.Services;

public sealed partial class ApiService
{
    // ── Blacklist write ───────────────────────────────────────────────────

    public async Task<(bool Success, string? ErrorMessage)> AddToBlacklistAsync(
        string licensePlate, string? reason)
    {
        // Any failure, including a network error, comes back as (false, message) rather than an
        // exception; a success carries a null message.
        try
        {
            ApplyAuthHeader();
            var response = await _httpClient.PostAsJsonAsync(
                ApiRoutes.Blacklist,
                new AddBlacklistRequest { LicensePlate = licensePlate, Reason = reason });

            if (response.IsSuccessStatusCode)
                return (true, null);

            // On a non-success status the body is read as an ApiResponse envelope and its first
            // error is returned; if there is none, the fixed fallback text is used.
            var body = await response.Content.ReadFromJsonAsync<ApiResponse>(_jsonOptions);
            return (false, body?.Errors.FirstOrDefault() ?? "Lỗi không xác định.");
        }
        catch (Exception ex)
        {
            // An exception, such as a failed connection or an unreadable body, has its message
            // returned as the error text.
            return (false, ex.Message);
        }
    }

    // ----------------------------------------------------------------
    // Auth check
    // ----------------------------------------------------------------

    /// <summary>
    /// Trả về true nếu token hợp lệ, false nếu bị từ chối (401/403),
    /// null nếu server lỗi hoặc không kết nối được.
    /// </summary>
    public async Task<bool?> IsAuthenticateAsync()
    {
        try
        {
            ApplyAuthHeader();
            var response = await _httpClient.GetAsync(ApiRoutes.Authenticate);

            // 401 and 403 are checked before IsSuccessStatusCode so that a rejected token gives
            // false, not null; for example 200 gives true, 403 gives false and 500 gives null.
            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized ||
                response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                return false;

            return response.IsSuccessStatusCode ? true : null;
        }
        catch (System.Net.Http.HttpRequestException)
        {
            // A failed connection counts as unknown (null), not as rejected, so callers can tell a
            // bad token apart from an unreachable server.
            return null;
        }
        catch
        {
            // Any other exception is also reported as unknown.
            return null;
        }
    }


    // ----------------------------------------------------------------
    // Floor
    // ----------------------------------------------------------------

    /// <summary>
    /// Tạo floor mới. Trả về Id của floor (hoặc null nếu lỗi) + message lỗi nếu fail.
    /// </summary>
    public async Task<(Guid? FloorId, string? ErrorMessage)> CreateFloorAsync(
        int floorNumber, string name)
    {
        ApplyAuthHeader();
        try
        {
            var response = await _httpClient.PostAsJsonAsync(ApiRoutes.ParkingFloors,
                new CreateFloorRequest { FloorNumber = floorNumber, Name = name },
                _jsonOptions);

            // The body is read as a string before the status check so a failure message can
            // include it, e.g. "400 Bad Request — {body}".
            var body = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
                return (null, $"{(int)response.StatusCode} {response.ReasonPhrase} — {body}");

            // The body has already been consumed as a string, so it is deserialized from that
            // string rather than read from the content again.
            var apiResponse = System.Text.Json.JsonSerializer
                .Deserialize<ApiResponse<ParkingFloorDto>>(body, _jsonOptions);

            // An HTTP success is not enough: the envelope's own Success flag must also be true.
            if (apiResponse?.Success != true)
                return (null, apiResponse?.Errors?.FirstOrDefault() ?? "Phản hồi từ server không hợp lệ.");

            // If the envelope has no Data, this yields (null, null), meaning no id and no error
            // text.
            return (apiResponse.Data?.Id, null);
        }
        catch (Exception ex)
        {
            return (null, ex.Message);
        }
    }

    // ----------------------------------------------------------------
    // Spot
    // ----------------------------------------------------------------

    /// <summary>
    /// Tạo spot mới. Trả về Id của spot (hoặc null nếu lỗi) + message lỗi nếu fail.
    /// </summary>
    public async Task<(Guid? SpotId, string? ErrorMessage)> CreateSpotAsync(
        Guid floorId, string spotLabel, SpotType type,
        double x, double y, double width, double height, double rotation, bool isEvCharging)
    {
        ApplyAuthHeader();
        try
        {
            // The canvas position, size and rotation are sent exactly as passed; nothing is
            // checked here.
            var response = await _httpClient.PostAsJsonAsync(ApiRoutes.Spots,
                new CreateSpotRequest
                {
                    FloorId = floorId,
                    SpotLabel = spotLabel,
                    Type = type,
                    CanvasX = x,
                    CanvasY = y,
                    Width = width,
                    Height = height,
                    Rotation = rotation,
                    IsEvCharging = isEvCharging
                },
                _jsonOptions);

            var body = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
                return (null, $"{(int)response.StatusCode} {response.ReasonPhrase} — {body}");

            // This follows the same read-then-deserialize pattern as CreateFloorAsync.
            var api = JsonSerializer.Deserialize<ApiResponse<ParkingSpotDto>>(body, _jsonOptions);

            if (api?.Success != true)
                return (null, api?.Errors?.FirstOrDefault() ?? "Phản hồi từ server không hợp lệ.");

            return (api.Data?.Id, null);
        }
        catch (Exception ex)
        {
            return (null, ex.Message);
        }
    }

    // ── Spot Delete ───────────────────────────────────────────────────────

    public async Task<bool> DeleteSpotAsync(Guid spotId)
    {
        ApplyAuthHeader();
        try
        {
            // The id is added as a path segment. A non-success status and any exception both give
            // false, with no detail kept.
            var response = await _httpClient.DeleteAsync($"{ApiRoutes.Spots}/{spotId}");
            return response.IsSuccessStatusCode;
        }
        catch
        {
            return false;
        }
    }

    // ── Floor Delete ──────────────────────────────────────────────────────

    public async Task<bool> DeleteFloorAsync(Guid floorId)
    {
        ApplyAuthHeader();
        try
        {
            // As with spots, the caller gets only true or false. Any error text from the server is
            // dropped.
            var response = await _httpClient.DeleteAsync($"{ApiRoutes.ParkingFloors}/{floorId}");
            return response.IsSuccessStatusCode;
        }
        catch
        {
            return false;
        }
    }

    // ── End Session ───────────────────────────────────────────────────────────

    public async Task<bool> EndSessionAsync(
        Guid sessionId,
        PaymentMethod paymentMethod,
        bool isPaid,
        decimal? amountOverride = null)
    {
        ApplyAuthHeader();
        try
        {
            // For example, the session id is placed between the sessions route and "/end".
            var url = $"{ApiRoutes.ParkingSessions}/{sessionId}/end";

            // AmountOverride is sent as null when the caller leaves it out.
            var body = new ParkingManagement.Shared.Requests.Sessions.EndSessionRequest
            {
                PaymentMethod = paymentMethod,
                IsPaid = isPaid,
                AmountOverride = amountOverride,
            };

            // Only the status code decides the result; the response body is never read.
            var response = await _httpClient.PostAsJsonAsync(url, body, _jsonOptions);
            return response.IsSuccessStatusCode;
        }
        catch
        {
            return false;
        }
    }
}
