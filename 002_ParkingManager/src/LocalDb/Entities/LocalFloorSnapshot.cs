namespace ParkingManager.LocalDb.Entities;

public class LocalFloorSnapshot
{
}
