namespace ParkingManager.LocalDb.Entities;

public class LocalCompletedSession
{
}
