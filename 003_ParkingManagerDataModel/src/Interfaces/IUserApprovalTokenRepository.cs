/*
 * Approval token store shaped like the password-reset store: add, fetch a valid token by hash,
 * invalidate a user's tokens, prune by age.
 */
using ParkingManager.DataModel.Entities;

namespace ParkingManager.DataModel.Interfaces;

public interface IUserApprovalTokenRepository
{
    Task<UserApprovalToken?> GetValidAsync(string tokenHash, CancellationToken ct = default);
    Task AddAsync(UserApprovalToken token, CancellationToken ct = default);
    Task InvalidateUserTokensAsync(Guid userId, CancellationToken ct = default);
    Task<int> DeleteOlderThanAsync(int daysOlderThan, CancellationToken ct = default);
}
