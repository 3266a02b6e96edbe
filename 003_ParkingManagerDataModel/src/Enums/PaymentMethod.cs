/*
 * Payment methods numbered implicitly from Cash = 0, so inserting a member renumbers later ones.
 */
namespace ParkingManager.DataModel.Enums
{
    public enum PaymentMethod
    {
        Cash,
        Card,
        QRCode,
        Subscription,
        Voucher,
        Invoice,
        Transfer,
        Loyalty,
        Receipt,
        TekSeferlikPlaka,
        Free,
        None
    }
}
