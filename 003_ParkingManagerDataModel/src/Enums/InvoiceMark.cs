/*
 * Invoice marks with explicit numbers; an unset mark equals None (0).
 */
namespace ParkingManager.DataModel.Enums;

public enum InvoiceMark
{
    None = 0,
    Original = 1,
    Copy = 2,
    Paid = 3,
    Unpaid = 4
}
