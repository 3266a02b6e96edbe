/*
 * Wraps authenticated API calls for the tenant profile, reports, service catalog, parking
 * sessions, settings, daily revenue, ticket issuing and audit logging. Each method calls
 * ApplyAuthHeader, reads the payload from the ApiResponse envelope's Data, and catches every
 * exception, returning null, an empty list or, for settings, the locally cached copy. Session
 * payloads are converted to app models through ToParkingSession. Only the settings fetch has a
 * side effect: a successful response updates and saves the LocalAppConfig singleton, which later
 * failed or empty fetches fall back to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using ParkingManagement.Shared.DTOs;
using ParkingManagement.Shared.Requests.Audit;
using ParkingManagement.Shared.Requests.Tickets;
using ParkingManagement.Shared.Responses;
using ParkingManager.DataModel.Enums;
using ParkingManager.Models;

namespace ParkingManager.Services;

/// <summary>
/// HTTP client for the ParkingManager REST API.
/// </summary>
public sealed partial class ApiService
{
    public async Task<TenantProfileDto?> GetTenantProfileAsync()
    {
        ApplyAuthHeader();
        try
        {
            // A missing envelope or missing Data both yield null, the same result as a failed
            // request.
            var response = await _http.GetFromJsonAsync<ApiResponse<TenantProfileDto>>(ApiRoutes.Profile, JsonOptions);
            return response?.Data;
        }
        catch
        {
            return null;
        }
    }

    public async Task<ReportDto?> GetReportAsync(DateTime from, DateTime to)
    {
        ApplyAuthHeader();
        try
        {
            // Both ends use the same format and are joined as ReportUrl + from + RangeToParameter
            // + to, so the order of the pieces matters.
            string fromText = from.ToString(StringResources.RangeDateFormat());
            string toText = to.ToString(StringResources.RangeDateFormat());
            var response = await _http.GetFromJsonAsync<ApiResponse<ReportDto>>(
                StringResources.ReportUrl() + fromText + StringResources.RangeToParameter() + toText, JsonOptions);
            return response?.Data;
        }
        catch
        {
            return null;
        }
    }

    public async Task<List<ServiceDto>> GetServicesAsync()
    {
        try
        {
            // Here ApplyAuthHeader sits inside the try, so if it throws the caller gets an empty
            // list instead of an exception.
            ApplyAuthHeader();
            var response = await _http.GetFromJsonAsync<ApiResponse<IEnumerable<ServiceDto>>>(ApiRoutes.ServiceCatalog, JsonOptions);
            return response?.Data?.ToList() ?? new List<ServiceDto>();
        }
        catch
        {
            return new List<ServiceDto>();
        }
    }

    public async Task<List<ParkingSession>> GetSessionsByPlateAsync(string plate)
    {
        ApplyAuthHeader();
        try
        {
            // Escaping the plate keeps spaces or reserved characters from breaking the query
            // string.
            var response = await _http.GetFromJsonAsync<ApiResponse<IEnumerable<ParkingSessionDto>>>(
                StringResources.SessionsByPlateUrl() + Uri.EscapeDataString(plate), JsonOptions);
            // Sessions are sorted newest first by StartTime after mapping; a null Data gives an
            // empty list.
            return response?.Data?
                .Select(dto => ToParkingSession(dto))
                .OrderByDescending(session => session.StartTime)
                .ToList() ?? new List<ParkingSession>();
        }
        catch
        {
            return new List<ParkingSession>();
        }
    }

    public async Task<List<ParkingSession>> GetActiveMonthlySessionsAsync()
    {
        ApplyAuthHeader();
        try
        {
            // Unlike the plate lookup, these sessions keep the order the server returned.
            var response = await _http.GetFromJsonAsync<ApiResponse<IEnumerable<ParkingSessionDto>>>(ApiRoutes.ActiveMonthlySessions, JsonOptions);
            return response?.Data?
                .Select(dto => ToParkingSession(dto))
                .ToList() ?? new List<ParkingSession>();
        }
        catch
        {
            return new List<ParkingSession>();
        }
    }

    public async Task<List<ParkingSession>> GetSessionsAsync(DateTime from, DateTime to)
    {
        ApplyAuthHeader();
        try
        {
            // Built the same way as the report range URL, only with SessionsRangeUrl as the
            // prefix.
            string fromText = from.ToString(StringResources.RangeDateFormat());
            string toText = to.ToString(StringResources.RangeDateFormat());
            var response = await _http.GetFromJsonAsync<ApiResponse<IEnumerable<ParkingSessionDto>>>(
                StringResources.SessionsRangeUrl() + fromText + StringResources.RangeToParameter() + toText, JsonOptions);
            return response?.Data?
                .Select(dto => ToParkingSession(dto))
                .ToList() ?? new List<ParkingSession>();
        }
        catch
        {
            return new List<ParkingSession>();
        }
    }

    public async Task<TenantSettingsDto?> GetSettingsAsync()
    {
        ApplyAuthHeader();
        try
        {
            var response = await _http.GetFromJsonAsync<ApiResponse<TenantSettingsDto>>(StringResources.SettingsUrl(), JsonOptions);
            if (response?.Data != null)
            {
                // The whole cached settings object is replaced by the fresh one.
                LocalAppConfig.Instance.SettingsCache = response.Data;
                // The ticket secret is only overwritten when the server sends a non-blank value
                // that differs, so a blank value never erases the stored secret.
                if (!string.IsNullOrWhiteSpace(response.Data.TicketSecret) && response.Data.TicketSecret != LocalAppConfig.Instance.TicketSecret)
                {
                    LocalAppConfig.Instance.TicketSecret = response.Data.TicketSecret;
                }
                // Saving happens on every successful fetch, even when the secret did not change.
                LocalAppConfig.Instance.Save();
            }
            // With no Data, the previously cached settings are returned, which may themselves be
            // null if none were ever saved.
            return response?.Data ?? LocalAppConfig.Instance.SettingsCache;
        }
        catch
        {
            return LocalAppConfig.Instance.SettingsCache;
        }
    }

    public async Task<decimal?> GetTodayRevenueAsync()
    {
        ApplyAuthHeader();
        try
        {
            // DateTime.Today is the local date, formatted with the day format and appended to the
            // daily report URL.
            string day = DateTime.Today.ToString(StringResources.DayDateFormat());
            var response = await _http.GetFromJsonAsync<ApiResponse<ReportDto>>(StringResources.DailyReportUrl() + day, JsonOptions);
            // Unlike GetReportAsync, this also requires the Success flag, so a report marked
            // unsuccessful yields null.
            if (response?.Success == true && response.Data != null)
            {
                return response.Data.TotalRevenue;
            }
            return null;
        }
        catch
        {
            return null;
        }
    }

    public async Task IssueTicketAsync(string ticketCode, string plateNumber, DateTime issuedAt)
    {
        ApplyAuthHeader();
        try
        {
            // The response is not inspected, so an error status and an exception both end silently
            // and the caller cannot tell whether the ticket was recorded.
            await _http.PostAsJsonAsync(StringResources.TicketsUrl(), new IssueTicketRequest(ticketCode, plateNumber, issuedAt), JsonOptions);
        }
        catch
        {
        }
    }

    public async Task LogAuditAsync(AuditAction action, string entityType, string entityId, string details)
    {
        ApplyAuthHeader();
        try
        {
            // The enum is sent as its integer value; as with tickets, the outcome is not reported
            // back.
            await _http.PostAsJsonAsync(StringResources.AuditUrl(), new CreateAuditRequest
            {
                Action = (int)action,
                EntityType = entityType,
                EntityId = entityId,
                Details = details
            }, JsonOptions);
        }
        catch
        {
        }
    }
}
