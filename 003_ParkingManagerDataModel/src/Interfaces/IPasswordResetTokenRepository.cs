/*
 * Password-reset token store outside the generic repository: add tokens, fetch a valid one by
 * hash, invalidate a user's tokens, and prune by age in days.
 */
using ParkingManager.DataModel.Entities;

namespace ParkingManager.DataModel.Interfaces;

public interface IPasswordResetTokenRepository
{
    Task<PasswordResetToken?> GetValidAsync(string tokenHash, CancellationToken ct = default);
    Task AddAsync(PasswordResetToken token, CancellationToken ct = default);
    Task InvalidateUserTokensAsync(Guid userId, CancellationToken ct = default);
    Task<int> DeleteOlderThanAsync(int daysOlderThan, CancellationToken ct = default);
}
