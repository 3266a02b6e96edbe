// Stand-in for the QuestPDF members this project calls, drawing through PDFsharp (not QuestPDF's code).
// A small layout engine: each element measures itself for a width, draws into a rectangle,
// and (columns and paddings) can split at item boundaries so content goes on over pages.
using System.Globalization;
using System.Text.RegularExpressions;
using PdfSharp.Drawing;
using QuestPDF.Infrastructure;

namespace QuestPDF.Layout;

internal sealed class DrawContext(XGraphics graphics, TextStyle style, int page, int total)
{
    public XGraphics G { get; } = graphics;
    public TextStyle Style { get; } = style;
    public int Page { get; set; } = page;
    public int Total { get; } = total;
}

internal static class Paint
{
    /// <summary>"#RRGGBB" or "#AARRGGBB"; anything else gives null.</summary>
    public static XColor? Parse(string? text)
    {
        var s = text?.Trim() ?? "";
        if (!s.StartsWith('#') || (s.Length != 7 && s.Length != 9)
            || !uint.TryParse(s[1..], NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out var v))
            return null;
        if (s.Length == 7) v |= 0xFF000000;
        return XColor.FromArgb((int)(v >> 24), (int)(v >> 16 & 0xFF), (int)(v >> 8 & 0xFF), (int)(v & 0xFF));
    }
}

internal abstract class Element
{
    public abstract XSize Measure(DrawContext c, double width);
    public abstract void Draw(DrawContext c, XRect r);

    /// <summary>The part that fits in <paramref name="height"/> and the rest; with force, something is always taken.</summary>
    public virtual (Element? Fit, Element? Remainder) Split(DrawContext c, double width, double height, bool force) =>
        force || Measure(c, width).Height <= height + 0.01 ? (this, null) : (null, this);
}

/// <summary>A slot holding at most one child; wrappers derive from it.</summary>
internal class Container : Element, IContainer
{
    public Element? Child { get; set; }

    public override XSize Measure(DrawContext c, double width) => Child?.Measure(c, width) ?? new XSize(0, 0);
    public override void Draw(DrawContext c, XRect r) => Child?.Draw(c, r);
    /// <summary>A plain slot passes the split to its child; other wrappers go whole to one page.</summary>
    public override (Element? Fit, Element? Remainder) Split(DrawContext c, double width, double height, bool force)
    {
        if (Child == null || Measure(c, width).Height <= height + 0.01) return (this, null);
        return GetType() == typeof(Container) ? Child.Split(c, width, height, force) : base.Split(c, width, height, force);
    }
}

internal sealed class PaddingElement(double left, double top, double right, double bottom) : Container
{
    public override XSize Measure(DrawContext c, double width)
    {
        var s = base.Measure(c, Math.Max(0, width - left - right));
        return new XSize(s.Width + left + right, s.Height + top + bottom);
    }

    public override void Draw(DrawContext c, XRect r) =>
        base.Draw(c, new XRect(r.X + left, r.Y + top, Math.Max(0, r.Width - left - right), Math.Max(0, r.Height - top - bottom)));

    public override (Element? Fit, Element? Remainder) Split(DrawContext c, double width, double height, bool force)
    {
        if (Child == null || Measure(c, width).Height <= height + 0.01) return (this, null);
        var (fit, rest) = Child.Split(c, Math.Max(0, width - left - right), height - top - bottom, force);
        return (Wrap(fit), Wrap(rest));
    }

    private PaddingElement? Wrap(Element? child) => child == null ? null : new(left, top, right, bottom) { Child = child };
}

internal sealed class BackgroundElement : Container
{
    public string? Color { get; set; }

    public override void Draw(DrawContext c, XRect r)
    {
        if (Paint.Parse(Color) is { } color) c.G.DrawRectangle(new XSolidBrush(color), r);
        base.Draw(c, r);
    }
}

internal sealed class BorderElement : Container
{
    public double Width { get; set; }
    public string? Color { get; set; }

    public override void Draw(DrawContext c, XRect r)
    {
        base.Draw(c, r);
        c.G.DrawRectangle(new XPen(Paint.Parse(Color) ?? XColors.Black, Width), r);
    }
}

internal sealed class AlignElement : Container
{
    public bool Horizontal { get; set; }

    public override void Draw(DrawContext c, XRect r)
    {
        if (Child == null) return;
        var s = Child.Measure(c, r.Width);
        Child.Draw(c, Horizontal
            ? new XRect(r.X + (r.Width - s.Width) / 2, r.Y, s.Width, r.Height)
            : new XRect(r.X, r.Y + (r.Height - s.Height) / 2, r.Width, s.Height));
    }
}

internal sealed class HeightElement : Container
{
    public double Value { get; set; }

    public override XSize Measure(DrawContext c, double width) => new(base.Measure(c, width).Width, Value);
    public override void Draw(DrawContext c, XRect r) => base.Draw(c, new XRect(r.X, r.Y, r.Width, Value));
}

internal sealed class MaxWidthElement : Container
{
    public double Value { get; set; }

    public override XSize Measure(DrawContext c, double width)
    {
        var s = base.Measure(c, Math.Min(width, Value));
        return new XSize(Math.Min(s.Width, Value), s.Height);
    }

    public override void Draw(DrawContext c, XRect r) => base.Draw(c, new XRect(r.X, r.Y, Math.Min(r.Width, Value), r.Height));
}

internal sealed class LineElement : Element
{
    public double Thickness { get; set; }
    public string? Color { get; set; }

    public override XSize Measure(DrawContext c, double width) => new(width, Thickness);

    public override void Draw(DrawContext c, XRect r) =>
        c.G.DrawLine(new XPen(Paint.Parse(Color) ?? XColors.Black, Thickness), r.X, r.Y + Thickness / 2, r.Right, r.Y + Thickness / 2);
}

/// <summary>Items stacked top to bottom; splits between items when the page is full.</summary>
internal sealed class ColumnElement : Element
{
    public double Spacing { get; set; }
    public List<Element> Items { get; } = new();

    public override XSize Measure(DrawContext c, double width)
    {
        var sizes = Items.Select(i => i.Measure(c, width)).ToList();
        return new XSize(sizes.Count == 0 ? 0 : sizes.Max(s => s.Width),
            sizes.Sum(s => s.Height) + Spacing * Math.Max(0, sizes.Count - 1));
    }

    public override void Draw(DrawContext c, XRect r)
    {
        double y = r.Y;
        foreach (var item in Items)
        {
            double h = item.Measure(c, r.Width).Height;
            item.Draw(c, new XRect(r.X, y, r.Width, h));
            y += h + Spacing;
        }
    }

    public override (Element? Fit, Element? Remainder) Split(DrawContext c, double width, double height, bool force)
    {
        var fit = new ColumnElement { Spacing = Spacing };
        double used = 0;
        for (int i = 0; i < Items.Count; i++)
        {
            double gap = fit.Items.Count > 0 ? Spacing : 0;
            double h = Items[i].Measure(c, width).Height;
            if (used + gap + h <= height + 0.01)
            {
                fit.Items.Add(Items[i]);
                used += gap + h;
                continue;
            }
            var (part, partRest) = Items[i].Split(c, width, height - used - gap, force && fit.Items.Count == 0);
            if (part != null) fit.Items.Add(part);
            var rest = new ColumnElement { Spacing = Spacing };
            if (partRest != null) rest.Items.Add(partRest);
            rest.Items.AddRange(Items.Skip(i + 1));
            return (fit.Items.Count > 0 ? fit : null, rest.Items.Count > 0 ? rest : null);
        }
        return (this, null);
    }
}

/// <summary>Items side by side: constant items take their width, relative items share the rest.</summary>
internal sealed class RowElement : Element
{
    public List<(Container Item, double Constant, double Relative)> Items { get; } = new();

    private double[] Widths(double width)
    {
        double constant = Items.Sum(i => i.Constant), relative = Items.Sum(i => i.Relative);
        double free = Math.Max(0, width - constant);
        return Items.Select(i => i.Relative > 0 ? free * i.Relative / relative : i.Constant).ToArray();
    }

    public override XSize Measure(DrawContext c, double width)
    {
        var widths = Widths(width);
        double height = Items.Select((i, k) => i.Item.Measure(c, widths[k]).Height).DefaultIfEmpty(0).Max();
        return new XSize(Items.Any(i => i.Relative > 0) ? width : widths.Sum(), height);
    }

    public override void Draw(DrawContext c, XRect r)
    {
        var widths = Widths(r.Width);
        double x = r.X;
        for (int k = 0; k < Items.Count; k++)
        {
            Items[k].Item.Draw(c, new XRect(x, r.Y, widths[k], r.Height));
            x += widths[k];
        }
    }
}

internal enum SpanKind { Text, PageNumber, TotalPages }

internal sealed class TextSpan
{
    public string Text { get; init; } = "";
    public SpanKind Kind { get; init; }
    public TextStyle Style { get; set; } = new();
}

/// <summary>Spans wrapped word by word to the width, measured with XGraphics.MeasureString.</summary>
internal sealed class TextElement : Element
{
    private sealed record Run(string Text, XFont Font, XColor Color, double X);
    private sealed class Line { public List<Run> Runs { get; } = new(); public double Width, Visible, Height; }

    public List<TextSpan> Spans { get; } = new();

    private List<Line> Layout(DrawContext c, double maxWidth)
    {
        var lines = new List<Line> { new() };
        foreach (var span in Spans)
        {
            var style = span.Style.Over(c.Style);
            var font = new XFont(style.Family ?? "Arial", style.Size ?? 12, style.IsBold == true ? XFontStyleEx.Bold : XFontStyleEx.Regular);
            var color = Paint.Parse(style.Color) ?? XColors.Black;
            string text = span.Kind switch
            {
                SpanKind.PageNumber => c.Page.ToString(CultureInfo.InvariantCulture),
                SpanKind.TotalPages => c.Total.ToString(CultureInfo.InvariantCulture),
                _ => span.Text,
            };
            var paragraphs = text.Replace("\r", "").Split('\n');
            for (int p = 0; p < paragraphs.Length; p++)
            {
                if (p > 0) lines.Add(new Line());
                foreach (Match word in Regex.Matches(paragraphs[p], @"\S*\s*"))
                {
                    if (word.Length == 0) continue;
                    var line = lines[^1];
                    double visible = c.G.MeasureString(word.Value.TrimEnd(), font).Width;
                    if (line.Runs.Count > 0 && line.Width + visible > maxWidth)
                        lines.Add(line = new Line());
                    line.Runs.Add(new Run(word.Value, font, color, line.Width));
                    line.Height = Math.Max(line.Height, font.GetHeight());
                    line.Visible = line.Width + visible;
                    line.Width += c.G.MeasureString(word.Value, font).Width;
                }
                lines[^1].Height = Math.Max(lines[^1].Height, font.GetHeight());
            }
        }
        return lines;
    }

    /// <summary>
    /// TextElement keeps the default Split in this stub, so a block of text always goes whole to
    /// one page. QuestPDF breaks text between lines and carries the remaining lines to the next
    /// page.
    /// </summary>
    public override XSize Measure(DrawContext c, double width)
    {
        var lines = Layout(c, width);
        return new XSize(lines.Max(l => l.Visible), lines.Sum(l => l.Height));
    }

    public override void Draw(DrawContext c, XRect r)
    {
        double y = r.Y;
        foreach (var line in Layout(c, r.Width))
        {
            foreach (var run in line.Runs)
                c.G.DrawString(run.Text, run.Font, new XSolidBrush(run.Color), r.X + run.X, y, XStringFormats.TopLeft);
            y += line.Height;
        }
    }
}
