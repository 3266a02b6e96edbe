/*
 * Spot categories numbered implicitly from Standard = 0 through Electric = 15; adding a member
 * anywhere but the end shifts later values.
 */
namespace ParkingManager.DataModel.Enums
{
    public enum SpotType
    {
        Standard,
        VIP,
        EV,
        Disabled,
        Large,
        Camper,
        Motorcycle,
        Compact,
        Monthly,
        Reserved,
        Company,
        Family,
        Unknown,
        Wide,
        Oversized,
        Electric
    }
}
