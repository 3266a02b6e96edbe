using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using ParkingManagement.Shared.DTOs;
using ParkingManagement.Shared.Requests.Sessions;
using ParkingManagement.Shared.Requests.Spots;
using ParkingManagement.Shared.Responses;
using ParkingManager.Models;

namespace ParkingManager.Services;
/// <summary>HTTP client wrapper for the ParkingManager REST API.</summary>
public sealed partial class ApiService
{
    // ─── Singleton instance ───
    public static readonly ApiService Instance = new();

    /// <summary>Shared JSON options: case-insensitive + case-insensitive enum string converter.
    /// Required because the server serialises enums as strings (e.g. "Free", "Occupied")
    /// but C# enum deserializer expects integers by default.</summary>
    internal static readonly JsonSerializerOptions JsonOpts = new()
    {
        PropertyNameCaseInsensitive = true,
        Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() }
    };

    /// <summary>Outer handler that buffers the request body and, on a 401 response,
    /// exchanges the refresh token for a new access token and retries the request once.</summary>
    private sealed class TokenRefreshHandler : DelegatingHandler
    {
        /// <summary>Serialises concurrent token-refresh attempts from parallel 401 responses.</summary>
        private static readonly SemaphoreSlim _refreshLock = new(1, 1);

        protected override async Task<HttpResponseMessage> SendAsync(
            HttpRequestMessage request, CancellationToken ct)
        {
            // Buffer the body so the request can be cloned for a retry.
            if (request.Content != null)
                await request.Content.LoadIntoBufferAsync();

            // Calls to /auth/ paths are never refreshed. A failed login or refresh returns its 401
            // directly.
            var response = await base.SendAsync(request, ct);

            // Refresh on 401: if the access token has expired but we hold a
            // refresh token, silently exchange it and retry once before surfacing
            // "Unauthorized" to the caller.
            if (response.StatusCode != System.Net.HttpStatusCode.Unauthorized
                || (request.RequestUri?.LocalPath.StartsWith("/auth/") ?? false))
                return response;

            var refreshToken = SessionContext.Current.RefreshToken;
            if (string.IsNullOrEmpty(refreshToken))
                return response;

            // A zero timeout makes this a try-lock. While one refresh is running, other parallel
            // 401 responses go back to their callers unchanged instead of waiting and refreshing
            // again.
            if (!await _refreshLock.WaitAsync(0, ct))  // try-lock: skip if already refreshing
                return response;

            try
            {
                // Read the token again now that the lock is held. Another request may have
                // refreshed or cleared it between the first check and acquiring the lock.
                refreshToken = SessionContext.Current.RefreshToken;
                if (string.IsNullOrEmpty(refreshToken))
                    return response;

                // A separate client without this handler sends the refresh call. A 401 from the
                // refresh endpoint therefore cannot re-enter this handler and loop.
                using var refreshClient = new HttpClient { BaseAddress = new Uri(AppConstants.ApiBaseUrl) };
                var refreshResp = await refreshClient.PostAsJsonAsync(
                    "/auth/refresh",
                    new ParkingManagement.Shared.Requests.Auth.RefreshTokenRequest { Token = refreshToken },
                    ct);

                // Any failed refresh hands back the original 401, not the refresh response.
                if (!refreshResp.IsSuccessStatusCode)
                    return response;

                var refreshed = await refreshResp.Content
                    .ReadFromJsonAsync<ApiResponse<LoginResponse>>(ApiService.JsonOpts, ct);

                // Both tokens must be present before either is stored. A partial reply leaves the
                // session as it was and returns the original 401.
                if (refreshed?.Success != true
                    || refreshed.Data?.Token == null
                    || refreshed.Data.RefreshToken == null)
                    return response;

                SessionContext.Current.UpdateTokens(
                    refreshed.Data.Token, refreshed.Data.RefreshToken);

                // Clone the original request (avoids "sent" InvalidOperationException)
                // and retry with the fresh token.
                var retry = await CloneRequestAsync(request);
                // The clone copies the original headers, including the expired Authorization
                // value. This assignment replaces it with the new token.
                retry.Headers.Authorization =
                    new System.Net.Http.Headers.AuthenticationHeaderValue(
                        "Bearer",
                        refreshed.Data.Token);
                // Only one retry is made. If the retry also returns 401, it goes to the caller as
                // is.
                return await base.SendAsync(retry, ct);
            }
            finally
            {
                // Reached only when WaitAsync succeeded, because the early return above sits
                // outside the try. Each Release is therefore matched by one acquired slot.
                _refreshLock.Release();
            }
        }

        /// <summary>Creates a fresh copy of an HttpRequestMessage so it can be resent.</summary>
        private static async Task<HttpRequestMessage> CloneRequestAsync(HttpRequestMessage original)
        {
            var clone = new HttpRequestMessage(original.Method, original.RequestUri) { Version = original.Version };
            foreach (var h in original.Headers)
                clone.Headers.TryAddWithoutValidation(h.Key, h.Value);
            if (original.Content != null)
            {
                // The body was buffered before the first send, so it can still be read here after
                // that send.
                var bytes       = await original.Content.ReadAsByteArrayAsync();
                clone.Content   = new ByteArrayContent(bytes);
                foreach (var h in original.Content.Headers)
                    clone.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            return clone;
        }
    }

    private readonly HttpClient _client = CreateClient();

    // The parts of this class name the one client and the one set of JSON options differently.
    private HttpClient _httpClient => _client;
    private HttpClient _http => _client;
    private static JsonSerializerOptions _jsonOptions => JsonOpts;
    private static JsonSerializerOptions JsonOptions => JsonOpts;
    private static JsonSerializerOptions _jsonOpts => JsonOpts;

    /// <summary>Client for <see cref="AppConstants.ApiBaseUrl"/> behind <see cref="TokenRefreshHandler"/>.
    /// While no absolute address is stored, BaseAddress stays unset and each call fails into its
    /// own failure answer.</summary>
    private static HttpClient CreateClient() =>
        new(new TokenRefreshHandler { InnerHandler = new HttpClientHandler() })
        {
            BaseAddress = Uri.TryCreate(AppConstants.ApiBaseUrl, UriKind.Absolute, out var baseUri) ? baseUri : null
        };

    /// <summary>A client for the same address that carries no session token.</summary>
    public HttpClient CreatePublicClient() => CreateClient();

    /// <summary>Puts the session's bearer token on the client, rewriting it only when it changed.</summary>
    private void ApplyAuthHeader()
    {
        var token = SessionContext.Current.Token;
        if (_client.DefaultRequestHeaders.Authorization?.Parameter != token)
            _client.DefaultRequestHeaders.Authorization =
                token is null ? null : new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
    }

    /// <summary>The signed-in tenant, stamped on records whose DTO does not carry it.</summary>
    private static Guid? TenantId => SessionContext.Current.TenantId;

    public ApiService()
    {
    }

    // -- Blacklist -----------------------------------------------------------

    /// <summary>Remove a blacklist entry by its GUID identifier.</summary>
    public async Task<bool> RemoveFromBlacklistAsync(Guid id)
    {
        ApplyAuthHeader();
        var resp = await _client.DeleteAsync($"{ApiRoutes.Blacklist}/{id}");
        resp.EnsureSuccessStatusCode();
        return true;
    }

    public async Task<(bool IsBlocked, string Reason)> CheckBlacklistAsync(string licensePlate)
    {
        ApplyAuthHeader();
        // The plate is trimmed and escaped because it becomes part of the URL path.
        var resp = await _client.GetAsync(
            $"{ApiRoutes.BlacklistCheck(System.Uri.EscapeDataString(licensePlate.Trim()))}");
        // A failed request or an unreadable body is reported as "not blocked" with an empty
        // reason, not as an error.
        if (!resp.IsSuccessStatusCode) return (false, string.Empty);
        try
        {
            var wrapper = await resp.Content.ReadFromJsonAsync<ApiResponse<BlacklistCheckResult>>(JsonOpts);
            return (wrapper?.Data?.IsBlocked ?? false, wrapper?.Data?.Reason ?? string.Empty);
        }
        catch { return (false, string.Empty); }
    }

    // ─── My invoices ─────────────────────────────────────────────────────────

    public async Task<List<InvoiceDto>> GetMyIssuedInvoicesAsync()
    {
        ApplyAuthHeader();
        try
        {
            var resp = await _client.GetFromJsonAsync<ApiResponse<PagedResponse<InvoiceDto>>>(
                ApiRoutes.MyInvoices(), JsonOpts);
            // Any failure, including a missing Data or Items, gives an empty list. Callers cannot
            // tell an error apart from having no invoices.
            return resp?.Data?.Items ?? [];
        }
        catch { return []; }
    }

    public async Task<byte[]?> GetInvoicePdfBytesAsync(Guid invoiceId)
    {
        ApplyAuthHeader();
        try
        {
            var url = $"{ApiRoutes.MyInvoices()}/{invoiceId}/pdf";
            // Null means the download failed. An empty array is still a successful response.
            return await _client.GetByteArrayAsync(url);
        }
        catch { return null; }
    }


    private class BlacklistCheckResult
    {
        public bool IsBlocked { get; set; }
        public string Reason  { get; set; } = string.Empty;
    }

    // -- Service catalog ──────────────────────────────────────────────────────
    public async Task<List<ServiceDto>> GetServiceCatalogAsync()
    {
        ApplyAuthHeader();
        try
        {
            // The catalogue is read as a bare list. The other list calls read an ApiResponse
            // wrapper holding a page.
            return await _client.GetFromJsonAsync<List<ServiceDto>>(
                       ApiRoutes.ServiceCatalog, JsonOpts) ?? [];
        }
        catch { return []; }
    }

    // -- Customers -------------------------------------------------------------

    public async Task<List<CustomerDto>> GetCustomersAsync()
    {
        ApplyAuthHeader();
        try
        {
            var resp = await _client.GetFromJsonAsync<ApiResponse<PagedResponse<CustomerDto>>>(
                ApiRoutes.Customers);
            return resp?.Data?.Items ?? [];
        }
        catch { return []; }
    }

    // -- Heartbeat --------------------------------------------------------------
    public async Task SendHeartbeatAsync()
    {
        // The response status is never checked. Only exceptions are swallowed.
        ApplyAuthHeader();
        try { await _client.PostAsync(ApiRoutes.Heartbeat, null); }
        catch { /* non-critical */ }
    }

    // -- DTO converters -------------------------------------------------------

    private static ParkingManager.Models.ParkingSpot ToModel(ParkingSpotDto dto)
    {
        var session = dto.ActiveSession;
        // A zero or negative size falls back to 60 by 30, so a spot always has a drawable area on
        // the canvas.
        var spot = new ParkingManager.Models.ParkingSpot
        {
            ApiId           = dto.Id,
            SpotId          = dto.SpotLabel,
            Status          = dto.Status,
            Type            = dto.Type,
            CanvasX         = dto.CanvasX,
            CanvasY         = dto.CanvasY,
            Width           = dto.Width  > 0 ? dto.Width  : 60,
            Height          = dto.Height > 0 ? dto.Height : 30,
            Rotation        = dto.Rotation,
            IsEvCharging    = dto.IsEvCharging,
            Notes           = dto.Notes          ?? string.Empty,
            LoyaltyPoints   = dto.LoyaltyPoints,
            OwnerName       = dto.OwnerName      ?? string.Empty,
            OwnerPhone      = dto.OwnerPhone     ?? string.Empty,
            OwnerEmail      = dto.OwnerEmail     ?? string.Empty,
            LicensePlate    = dto.LicensePlate   ?? string.Empty,
            CarModel        = dto.CarModel       ?? string.Empty,
            ReservedFrom    = dto.ReservedFrom,
            ReservedTo      = dto.ReservedTo,
            IsPaid          = dto.IsPaid,
            IsHourly        = !dto.IsMonthly,
        };

        // Populate active session fields from the spot's running session.
        if (session is not null)
        {
            // A running session takes priority over the spot's own owner and vehicle fields.
            // OwnerEmail and Notes keep the spot values.
            spot.ActiveSessionApiId = session.Id;
            spot.LicensePlate       = session.LicensePlate;
            spot.CarModel           = session.CarModel   ?? string.Empty;
            spot.OwnerName          = session.OwnerName  ?? string.Empty;
            spot.OwnerPhone         = session.OwnerPhone ?? string.Empty;
            spot.IsHourly           = !session.IsMonthly;
            spot.IsPaid             = session.IsPaid;
            spot.AmountPaid         = session.AmountPaid;
            // For a spot with an active session, ReservedFrom holds the session start time rather
            // than the reservation start.
            spot.ReservedFrom       = session.StartTime;
        }

        return spot;
    }

    private static ParkingFloor MapFloor(ParkingFloorDto dto) => new()
    {
        ApiId       = dto.Id,
        FloorNumber = dto.FloorNumber,
        CustomName  = dto.Name,
        Spots       = new(dto.Spots.Select(ToModel).Select(spot => { spot.Floor = dto.FloorNumber; return spot; })),
        Shapes      = string.IsNullOrEmpty(dto.ShapesJson)
            ? new()
            : JsonSerializer.Deserialize<List<CanvasShape>>(dto.ShapesJson, JsonOpts) ?? new(),
    };

    /// <summary>The API sends UTC times; the session model holds local ones.</summary>
    private static ParkingSession ToParkingSession(ParkingSessionDto dto) => new()
    {
        Id                  = dto.Id,
        SpotId              = dto.SpotLabel,
        CarModel            = dto.CarModel   ?? string.Empty,
        LicensePlate        = dto.LicensePlate,
        OwnerName           = dto.OwnerName  ?? string.Empty,
        OwnerPhone          = dto.OwnerPhone ?? string.Empty,
        CustomerEmail       = dto.CustomerEmail,
        CustomerId          = dto.CustomerId,
        StartTime           = dto.StartTime.FromApiUtc(),
        EndTime             = dto.EndTime.FromApiUtc(),
        MonthlyPaidUntil    = dto.MonthlyPaidUntil,
        IsMonthly           = dto.IsMonthly,
        IsDaily             = dto.IsDaily,
        AmountPaid          = dto.AmountPaid,
        Payment             = dto.PaymentMethod,
        IsPaid              = dto.IsPaid,
        LoyaltyPointsEarned = dto.LoyaltyPointsEarned,
    };
}
