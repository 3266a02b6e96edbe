namespace ParkingManager.LocalDb.Entities;

public class LocalBlacklistEntry
{
}
