namespace ParkingManager.LocalDb.Entities;

public class LocalReleasedSpot
{
}
