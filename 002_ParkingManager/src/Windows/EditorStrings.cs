namespace ParkingManager.Windows;

/// <summary>
/// Tool keys of the layout editor: the Tag of each mode button and the cases of its canvas click.
/// The default placement mode (<see cref="ShapeType.Spot"/>) is the standard-spot tool.
/// </summary>
internal static class StrTypes
{
    public const string s = nameof(s);
    public const string b = nameof(ShapeType.Spot);
    public const string l = nameof(l);
    public const string u = nameof(u);
    public const string c = nameof(c);
    public const string d = nameof(d);
    public const string f = nameof(f);
    public const string e = nameof(e);
    public const string n = nameof(n);
    public const string r = nameof(r);
    public const string o = nameof(o);
    public const string t = nameof(t);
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
        public const string MenuEditStartSelectableText = "Uređuje se:";
        public const string EditLaneCountText = "Dodan sprat";
        public const string EditSelectModeText = "Alat:";
    }
}
