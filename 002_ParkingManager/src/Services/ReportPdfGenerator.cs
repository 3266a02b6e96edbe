/*
 * Renders a titled report as a paginated A4 PDF with QuestPDF and writes it to the given path. The
 * caller supplies an ordered list of rows, and each row's flags decide whether it becomes a
 * divider line, a heading, or a label-and-value pair. Content flows over as many pages as it
 * needs, with the header and the page counter repeated on each page.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;

namespace ParkingManager.Services;

/// <summary>The reports window's PDF export, kept out of the window so that it needs no WPF.</summary>
internal static class ReportPdfGenerator
{
    /// <summary>
    /// Rows keep their order. A row is a separator whenever IsSeparator is set, whatever its other
    /// fields hold. Otherwise a null Value makes it a heading, and SmallText picks the smaller of
    /// the two heading styles.
    /// </summary>
    internal static void GeneratePdf(string outputPath, string title, List<(string Label, string? Value, bool IsSeparator, bool SmallText)> rows)
    {
        Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(40);
                page.DefaultTextStyle(x => x.FontSize(11).FontFamily(lr.sr.gX()));

                page.Header().Column(headerCol =>
                {
                    headerCol.Item().Background(lr.sr.cc()).Padding(8).Text(title).Bold().FontSize(18).FontColor(Colors.White);
                    // The second header line is a fixed prefix followed by the local time at the
                    // moment of rendering.
                    headerCol.Item().PaddingTop(4).Text($"{lr.sr.Kf()}{DateTime.Now.ToString(lr.sr.Ev())}").FontSize(9).FontColor(Colors.Grey.Medium);
                    headerCol.Item().PaddingTop(6).LineHorizontal(1).LineColor(Colors.Grey.Lighten2);
                });

                page.Content().PaddingTop(12).Column(col =>
                {
                    foreach (var row in rows)
                    {
                        if (row.IsSeparator)
                        {
                            col.Item().PaddingVertical(5).LineHorizontal(0.5f).LineColor(Colors.Grey.Lighten2);
                        }
                        else if (row.Value == null)
                        {
                            if (row.SmallText)
                                col.Item().PaddingTop(8).Text(row.Label).FontSize(13).Bold().FontColor(lr.sr.KG());
                            else
                                col.Item().PaddingTop(12).Text(row.Label).FontSize(16).Bold().FontColor(Colors.Black);
                        }
                        else
                        {
                            // Label and value split the width 3 to 2, so the label takes three
                            // fifths of the content width inside the 40-point margins.
                            col.Item().PaddingTop(3).Row(r =>
                            {
                                r.RelativeItem(3).Text(row.Label).FontColor(Colors.Grey.Darken1);
                                r.RelativeItem(2).Text(row.Value).Bold().FontColor(Colors.Black);
                            });
                        }
                    }
                });

                // The footer places the current page number and the total page count between fixed
                // spans, on every page.
                page.Footer().AlignCenter().Text(txt =>
                {
                    txt.Span(lr.sr.Ke()).FontSize(9).FontColor(Colors.Grey.Medium);
                    txt.CurrentPageNumber().FontSize(9).FontColor(Colors.Grey.Medium);
                    txt.Span(lr.sr.KF()).FontSize(9).FontColor(Colors.Grey.Medium);
                    txt.TotalPages().FontSize(9).FontColor(Colors.Grey.Medium);
                });
            });
        }).GeneratePdf(outputPath);
    }
}
