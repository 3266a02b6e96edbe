namespace ParkingManager.LocalDb.Entities;

public class LocalDailyRevenue
{
}
