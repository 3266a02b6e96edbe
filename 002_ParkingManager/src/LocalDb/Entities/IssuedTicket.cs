namespace ParkingManager.LocalDb.Entities;

public class IssuedTicket
{
}
