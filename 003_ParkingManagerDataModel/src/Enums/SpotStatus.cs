/*
 * Spot states numbered implicitly, with Free = 0 as the default value.
 */
namespace ParkingManager.DataModel.Enums
{
    public enum SpotStatus
    {
        Free,
        Occupied,
        Reserved,
        Maintenance,
        Cancelled,
        NAN
    }
}
