using ParkingManager.DataModel.Entities;

namespace ParkingManager.DataModel.Interfaces;

/// <summary>
/// Refresh tokens are stored by hash. Delete removes a token at once, with no date check.
/// </summary>
public interface IRefreshTokenRepository
{
    Task<RefreshToken?> GetByHashAsync(string tokenHash, CancellationToken ct = default);
    Task AddAsync(RefreshToken token, CancellationToken ct = default);
    /// <summary>
    /// Delete only marks the token; it is removed on the next save of the unit of work.
    /// </summary>
    void Delete(RefreshToken token);

    /// <summary>Revoke all refresh tokens for a user (logout from all devices).</summary>
    Task RevokeAllForUserAsync(Guid userId, CancellationToken ct = default);

    /// <summary>Remove expired and revoked tokens older than now.</summary>
    Task DeleteExpiredAsync(CancellationToken ct = default);

    /// <summary>List-page cleanup: revoked + grace-period-elapsed tokens.</summary>
    Task<int> DeleteOlderThanAsync(int daysOlderThan, CancellationToken ct = default);
}
