/*
 * Groups twenty-four repositories behind one disposable object with a single SaveChangesAsync, so
 * a caller can change entities through several repositories and then save them together. Most
 * repositories extend the generic IRepository, whose Update and Delete return void; the token,
 * heartbeat and rights stores define their own methods instead. The owner should dispose this
 * object when finished with it.
 */
namespace ParkingManager.DataModel.Interfaces
{
    public interface IUnitOfWork : IDisposable
    {
        IParkingSpotRepository ParkingSpots { get; }
        ISessionRepository Sessions { get; }
        IFloorRepository Floors { get; }
        IPricingRuleRepository PricingRules { get; }
        IUserRepository Users { get; }
        ITenantRepository Tenants { get; }
        IAuditLogRepository AuditLogs { get; }
        IUserRightsRepository UserRights { get; }
        IServiceRepository Services { get; }
        IInvoiceRepository Invoices { get; }
        IRememberMeTokenRepository RememberMeTokens { get; }
        ITenantSettingsRepository TenantSettings { get; }
        ITenantProfileRepository TenantProfiles { get; }
        IBlacklistRepository Blacklist { get; }
        IRefreshTokenRepository RefreshTokens { get; }
        IIssuedTicketRepository IssuedTickets { get; }
        ISystemSettingsRepository SystemSettings { get; }
        IPasswordResetTokenRepository PasswordResetTokens { get; }
        IUserApprovalTokenRepository UserApprovalTokens { get; }
        IClientHeartbeatRepository ClientHeartbeats { get; }
        IAndroidDeviceRepository AndroidDevices { get; }
        ICustomerRepository Customers { get; }
        ICustomerVehicleRepository CustomerVehicles { get; }
        IRecurringInvoiceItemRepository RecurringInvoiceItems { get; }
        /// <summary>
        /// The one save member for all repositories above, awaited and returning an int count;
        /// pending work from several repositories goes through this single call.
        /// </summary>
        Task<int> SaveChangesAsync(CancellationToken ct = default);
    }
}
