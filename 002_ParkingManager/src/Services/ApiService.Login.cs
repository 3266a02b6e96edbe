/*
 * Handles sign-in and several small API calls through the shared _httpClient. LoginAsync posts the
 * credentials, reads an ApiResponse envelope and stores the returned tokens as pending auth in
 * SessionContext.Current. When exactly one tenant comes back, it selects that tenant at once
 * through SwitchParkingAsync. Methods that call ApplyAuthHeader do so before their request, and
 * most of them turn failures into a (bool, message) result or swallow them.
 * RevokeRefreshTokenAsync reads the refresh token from the session and sends it on its own
 * short-lived client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using ParkingManagement.Shared.DTOs;
using ParkingManagement.Shared.Requests.Auth;
using ParkingManagement.Shared.Requests.Settings;
using ParkingManagement.Shared.Responses;

namespace ParkingManager.Services
{
    public sealed partial class ApiService
    {
        /// <summary>
        /// Returns (success, tenants, value from SwitchParkingAsync, error). Success with a null
        /// third item and two or more tenants means no tenant is selected yet, though pending auth
        /// is already stored for a later switch. A null or empty tenant list is a failure.
        /// </summary>
        public async Task<(bool, List<TenantSummaryDto>, int?, string?)> LoginAsync(string email, string password)
        {
            try
            {
                var response = await _httpClient.PostAsJsonAsync(lr.sr.kP(), new LoginRequest { Email = email, Password = password });
                var result = await response.Content.ReadFromJsonAsync<ApiResponse<LoginResponse>>(JsonOptions);

                if (result?.Success == true && result.Data is LoginResponse login)
                {
                    // A null tenant list becomes empty, so it falls into the zero-tenant failure
                    // branch below.
                    var tenants = login.Tenants ?? new List<TenantSummaryDto>();

                    if (tenants.Count == 0)
                    {
                        return (false, tenants, null, lr.sr.kp());
                    }

                    if (tenants.Count == 1)
                    {
                        var tenantId = tenants[0].Id;
                        // Pending auth must be stored before SwitchParkingAsync, which is handed
                        // only the tenant id and signs in with the pending token.
                        SessionContext.Current.SetPendingAuth(
                            login.Token,
                            login.User.Id.ToString(),
                            (login.User.FirstName + lr.sr.Cg() + login.User.LastName).Trim(),
                            login.User.Role.ToString(),
                            login.RefreshToken,
                            login.User.Email);

                        var (selected, value, error) = await SwitchParkingAsync(tenantId);
                        if (!selected)
                        {
                            // A failed switch clears the session so the pending token is not left
                            // behind.
                            SessionContext.Current.Clear();
                            return (false, tenants, null, error ?? lr.sr.kQ());
                        }

                        return (true, tenants, value, null);
                    }

                    // With two or more tenants the pending auth is stored but no tenant is
                    // switched to; the caller gets the list to choose from.
                    SessionContext.Current.SetPendingAuth(
                        login.Token,
                        login.User.Id.ToString(),
                        (login.User.FirstName + lr.sr.Cg() + login.User.LastName).Trim(),
                        login.User.Role.ToString(),
                        login.RefreshToken,
                        login.User.Email);

                    return (true, tenants, null, null);
                }

                // The first server error wins, then the envelope message, then a fixed fallback.
                var message = result?.Errors.FirstOrDefault() ?? result?.Message ?? lr.sr.kq();
                return (false, new List<TenantSummaryDto>(), null, message);
            }
            catch (HttpRequestException)
            {
                // Network-level failures get a fixed message. Other exceptions, such as a response
                // body that is not valid JSON, surface their own message below.
                return (false, new List<TenantSummaryDto>(), null, lr.sr.kR());
            }
            catch (Exception ex)
            {
                return (false, new List<TenantSummaryDto>(), null, ex.Message);
            }
        }

        public async Task RevokeRefreshTokenAsync()
        {
            var refreshToken = SessionContext.Current.RefreshToken;
            // Without a stored refresh token there is nothing to revoke.
            if (string.IsNullOrEmpty(refreshToken))
            {
                return;
            }

            try
            {
                // A separate client with a 4-second timeout is used. No auth header is applied, so
                // only the token in the body identifies what to revoke. The response is ignored
                // and all errors are swallowed, so revocation is best-effort.
                using var client = new HttpClient
                {
                    BaseAddress = new Uri(AppConstants.ApiBaseUrl),
                    Timeout = TimeSpan.FromSeconds(4)
                };
                await client.PostAsJsonAsync(lr.sr.kr(), new RefreshTokenRequest { Token = refreshToken });
            }
            catch
            {
            }
        }

        /// <summary>
        /// A 403 maps to its own message. Any other failure status is appended as a number, so a
        /// 404 gives the prefix followed by "404". Exceptions give a generic message.
        /// </summary>
        public async Task<(bool, string?)> DeleteEntryAsync(Guid id)
        {
            ApplyAuthHeader();
            try
            {
                var response = await _httpClient.DeleteAsync($"{lr.sr.KZ()}{id}{lr.sr.kS()}");
                if (response.IsSuccessStatusCode)
                {
                    return (true, null);
                }

                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    return (false, lr.sr.ks());
                }

                return (false, $"{lr.sr.kT()}{(int)response.StatusCode}");
            }
            catch
            {
                return (false, lr.sr.kt());
            }
        }

        /// <summary>
        /// Works like DeleteEntryAsync but builds the address from a different prefix.
        /// </summary>
        public async Task<(bool, string?)> DeleteRecordAsync(Guid id)
        {
            ApplyAuthHeader();
            try
            {
                var response = await _httpClient.DeleteAsync($"{lr.sr.Kz()}{id}{lr.sr.kS()}");
                if (response.IsSuccessStatusCode)
                {
                    return (true, null);
                }

                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    return (false, lr.sr.ks());
                }

                return (false, $"{lr.sr.kT()}{(int)response.StatusCode}");
            }
            catch
            {
                return (false, lr.sr.kt());
            }
        }

        public async Task PingAsync(CancellationToken cancellationToken = default)
        {
            ApplyAuthHeader();
            using var request = new HttpRequestMessage(HttpMethod.Get, lr.sr.kU());
            // ResponseHeadersRead returns as soon as headers arrive. The status is never checked,
            // so only network errors or cancellation reach the caller; unlike the other methods
            // here, nothing is caught.
            using var response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            _ = response.StatusCode;
        }

        public async Task<bool> RemoveAsync(Guid id)
        {
            try
            {
                // ApplyAuthHeader is inside the try here, so a failure there also yields false.
                ApplyAuthHeader();
                var response = await _httpClient.DeleteAsync($"{lr.sr.ku()}{id}");
                return response.IsSuccessStatusCode;
            }
            catch
            {
                return false;
            }
        }

        public async Task ReportDetectedTimeZoneAsync()
        {
            try
            {
                // If the local zone id cannot be mapped to an IANA id, nothing is sent. Any
                // failure of the PUT is swallowed, and its response is ignored.
                if (!TimeZoneInfo.TryConvertWindowsIdToIanaId(TimeZoneInfo.Local.Id, out var ianaId) || ianaId == null)
                {
                    return;
                }

                ApplyAuthHeader();
                await _httpClient.PutAsJsonAsync(lr.sr.kV(), new ReportDetectedTimeZoneRequest { TimeZoneId = ianaId }, JsonOptions);
            }
            catch
            {
            }
        }

        public async Task<(bool, string?)> RestoreEntryAsync(Guid id)
        {
            ApplyAuthHeader();
            try
            {
                // POST with no body. On a failure status the error envelope is read; if that body
                // cannot be parsed, the catch returns the generic message.
                var response = await _httpClient.PostAsync($"{lr.sr.KZ()}{id}{lr.sr.kv()}", null);
                if (response.IsSuccessStatusCode)
                {
                    return (true, null);
                }

                var result = await response.Content.ReadFromJsonAsync<ApiResponse>(JsonOptions);
                return (false, result?.Errors.FirstOrDefault() ?? lr.sr.kW());
            }
            catch
            {
                return (false, lr.sr.kt());
            }
        }
    }
}
