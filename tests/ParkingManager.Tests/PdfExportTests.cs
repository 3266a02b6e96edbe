using ParkingManager.DataModel.Enums;
using ParkingManager.Services;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace ParkingManager.Tests;

/// <summary>The reservation label and the report export, written as PDF files through the QuestPDF stand-in.</summary>
public class PdfExportTests
{
    private static string NewPath(string name) => Path.Combine(TestHome.Dir, $"{name}-{Guid.NewGuid():N}.pdf");

    private static PdfDocument Open(string path) => PdfReader.Open(path, PdfDocumentOpenMode.Import);

    [Theory]
    [InlineData("1234ABC", SpotType.Electric)]  // plate box and spot-type badge
    [InlineData("", SpotType.Standard)]         // no plate: car model shown, no badge
    public void ReservationLabel_IsOneLandscapePage(string plate, SpotType type)
    {
        var path = NewPath("reservation");
        ReservationPdfDocument.Build("B-12", plate, "Seat Ibiza", type).GeneratePdf(path);

        using var pdf = Open(path);
        Assert.Equal(1, pdf.PageCount);
        Assert.True(pdf.Pages[0].Width.Point > pdf.Pages[0].Height.Point);
    }

    [Theory]
    [InlineData(3, 1, 1)]
    [InlineData(150, 2, 20)]   // a long report goes on over further pages instead of being cut
    public void ReportExport_WritesItsRowsOverPages(int valueRows, int minPages, int maxPages)
    {
        var rows = new List<(string Label, string? Value, bool IsSeparator, bool SmallText)>
        {
            ("Summary", null, false, false),
            ("Today", null, false, true),
            (string.Empty, null, true, false),
        };
        rows.AddRange(Enumerable.Range(1, valueRows).Select(i => ($"Row {i}", (string?)$"{i * 3} EUR", false, false)));
        var path = NewPath("report");

        QuestPDF.Settings.License = QuestPDF.Infrastructure.LicenseType.Community;   // as the window's Pdf_Click does
        ReportPdfGenerator.GeneratePdf(path, "Daily report", rows);

        using var pdf = Open(path);
        Assert.InRange(pdf.PageCount, minPages, maxPages);
    }
}
