/*
 * Wraps authenticated HTTP calls on the shared _http client for several tasks: entity actions,
 * switching the active parking, reporting the client version, spot flags, starting parking
 * sessions, and renaming floors or saving their shapes. Each method calls ApplyAuthHeader before
 * it sends a request. Most turn transport or parsing exceptions into a false, null or empty-error
 * result instead of throwing. On success, SwitchParkingAsync also replaces the auth details held
 * in SessionContext.Current with the returned token and user.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using ParkingManagement.Shared.Requests.Sessions;
using ParkingManagement.Shared.Requests.Floors;
using ParkingManagement.Shared.Responses;
using ParkingManager.DataModel.Enums;

namespace ParkingManager.Services
{
    public sealed partial class ApiService
    {
        public async Task<(bool ok, string? error)> PostEntityActionAsync(Guid id)
        {
            // ApplyAuthHeader is called outside the try here, so an exception from it reaches the
            // caller, unlike the failures below that return (false, "").
            ApplyAuthHeader();
            try
            {
                var res = await _http.PostAsync($"{lr.sr.KZ()}{id}{lr.sr.kv()}", null);
                if (res.IsSuccessStatusCode)
                    return (true, null);
                var response = await res.Content.ReadFromJsonAsync<ApiResponse>(JsonOptions);
                // On failure this returns the first server error, or an empty string when there is
                // none; a body that cannot be read as ApiResponse falls into the catch and gives
                // the same empty error.
                return (false, response?.Errors.FirstOrDefault() ?? "");
            }
            catch { return (false, ""); }
        }

        public async Task<(bool ok, int? licenseDaysRemaining, string? error)> SwitchParkingAsync(Guid parkingId)
        {
            try
            {
                ApplyAuthHeader();
                var res = await _http.PostAsync($"{ApiRoutes.SwitchParking}/{parkingId}", null);
                if (!res.IsSuccessStatusCode)
                {
                    string? error = null;
                    try
                    {
                        var failed = await res.Content.ReadFromJsonAsync<ApiResponse<LoginResponse>>(JsonOptions);
                        error = failed?.Message ?? failed?.Errors.FirstOrDefault();
                    }
                    catch { }
                    // Message is preferred over the first error; when neither is available, the
                    // numeric code and the enum name are joined with no separator, e.g. 404 gives
                    // "404NotFound".
                    return (false, null, error ?? $"{(int)res.StatusCode}{res.StatusCode}");
                }

                var response = await res.Content.ReadFromJsonAsync<ApiResponse<LoginResponse>>(JsonOptions);
                if (response?.Success == true && response.Data is { } data)
                {
                    // Replaces the current auth with the new token, refresh token, user id, role,
                    // email and the requested parkingId. The display name joins the first and last
                    // names with lr.sr.Cg() and is then trimmed.
                    SessionContext.Current.SetAuth(
                        data.Token,
                        data.User.Id.ToString(),
                        parkingId,
                        string.Concat(data.User.FirstName, lr.sr.Cg(), data.User.LastName).Trim(),
                        data.User.Role.ToString(),
                        data.LicenseDaysRemaining,
                        data.RefreshToken,
                        data.User.Email);
                    return (true, data.LicenseDaysRemaining, null);
                }
                // A 2xx reply whose Success is false or whose Data is missing still counts as
                // failure, with the server message or an empty string.
                return (false, null, response?.Message ?? "");
            }
            catch (Exception ex)
            {
                return (false, null, string.Concat("", ex.Message));
            }
        }

        public async Task SendClientVersionAsync()
        {
            try
            {
                ApplyAuthHeader();
                using var request = new HttpRequestMessage(HttpMethod.Post, ApiRoutes.ClientVersion);
                // The version travels in the X-Client-Version header, not a body;
                // TryAddWithoutValidation skips header format checks, and both the response and
                // any exception are ignored.
                request.Headers.TryAddWithoutValidation("X-Client-Version", UpdateService.Instance.CurrentVersionString);
                await _http.SendAsync(request);
            }
            catch { }
        }

        public async Task<bool> SetFlagAsync(Guid id, bool value)
        {
            ApplyAuthHeader();
            try
            {
                // The bool is sent as the raw JSON body (true or false), and only the status code
                // decides the result.
                var res = await _http.PutAsJsonAsync($"{ApiRoutes.Spots}/{id}/flag", value, JsonOptions);
                return res.IsSuccessStatusCode;
            }
            catch { return false; }
        }

        public async Task<Guid?> StartSessionAsync(
            Guid spotId,
            string licensePlate,
            string? carModel,
            string? ownerName,
            string? ownerPhone,
            bool isMonthly,
            PaymentMethod paymentMethod,
            bool isPaid,
            decimal amountPaid,
            string? ownerEmail = null,
            bool isDaily = false,
            string? ownerAddress = null)
        {
            ApplyAuthHeader();
            try
            {
                var res = await _http.PostAsJsonAsync(ApiRoutes.ParkingSessions, new StartSessionRequest
                {
                    SpotId = spotId,
                    LicensePlate = licensePlate,
                    CarModel = carModel,
                    OwnerName = ownerName,
                    OwnerPhone = ownerPhone,
                    OwnerEmail = ownerEmail,
                    OwnerAddress = ownerAddress,
                    IsMonthly = isMonthly,
                    IsDaily = isDaily,
                    IsPaid = isPaid,
                    AmountPaid = amountPaid,
                    PaymentMethod = paymentMethod
                }, JsonOptions);
                // The status code is not checked: the body is parsed for any reply, and an id is
                // returned only when Success is true and Data is present; an unreadable body
                // throws into the catch and yields null.
                var response = await res.Content.ReadFromJsonAsync<ApiResponse<ParkingManagement.Shared.DTOs.ParkingSessionDto>>(JsonOptions);
                return response?.Success == true ? response.Data?.Id : null;
            }
            catch { return null; }
        }

        public async Task<bool> RenameFloorAsync(Guid floorId, string name)
        {
            ApplyAuthHeader();
            try
            {
                // Only Name is set, so the other UpdateFloorRequest properties are sent with their
                // default values; SaveFloorShapesAsync uses the same endpoint with only ShapesJson
                // set.
                var res = await _http.PutAsJsonAsync($"{ApiRoutes.ParkingFloors}/{floorId}",
                    new UpdateFloorRequest { Name = name }, JsonOptions);
                return res.IsSuccessStatusCode;
            }
            catch { return false; }
        }

        public async Task<bool> SaveFloorShapesAsync(Guid floorId, string shapesJson)
        {
            ApplyAuthHeader();
            try
            {
                // shapesJson is a string property, so it is serialized as a JSON string inside the
                // request rather than embedded as an object.
                var res = await _http.PutAsJsonAsync($"{ApiRoutes.ParkingFloors}/{floorId}",
                    new UpdateFloorRequest { ShapesJson = shapesJson }, JsonOptions);
                return res.IsSuccessStatusCode;
            }
            catch { return false; }
        }
    }
}
