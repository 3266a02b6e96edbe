/*
 * Plain settable data for one circular layout, with no checks of its own. A new instance holds
 * zeros, false flags and empty prefixes, apart from StartNumber.
 */
using ParkingManager.DataModel.Enums;

namespace ParkingManager.Windows;

/// <summary>What CircularLayoutDialog hands to the layout editor: centre, radii, counts and numbering of a circular layout.</summary>
public class CircularLayoutParams
{
    public double CenterX { get; set; }
    public double CenterY { get; set; }
    public double SpiralRadius { get; set; }
    public double InnerDepth { get; set; }
    public double RowGap { get; set; }
    public double OuterDepth { get; set; }
    public int InnerCount { get; set; }
    public int OuterCount { get; set; }
    public string InnerPrefix { get; set; } = string.Empty;
    public string OuterPrefix { get; set; } = string.Empty;
    public SpotType SpotType { get; set; }
    public double InnerStartAngle { get; set; }
    public double OuterStartAngle { get; set; }
    public bool FlipTopSpots { get; set; }
    public bool UsePrefix { get; set; }
    public bool OuterFirst { get; set; }
    public bool ClockWise { get; set; }
    /// <summary>
    /// Defaults to 1 rather than 0, so numbering from this value begins at 1 unless it is changed.
    /// </summary>
    public int StartNumber { get; set; } = 1;
}
