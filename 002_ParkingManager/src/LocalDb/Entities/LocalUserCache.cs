namespace ParkingManager.LocalDb.Entities;

public class LocalUserCache
{
}
