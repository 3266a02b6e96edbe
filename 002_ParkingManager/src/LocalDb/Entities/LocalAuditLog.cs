namespace ParkingManager.LocalDb.Entities;

public class LocalAuditLog
{
}
