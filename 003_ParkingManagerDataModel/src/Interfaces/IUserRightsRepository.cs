/*
 * Rights store keyed by the (userId, tenantId) pair: read or delete by that pair, upsert a whole
 * rights object.
 */
using ParkingManager.DataModel.Entities;

namespace ParkingManager.DataModel.Interfaces;

public interface IUserRightsRepository
{
    Task<UserRights?> GetAsync(Guid userId, Guid tenantId, CancellationToken ct = default);
    Task UpsertAsync(UserRights rights, CancellationToken ct = default);
    Task DeleteAsync(Guid userId, Guid tenantId, CancellationToken ct = default);
}
