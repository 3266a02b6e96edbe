namespace ParkingManager.Windows;

/// <summary>
/// Tool keys of the layout editor: the Tag of each mode button and the cases of its canvas click.
/// The default placement mode (<see cref="ShapeType.Spot"/>) is the standard-spot tool.
/// </summary>
internal static class ToolKeys
{
    public const string Select = "s";
    public const string Spot = nameof(ShapeType.Spot);
    public const string DisabledSpot = "l";
    public const string VipSpot = "u";
    public const string VipSpot2 = "c";
    public const string DisabledSpot2 = "d";
    public const string EvSpot = "f";
    public const string RemoveEntrance = "e";
    public const string Area = "n";
    public const string Rectangle = "r";
    public const string Ellipse = "o";
    public const string Line = "t";
}

/// <summary>Placement mode of the layout editor.</summary>
internal enum ShapeType { Spot }

/// <summary>Marks of the section split; their names are stored as the shape type.</summary>
internal enum SubShapeType { Area, Section }

internal static class ShapeTypeExtensions
{
    /// <summary>The text stored in a shape's type field: the member's name.</summary>
    public static string ToDbString(this Enum value) => value.ToString();
}

/// <summary>Resource keys of the editor's dialog brushes (read by name from the application resources).</summary>
internal static class DesignTokens
{
    public const string BgSecondary = "#1A1A2E";
    public const string BgTertiary = "#0F3460";
    public const string BorderLight = "#1E3C72";
}

/// <summary>Status texts of the editor's undo.</summary>
internal static class UiStrings
{
    public static string NothingToUndo() => "Nema ništa za poništiti.";
    public static string UndoPrefix() => "Poništeno pomjeranje mjesta ";
    public static string UndoPositionPrefix() => " na (";
    public static string CoordinateFormat() => "0";
    public static string CoordinateSeparator() => ", ";
    public static string UndoSuffix() => ")";
}

/// <summary>Texts of the editor's floor and mode hints.</summary>
internal static class LangRes
{
    internal static class Strings
    {
        public const string EditingFloorText = "Uređuje se:";
        public const string FloorAddedText = "Dodan sprat";
        public const string ToolText = "Alat:";
    }
}
