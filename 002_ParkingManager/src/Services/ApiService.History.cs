/*
 * Client-side calls for history, audit and lookup data, plus one monthly-session payment, all
 * going through the shared _httpClient and _jsonOptions. Each method first calls ApplyAuthHeader,
 * then sends one request and unwraps the Data of the ApiResponse envelope. Every exception inside
 * a try is swallowed, so callers get null, an empty list or false instead. A failed request and an
 * empty result therefore usually look the same to callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using ParkingManagement.Shared.Requests.Sessions;
using ParkingManagement.Shared.Requests.Tickets;
using ParkingManagement.Shared.Requests.Users;
using ParkingManagement.Shared.Responses;
using ParkingManager.Models;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using ParkingManager.DataModel;
using ParkingManager.DataModel.Enums;
using ParkingManagement.Shared.DTOs;

namespace ParkingManager.Services;

public sealed partial class ApiService
{
    public async Task<string?> GetExitPlateAsync()
    {
        try
        {
            ApplyAuthHeader();
            // The POST sends no body. A non-success status returns null before the body is read.
            var response = await _httpClient.PostAsync("parking/generate-exit", null);
            if (!response.IsSuccessStatusCode) return null;

            // Malformed JSON throws here and is caught below, so it also gives null.
            var result = await response.Content.ReadFromJsonAsync<ApiResponse<string>>(_jsonOptions);
            return result?.Data;
        }
        catch
        {
            return null;
        }
    }

    public async Task<bool> PayMonthlySessionAsync(Guid id, decimal amountPaid, PaymentMethod paymentMethod, bool makeOwnerPayment)
    {
        // This runs before the try, so anything ApplyAuthHeader throws reaches the caller instead
        // of becoming false. GetExitPlateAsync and GetBlacklistAsync call it inside the try, where
        // such a failure becomes null or an empty list.
        ApplyAuthHeader();
        try
        {
            // makeOwnerPayment goes into IsPaid, while amountPaid and paymentMethod are passed
            // through unchanged.
            var request = new ExtendMonthlySessionRequest
            {
                AmountPaid = amountPaid,
                PaymentMethod = paymentMethod,
                IsPaid = makeOwnerPayment
            };
            var response = await _httpClient.PostAsJsonAsync($"sessions/{id}/extend", request, _jsonOptions);
            // Only the status code decides the result; the response body is never read.
            return response.IsSuccessStatusCode;
        }
        catch
        {
            return false;
        }
    }

    public async Task<List<BlacklistEntryDto>?> GetBlacklistAsync()
    {
        try
        {
            ApplyAuthHeader();
            var result = await _httpClient.GetFromJsonAsync<ApiResponse<IEnumerable<BlacklistEntryDto>>>(
                "blacklist", _jsonOptions);

            // A missing envelope or null Data gives null, the same as a failed request, so an
            // empty list means the server's blacklist is empty.
            return result?.Data?.ToList();
        }
        catch
        {
            return null;
        }
    }

    public async Task<List<ParkingSession>> GetRecentSessionsAsync(int count = 50)
    {
        // ApplyAuthHeader sits outside the try here, as in the remaining methods, so its failures
        // reach the caller.
        ApplyAuthHeader();
        try
        {
            // count is an int, so it can go into the query without escaping.
            var result = await _httpClient.GetFromJsonAsync<ApiResponse<IEnumerable<ParkingSessionDto>>>(
                $"sessions/recent?count={count}", _jsonOptions);

            // Unlike GetBlacklistAsync, a null Data becomes an empty list. Callers cannot tell "no
            // sessions" from a bad envelope.
            var dtos = result?.Data?.ToList() ?? new List<ParkingSessionDto>();

            // Each DTO is converted by ToParkingSession, and ToList materializes the result before
            // the try ends.
            return dtos.Select(ToParkingSession).ToList();
        }
        catch
        {
            return new List<ParkingSession>();
        }
    }

    public async Task<List<AuditLog>> GetAuditLogsByDateRangeAsync(DateTime startDate, DateTime endDate)
    {
        ApplyAuthHeader();
        try
        {
            // The "o" round-trip format can contain ':' and a '+' offset. Unescaped, a '+' in a
            // query string can be read as a space.
            var start = Uri.EscapeDataString(startDate.ToString("o"));
            var end = Uri.EscapeDataString(endDate.ToString("o"));
            var result = await _httpClient.GetFromJsonAsync<ApiResponse<IEnumerable<AuditLogDto>>>(
                $"audit-logs/by-date-range?start={start}&end={end}", _jsonOptions);

            var dtos = result?.Data?.ToList() ?? new List<AuditLogDto>();

            // TenantId comes from this service, not from the DTO. The DTO's EntityId lands in
            // SpotId, and a null Changes becomes an empty string.
            return dtos.Select(dto => new AuditLog
            {
                Id = dto.Id,
                TenantId = TenantId,
                Time = dto.CreatedAt.FromApiUtc(),
                UserId = dto.UserId,
                User = dto.UserName,
                Action = dto.Action,
                EntityName = dto.EntityName,
                SpotId = dto.EntityId,
                PrimaryKey = dto.PrimaryKey,
                Details = dto.Changes ?? string.Empty,
                ChangesJson = dto.ChangesJson
            }).ToList();
        }
        catch
        {
            return new List<AuditLog>();
        }
    }

    public async Task<List<AuditLog>> GetRecentAuditLogsAsync(int count = 500)
    {
        ApplyAuthHeader();
        try
        {
            var result = await _httpClient.GetFromJsonAsync<ApiResponse<IEnumerable<AuditLogDto>>>(
                $"audit-logs/recent?count={count}", _jsonOptions);

            var dtos = result?.Data?.ToList() ?? new List<AuditLogDto>();

            // Same mapping as the date-range query. A change to one should be made in both.
            return dtos.Select(dto => new AuditLog
            {
                Id = dto.Id,
                TenantId = TenantId,
                Time = dto.CreatedAt.FromApiUtc(),
                UserId = dto.UserId,
                User = dto.UserName,
                Action = dto.Action,
                EntityName = dto.EntityName,
                SpotId = dto.EntityId,
                PrimaryKey = dto.PrimaryKey,
                Details = dto.Changes ?? string.Empty,
                ChangesJson = dto.ChangesJson
            }).ToList();
        }
        catch
        {
            return new List<AuditLog>();
        }
    }

    /// <summary>
    /// Gets the EntryTime for a ticket's session by ticket number.
    /// Returns null if the session is not found.
    /// </summary>
    public async Task<DateTime?> GetSessionEntryTimeByTicketNumberAsync(string ticketNumber)
    {
        ApplyAuthHeader();
        try
        {
            // Escaping keeps a ticket number containing '/' or '?' within a single path segment.
            // GetFromJsonAsync throws on a non-success status such as 404, so an unknown ticket
            // ends in the catch and returns null.
            var result = await _httpClient.GetFromJsonAsync<ApiResponse<IssuedTicketDto>>(
                $"issued-tickets/by-number/{Uri.EscapeDataString(ticketNumber)}", _jsonOptions);
            return result?.Data?.EntryTime;
        }
        catch
        {
            return null;
        }
    }

    public async Task<List<RecycleBinTenantDto>> GetRecycleBinAsync()
    {
        ApplyAuthHeader();
        try
        {
            var result = await _httpClient.GetFromJsonAsync<ApiResponse<List<RecycleBinTenantDto>>>(
                "admin/tenants/recycle-bin", _jsonOptions);
            // The envelope already holds a List, so Data is returned directly without copying.
            // Only a null Data is replaced with an empty list.
            return result?.Data ?? new List<RecycleBinTenantDto>();
        }
        catch
        {
            return new List<RecycleBinTenantDto>();
        }
    }
}
