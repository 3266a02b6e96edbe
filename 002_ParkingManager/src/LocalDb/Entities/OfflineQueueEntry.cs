namespace ParkingManager.LocalDb.Entities;

public class OfflineQueueEntry
{
}
