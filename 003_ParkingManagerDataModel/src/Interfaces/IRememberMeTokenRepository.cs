/*
 * Remember-me token store outside the generic repository: add, look up by hash, delete one or all
 * of a user's tokens, and purge expired ones.
 */
using ParkingManager.DataModel.Entities;

namespace ParkingManager.DataModel.Interfaces;

public interface IRememberMeTokenRepository
{
    Task<RememberMeToken?> GetByHashAsync(string tokenHash, CancellationToken ct = default);
    Task AddAsync(RememberMeToken token, CancellationToken ct = default);
    void Delete(RememberMeToken token);
    Task DeleteAllForUserAsync(Guid userId, CancellationToken ct = default);
    Task DeleteExpiredAsync(CancellationToken ct = default);
}
