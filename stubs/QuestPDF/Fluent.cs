// Stand-in for the QuestPDF members this project calls, drawing through PDFsharp (not QuestPDF's code).
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using QuestPDF.Layout;

namespace QuestPDF.Fluent;

public sealed class Document : IDocumentContainer
{
    private readonly List<PageDescriptor> _pages = new();

    private Document() { }

    public static Document Create(Action<IDocumentContainer> handler)
    {
        var document = new Document();
        handler(document);
        return document;
    }

    public void Page(Action<PageDescriptor> handler)
    {
        var page = new PageDescriptor();
        handler(page);
        _pages.Add(page);
    }

    /// <summary>Lays every page out, splitting overflowing content onto new pages, then saves the PDF.</summary>
    public void GeneratePdf(string filePath)
    {
        if (Settings.License == null) throw new InvalidOperationException("Set QuestPDF.Settings.License before generating a document.");
        SystemFontResolver.Install();
        using var measure = XGraphics.CreateMeasureContext(new XSize(2000, 2000), XGraphicsUnit.Point, XPageDirection.Downwards);
        var planned = _pages.SelectMany(p => p.Slices(measure).Select(slice => (Page: p, Slice: slice))).ToList();
        using var pdf = new PdfDocument();
        for (int i = 0; i < planned.Count; i++)
            planned[i].Page.DrawPage(pdf, planned[i].Slice, i + 1, planned.Count);
        pdf.Save(filePath);
    }
}

public sealed class PageDescriptor
{
    private PageSize _size = PageSizes.A4;
    private double _margin;
    private TextStyle _style = new();
    private readonly Container _header = new(), _content = new(), _footer = new();

    internal PageDescriptor() { }

    public void Size(PageSize size) => _size = size;
    public void Margin(float value) => _margin = value;
    public void DefaultTextStyle(Func<TextStyle, TextStyle> handler) => _style = handler(_style);
    public IContainer Header() => _header;
    public IContainer Content() => _content;
    public IContainer Footer() => _footer;

    private (double Width, double Header, double Footer, double Content) Frame(DrawContext c)
    {
        double width = _size.Width - 2 * _margin;
        double header = _header.Measure(c, width).Height, footer = _footer.Measure(c, width).Height;
        return (width, header, footer, _size.Height - 2 * _margin - header - footer);
    }

    /// <summary>The content cut into one piece per page.</summary>
    internal List<Element> Slices(XGraphics measure)
    {
        var c = new DrawContext(measure, _style, 1, 1);
        var frame = Frame(c);
        var slices = new List<Element>();
        Element? rest = _content;
        while (rest != null)
        {
            // When even a forced split cannot cut a piece down, as with a single element taller
            // than the page, it is placed whole and runs past the bottom of the content area.
            // QuestPDF instead throws a layout exception for content that can never fit.
            var (fit, next) = rest.Split(c, frame.Width, frame.Content, false);
            if (fit == null) (fit, next) = rest.Split(c, frame.Width, frame.Content, true);
            slices.Add(fit ?? rest);
            rest = fit == null ? null : next;
            c.Page++;
        }
        return slices;
    }

    internal void DrawPage(PdfDocument pdf, Element slice, int number, int total)
    {
        var page = pdf.AddPage();
        page.Width = XUnit.FromPoint(_size.Width);
        page.Height = XUnit.FromPoint(_size.Height);
        using var g = XGraphics.FromPdfPage(page);
        var c = new DrawContext(g, _style, number, total);
        var f = Frame(c);
        _header.Draw(c, new XRect(_margin, _margin, f.Width, f.Header));
        slice.Draw(c, new XRect(_margin, _margin + f.Header, f.Width, f.Content));
        _footer.Draw(c, new XRect(_margin, _margin + f.Header + f.Content, f.Width, f.Footer));
    }
}

public sealed class ColumnDescriptor
{
    internal readonly ColumnElement Element = new();

    internal ColumnDescriptor() { }

    public void Spacing(float value) => Element.Spacing = value;

    public IContainer Item()
    {
        var item = new Container();
        Element.Items.Add(item);
        return item;
    }
}

public sealed class RowDescriptor
{
    internal readonly RowElement Element = new();

    internal RowDescriptor() { }

    public IContainer RelativeItem(float size = 1) => Add(0, size);
    public IContainer ConstantItem(float size, Unit unit = Unit.Point) => Add(unit.ToPoints(size), 0);

    private Container Add(double constant, double relative)
    {
        var item = new Container();
        Element.Items.Add((item, constant, relative));
        return item;
    }
}

public sealed class TextDescriptor
{
    internal readonly TextElement Element = new();

    internal TextDescriptor() { }

    public TextSpanDescriptor Span(string? text) => Add(new TextSpan { Text = text ?? "" });
    public TextSpanDescriptor CurrentPageNumber() => Add(new TextSpan { Kind = SpanKind.PageNumber });
    public TextSpanDescriptor TotalPages() => Add(new TextSpan { Kind = SpanKind.TotalPages });

    internal TextSpanDescriptor Add(TextSpan span)
    {
        Element.Spans.Add(span);
        return new TextSpanDescriptor(span);
    }
}

public sealed class TextSpanDescriptor
{
    private readonly TextSpan _span;

    internal TextSpanDescriptor(TextSpan span) => _span = span;

    public TextSpanDescriptor FontSize(float value) { _span.Style = _span.Style with { Size = value }; return this; }
    public TextSpanDescriptor Bold() { _span.Style = _span.Style with { IsBold = true }; return this; }
    public TextSpanDescriptor FontColor(string color) { _span.Style = _span.Style with { Color = color }; return this; }
}

public sealed class LineDescriptor
{
    private readonly LineElement _line;

    internal LineDescriptor(LineElement line) => _line = line;

    public void LineColor(string color) => _line.Color = color;
}

public static class ContainerExtensions
{
    private static T Put<T>(IContainer container, T element) where T : Element
    {
        ((Container)container).Child = element;
        return element;
    }

    public static IContainer Background(this IContainer container, string color) => Put(container, new BackgroundElement { Color = color });
    public static IContainer AlignCenter(this IContainer container) => Put(container, new AlignElement { Horizontal = true });
    public static IContainer AlignMiddle(this IContainer container) => Put(container, new AlignElement { Horizontal = false });

    public static IContainer Padding(this IContainer container, float value, Unit unit = Unit.Point)
    {
        double p = unit.ToPoints(value);
        return Put(container, new PaddingElement(p, p, p, p));
    }

    public static IContainer PaddingVertical(this IContainer container, float value) => Put(container, new PaddingElement(0, value, 0, value));
    public static IContainer PaddingHorizontal(this IContainer container, float value) => Put(container, new PaddingElement(value, 0, value, 0));
    public static IContainer PaddingTop(this IContainer container, float value) => Put(container, new PaddingElement(0, value, 0, 0));
    public static IContainer Height(this IContainer container, float value) => Put(container, new HeightElement { Value = value });
    public static IContainer MaxWidth(this IContainer container, float value, Unit unit = Unit.Point) => Put(container, new MaxWidthElement { Value = unit.ToPoints(value) });
    public static IContainer Border(this IContainer container, float width) => Put(container, new BorderElement { Width = width });

    /// <summary>Sets the colour of the border that <see cref="Border"/> just added.</summary>
    public static IContainer BorderColor(this IContainer container, string color)
    {
        if (container is BorderElement border) border.Color = color;
        return container;
    }

    public static void Column(this IContainer container, Action<ColumnDescriptor> handler)
    {
        var column = new ColumnDescriptor();
        handler(column);
        Put(container, column.Element);
    }

    /// <summary>
    /// RowElement has no Split of its own here, so a row that does not fit moves whole to the next
    /// page. In QuestPDF, the items of a row can continue across pages.
    /// </summary>
    public static void Row(this IContainer container, Action<RowDescriptor> handler)
    {
        var row = new RowDescriptor();
        handler(row);
        Put(container, row.Element);
    }

    public static TextSpanDescriptor Text(this IContainer container, string? text)
    {
        var descriptor = new TextDescriptor();
        Put(container, descriptor.Element);
        return descriptor.Span(text);
    }

    public static void Text(this IContainer container, Action<TextDescriptor> handler)
    {
        var descriptor = new TextDescriptor();
        handler(descriptor);
        Put(container, descriptor.Element);
    }

    public static LineDescriptor LineHorizontal(this IContainer container, float size) => new(Put(container, new LineElement { Thickness = size }));
}
