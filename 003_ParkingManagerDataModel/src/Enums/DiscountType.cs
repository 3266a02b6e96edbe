namespace ParkingManager.DataModel.Enums
{
    /// <summary>
    /// Discount applied to a single invoice line. None means no discount.
    /// Percentage is computed against line NetTotal; Fixed is a flat RON amount.
    /// </summary>
    public enum DiscountType
    {
        /// <summary>
        /// Values are explicit, so reordering members does not change stored numbers.
        /// </summary>
        None = 0,
        Percent = 1,
        Fixed = 2
    }
}
