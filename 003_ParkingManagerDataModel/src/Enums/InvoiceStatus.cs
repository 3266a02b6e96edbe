/*
 * Invoice states with fixed numbers; an unset status equals Unpaid (0).
 */
namespace ParkingManager.DataModel.Enums;

public enum InvoiceStatus
{
    Unpaid = 0,
    Processing = 1,
    Paid = 2,
    Cancelled = 3
}
