/*
 * Sends an edited pricing rule to the server as an update request. Only after a success status
 * does it store the same rule in the local config cache and save it. The result is a success flag
 * plus an error text: either the status code with part of the response body, or the exception
 * message if the call throws.
 */
using System.Net.Http.Json;
using lr;
using ParkingManagement.Shared.DTOs;
using ParkingManagement.Shared.Requests.Pricing;
using ParkingManager.Models;

namespace ParkingManager.Services;

public sealed partial class ApiService
{
    /// <summary>
    /// PUTs the pricing rule to the server.
    /// On success, also writes it to the local pricing cache in <see cref="LocalAppConfig"/>.
    /// </summary>
    public async Task<(bool Success, string? Error)> UpdatePricingRuleAsync(PricingRule rule)
    {
        // Called outside the try, so an exception here reaches the caller instead of becoming an
        // error tuple.
        ApplyAuthHeader();
        try
        {
            var response = await _http.PutAsJsonAsync(lr.sr.kK(), new UpdatePricingRuleRequest
            {
                Name = lr.sr.La(),
                HourlyRate = rule.HourlyRate,
                DailyRate = rule.DailyRate,
                MonthlyRate = rule.MonthlyRate,
                VipMultiplier = rule.VipMultiplier,
                EvMultiplier = rule.EvMultiplier,
                LargeMultiplier = rule.LargeMultiplier,
                CamperMultiplier = rule.CamperMultiplier,
                PeakHourStart = rule.PeakHourStart,
                PeakHourEnd = rule.PeakHourEnd,
                PeakMultiplier = rule.PeakMultiplier,
                LoyaltyPointsPerHour = rule.LoyaltyPointsPerHour
            }, _jsonOpts);

            if (response.IsSuccessStatusCode)
            {
                // Server saved successfully — mirror the same rule to local config.
                LocalAppConfig.Instance.PricingCache = rule;
                // If saving throws, the catch reports failure even though the server has already
                // accepted the rule.
                LocalAppConfig.Instance.Save();
                return (true, null);
            }

            var body = await response.Content.ReadAsStringAsync();
            // Math.Min keeps the slice in range: a 120-character body is kept whole, while a
            // 1000-character body is cut to 300.
            return (false, $"{lr.sr.LB()}{(int)response.StatusCode}{lr.sr.Cg()}{response.StatusCode}{lr.sr.Q()}{body[..Math.Min(300, body.Length)]}");
        }
        catch (Exception ex)
        {
            return (false, ex.Message);
        }
    }
}
