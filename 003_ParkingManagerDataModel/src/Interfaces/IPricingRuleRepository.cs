using ParkingManager.DataModel.Entities;

namespace ParkingManager.DataModel.Interfaces
{
    /// <summary>
    /// Pricing rules per tenant; a tenant may have no default rule.
    /// </summary>
    public interface IPricingRuleRepository : IRepository<PricingRule>
    {
        /// <summary>Returns the default pricing rule for a tenant, or null if none exists.</summary>
        Task<PricingRule?> GetDefaultRuleAsync(Guid tenantId, CancellationToken ct = default);
    }
}
