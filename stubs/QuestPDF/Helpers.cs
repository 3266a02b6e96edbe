// Stand-in for the QuestPDF members this project calls, drawing through PDFsharp (not QuestPDF's code).
namespace QuestPDF.Helpers;

/// <summary>A page size in points.</summary>
public sealed record PageSize(float Width, float Height)
{
    public PageSize Landscape() => new(Math.Max(Width, Height), Math.Min(Width, Height));
}

public static class PageSizes
{
    public static PageSize A4 => new(595.28f, 841.89f);
}

/// <summary>Colours as "#RRGGBB" text, the form every colour argument takes.</summary>
public static class Colors
{
    public const string White = "#FFFFFF";
    public const string Black = "#000000";

    public static class Grey
    {
        public const string Lighten2 = "#E0E0E0";
        public const string Medium = "#9E9E9E";
        public const string Darken1 = "#757575";
    }
}
