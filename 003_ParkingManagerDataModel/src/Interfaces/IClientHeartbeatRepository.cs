/*
 * Heartbeat store keyed by tenant and separate from the generic repository: UpsertAsync records a
 * tenant's client version, and the getters read one tenant's record or all of them.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ParkingManager.DataModel.Entities;

namespace ParkingManager.DataModel.Interfaces;

public interface IClientHeartbeatRepository
{
    Task UpsertAsync(Guid tenantId, string clientVersion, CancellationToken ct = default);
    Task<ClientHeartbeat?> GetByTenantAsync(Guid tenantId, CancellationToken ct = default);
    Task<IEnumerable<ClientHeartbeat>> GetAllAsync(CancellationToken ct = default);
}
