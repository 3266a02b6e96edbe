/*
 * Settings store whose GetAsync returns a non-nullable settings object.
 */
using ParkingManager.DataModel.Entities;

namespace ParkingManager.DataModel.Interfaces;

public interface ISystemSettingsRepository : IRepository<SystemSettings>
{
    Task<SystemSettings> GetAsync(CancellationToken ct = default);
}
