/*
 * Names ten report kinds, grouped by time period, floor, shift, range, statistics, heatmap or
 * finance.
 */
namespace ParkingManager.Windows
{
    public enum ReportType
    {
        Daily,
        Weekly,
        Monthly,
        Yearly,
        ByFloor,
        Statistics,
        Heatmap,
        Finance,
        ByShift,
        ByRange
    }
}
