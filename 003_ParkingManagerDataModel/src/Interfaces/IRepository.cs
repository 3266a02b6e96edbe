/*
 * Generic access for BaseEntity types: Guid lookups, including one that ignores query filters,
 * plus list and add; Update and Delete return void.
 */
using ParkingManager.DataModel.Common;

namespace ParkingManager.DataModel.Interfaces
{
    public interface IRepository<T> where T : BaseEntity
    {
        Task<T?> GetByIdAsync(Guid id, CancellationToken ct = default);
        Task<T?> GetByIdIgnoringFiltersAsync(Guid id, CancellationToken ct = default);
        Task<IEnumerable<T>> GetAllAsync(CancellationToken ct = default);
        Task AddAsync(T entity, CancellationToken ct = default);
        void Update(T entity);
        void Delete(T entity);
    }
}
