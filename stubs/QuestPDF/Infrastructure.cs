// Stand-in for the QuestPDF members this project calls, drawing through PDFsharp (not QuestPDF's code).
using QuestPDF.Fluent;

namespace QuestPDF.Infrastructure;

public enum LicenseType { Community, Professional }

public enum Unit { Point, Millimetre }

/// <summary>A slot that takes exactly one element; the fluent methods are in QuestPDF.Fluent.</summary>
public interface IContainer { }

public interface IDocumentContainer
{
    void Page(Action<PageDescriptor> handler);
}

/// <summary>A text style; unset values fall back to the page default, then to 12 pt black regular.</summary>
public sealed record TextStyle
{
    internal float? Size { get; init; }
    internal string? Family { get; init; }
    internal bool? IsBold { get; init; }
    internal string? Color { get; init; }

    internal TextStyle() { }

    public TextStyle FontSize(float value) => this with { Size = value };
    public TextStyle FontFamily(string value) => this with { Family = value };

    /// <summary>This style with the unset values taken from <paramref name="parent"/>.</summary>
    internal TextStyle Over(TextStyle parent) => new()
    {
        Size = Size ?? parent.Size,
        Family = Family ?? parent.Family,
        IsBold = IsBold ?? parent.IsBold,
        Color = Color ?? parent.Color,
    };
}

internal static class UnitExtensions
{
    public static double ToPoints(this Unit unit, float value) => unit == Unit.Millimetre ? value * 72.0 / 25.4 : value;
}
