/*
 * Supplies the current tenant's Guid as a nullable value.
 */
namespace ParkingManager.DataModel.Interfaces
{
    public interface ITenantProvider
    {
        Guid? GetCurrentTenantId();
    }
}
