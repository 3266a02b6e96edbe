/*
 * Fetches the current tenant's data from the cloud API through the shared `_httpClient`, calling
 * `ApplyAuthHeader` before each request. Every method catches all exceptions and returns an empty
 * list, null or a cached value instead, so callers cannot tell a failed request from an empty
 * result. Pricing rules are the only data mapped into a local model and saved to `LocalAppConfig`,
 * which also serves as their fallback when the cloud gives nothing. The invoice PDF is read as raw
 * bytes rather than through the JSON wrapper.
 */
using System.Net.Http;
using ParkingManagement.Shared;
using ParkingManagement.Shared.DTOs;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using ParkingManager.DataModel.Enums;
using ParkingManager.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ParkingManagement.Shared.Responses;
using System.Net.Http.Json;

namespace ParkingManager.Services
{
    public sealed partial class ApiService
    {
        /// <summary>
        /// Вземете сесиите за паркиране за избрания период от облака.
        /// </summary>
        public async Task<List<ParkingSessionDto>> GetActiveSessionsAsync(DateTime from, DateTime to)
        {
            ApplyAuthHeader();
            try
            {
                // Both bounds are converted to UTC and written in the round-trip "o" format. They
                // are escaped because that format contains colons, which would otherwise appear
                // unencoded in the query string.
                var fromText = Uri.EscapeDataString(from.ToUniversalTime().ToString("o"));
                var toText = Uri.EscapeDataString(to.ToUniversalTime().ToString("o"));
                var response = await _httpClient.GetFromJsonAsync<ApiResponse<IEnumerable<ParkingSessionDto>>>(
                    $"{ApiRoutes.ParkingSessions}?from={fromText}&to={toText}", _jsonOptions);
                // A null wrapper or null `Data` gives an empty list, the same result as a period
                // with no sessions.
                return response?.Data?.ToList() ?? new();
            }
            catch
            {
                // `GetFromJsonAsync` throws on a non-success status code, so HTTP errors end up
                // here along with network and JSON errors.
                return new();
            }
        }

        /// <summary>
        /// Вземете всички потребители (клиенти) от облака.
        /// </summary>
        public async Task<List<CustomerDto>> GetUsersAsync()
        {
            try
            {
                // Here the header setup is inside the try block, so an exception from
                // `ApplyAuthHeader` is also turned into an empty list. In `GetActiveSessionsAsync`
                // that exception would propagate instead.
                ApplyAuthHeader();
                var response = await _httpClient.GetFromJsonAsync<ApiResponse<IEnumerable<CustomerDto>>>(ApiRoutes.Customers, _jsonOptions);
                return response?.Data?.ToList() ?? new();
            }
            catch { return new(); }
        }

        /// <summary>
        /// Вземете етажите на паркинга от облака.
        /// </summary>
        public async Task<List<ParkingFloorDto>?> GetFloorsAsync()
        {
            ApplyAuthHeader();
            try
            {
                var response = await _httpClient.GetFromJsonAsync<ApiResponse<List<ParkingFloorDto>>>(ApiRoutes.ParkingFloors, _jsonOptions);
                // Although the return type is nullable, this path and the catch both return an
                // empty list and never null.
                return response?.Data ?? new();
            }
            catch
            {
                return new();
            }
        }

        [Obsolete("Use GetFloorsAsync() instead.")]
        public async Task<List<ParkingFloor>?> GetAllFloorsAsync()
        {
            ApplyAuthHeader();
            try
            {
                var response = await _httpClient.GetFromJsonAsync<ApiResponse<List<ParkingFloorDto>>>(ApiRoutes.ParkingFloors, _jsonOptions);
                // Unlike `GetFloorsAsync`, this also requires the wrapper's `Success` flag to be
                // true. It converts each DTO through `MapFloor` and signals any failure with null
                // rather than an empty list.
                if (response?.Success == true && response.Data != null)
                    return response.Data.Select(MapFloor).ToList();
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Вземете паркинг местата от облака.
        /// </summary>
        public async Task<List<ParkingSpotDto>> GetSpotsAsync()
        {
            ApplyAuthHeader();
            try
            {
                var response = await _httpClient.GetFromJsonAsync<ApiResponse<List<ParkingSpotDto>>>(ApiRoutes.Spots, _jsonOptions);
                return response?.Data ?? new();
            }
            catch
            {
                return new();
            }
        }

        /// <summary>
        /// Извлича правилата за ценообразуване за настоящия наемател от облачния сървър.
        /// Запазено в локалния кеш за офлайн достъп.
        /// </summary>
        public async Task<PricingRule?> GetPricingRulesAsync()
        {
            ApplyAuthHeader();
            try
            {
                var response = await _httpClient.GetFromJsonAsync<ApiResponse<PricingRuleDto>>(ApiRoutes.CurrentPricingRule, _jsonOptions);
                var dto = response?.Data;
                
                // When the cloud returns no rule, the last cached rule is returned. That value is
                // null if nothing has been cached yet.
                if (dto == null) return LocalAppConfig.Instance.PricingCache; // Use cache if cloud fails

                // Copies every DTO field one-to-one, with no defaults or conversions.
                var rule = new PricingRule
                {
                    HourlyRate = dto.HourlyRate,
                    DailyRate = dto.DailyRate,
                    MonthlyRate = dto.MonthlyRate,
                    VipMultiplier = dto.VipMultiplier,
                    EvMultiplier = dto.EvMultiplier,
                    LargeMultiplier = dto.LargeMultiplier,
                    CamperMultiplier = dto.CamperMultiplier,
                    PeakHourStart = dto.PeakHourStart,
                    PeakHourEnd = dto.PeakHourEnd,
                    PeakMultiplier = dto.PeakMultiplier,
                    LoyaltyPointsPerHour = dto.LoyaltyPointsPerHour
                };

                // Update local cache
                LocalAppConfig.Instance.PricingCache = rule;
                // The cache is only written after a successful fetch, so a failed call never
                // overwrites a good cached rule.
                LocalAppConfig.Instance.Save();
                
                return rule;
            }
            catch
            {
                // Any exception, including one thrown by `Save` after the cache was updated,
                // returns whatever rule is currently in the cache.
                return LocalAppConfig.Instance.PricingCache;
            }
        }

        /// <summary>
        /// Take invoices (Fetch Bulk)
        /// </summary>
        public async Task<List<InvoiceDto>> GetInvoicesAsync()
        {
            try
            {
                ApplyAuthHeader();
                var tenantId = SessionContext.Current.TenantId;
                // Without a tenant in the session, no request is sent and an empty list is
                // returned.
                if (tenantId == null) return new();
                // The enum is interpolated by its name, and the `direction` filter limits results
                // to invoices that the tenant issued to customers.
                var response = await _httpClient.GetFromJsonAsync<ApiResponse<IEnumerable<InvoiceDto>>>(
                    $"{ApiRoutes.Invoices}?tenantId={tenantId}&direction={InvoiceDirection.TenantToCustomer}", _jsonOptions);
                return response?.Data?.ToList() ?? new();
            }
            catch { return new(); }
        }

        /// <summary>
        /// Download invoice PDF
        /// </summary>
        public async Task<byte[]?> GetInvoicePdfAsync(Guid id)
        {
            try
            {
                ApplyAuthHeader();
                // `GetAsync` does not throw on error status codes, so the status is checked
                // explicitly and a non-success response gives null.
                var response = await _httpClient.GetAsync($"{ApiRoutes.Invoices}/{id}/pdf");
                return response.IsSuccessStatusCode ? await response.Content.ReadAsByteArrayAsync() : null;
            }
            catch { return null; }
        }

        /// <summary>
        /// Вземете профила на настоящия наемател.
        /// </summary>
        public async Task<TenantProfileDto?> GetProfileAsync()
        {
            try
            {
                ApplyAuthHeader();
                // No `_jsonOptions` are passed here, so the library's default web serializer
                // settings apply instead of the shared options.
                var response = await _httpClient.GetFromJsonAsync<ApiResponse<TenantProfileDto>>(ApiRoutes.Profile);
                return response?.Data;
            }
            catch { return null; }
        }
    }
}
