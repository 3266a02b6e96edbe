namespace ParkingManager.DataModel.Enums;

/// <summary>Parts of a ramp tile on the section map.</summary>
public enum TilePartType
{
    ArrowStep
}
