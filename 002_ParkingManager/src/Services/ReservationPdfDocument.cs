/*
 * Builds, but does not save, a one-page landscape A4 label for a spot using QuestPDF. The inputs
 * are first reduced to display texts. The plate line falls back to the car model, then to fixed
 * text. The spot type chooses an optional coloured badge. The page is split into a fixed 90 mm
 * coloured strip on the left and a right column that stacks the heading band, the badge, the spot
 * id, the owner line and a bordered plate box.
 */
using ParkingManager.DataModel.Enums;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace ParkingManager.Services;

/// <summary>
/// The reservation label that <see cref="ReservationPdfGenerator.Generate"/> saves. It is built here,
/// apart from the saving and the error log (which goes through the WPF App), so it needs no WPF.
/// </summary>
internal static class ReservationPdfDocument
{
    internal static Document Build(string spotId, string plate, string? carModel, SpotType spotType)
    {
        // Sets QuestPDF's process-wide license setting on every build, before the document is
        // created.
        QuestPDF.Settings.License = LicenseType.Professional;

        // Example: plate "ab12cd" prints as "AB12CD"; a blank plate with car model "Golf" prints
        // "Golf"; if both are blank, the fixed fallback text prints.
        string plateDisplay = !string.IsNullOrWhiteSpace(plate) ? plate.ToUpper()
            : !string.IsNullOrWhiteSpace(carModel) ? carModel : lr.sr.aI();

        // Only whether a plate is present chooses between the two owner captions; the car model
        // has no effect here.
        string? ownerDisplay = !string.IsNullOrWhiteSpace(plate) ? lr.sr.gr() : lr.sr.gR();

        // Only Motorcycle, Electric, Reserved and Disabled get a badge. Any other type gives null,
        // and the badge block further down is skipped.
        string? spotTag = spotType switch
        {
            SpotType.Motorcycle => lr.sr.gS(),
            SpotType.Electric   => lr.sr.gs(),
            SpotType.Reserved   => lr.sr.gT(),
            SpotType.Disabled => lr.sr.gt(),
            _ => null
        };
        // Covers the same four types as spotTag, so the colour is non-null whenever the tag is;
        // the null-forgiving use inside the badge block relies on this.
        string? tagColorHex = spotType switch
        {
            SpotType.Motorcycle => lr.sr.gU(),
            SpotType.Electric   => lr.sr.gu(),
            SpotType.Reserved   => lr.sr.cb(),
            SpotType.Disabled => lr.sr.gV(),
            _ => null
        };

        // ── Documento ─────────────────────────────────────────────────────
        var document = Document.Create(d =>
        {
            d.Page(page =>
            {
                // Landscape with zero margin, so the left strip reaches the paper's edges.
                page.Size(PageSizes.A4.Landscape());
                page.Margin(0); // sin margen
                page.DefaultTextStyle(x => x.FontFamily(lr.sr.gX()));

                page.Content().Row(row =>
                {
                    // ═══════════════════════════════════════════════════════
                    // COL IZQUIERDA (90 mm)
                    // ═══════════════════════════════════════════════════════
                    row.ConstantItem(90, Unit.Millimetre)
                       .Background(lr.sr.cc())
                       .AlignCenter()
                       .AlignMiddle()
                       .Column(col =>
                       {
                           // Both texts in the strip are centred horizontally and vertically, 4
                           // points apart.
                           col.Spacing(4);

                           col.Item()
                              .AlignCenter()
                              .Text(lr.sr.t())
                              .FontSize(130)
                              .Bold()
                              .FontColor(lr.sr.cS());

                           col.Item()
                              .AlignCenter()
                              .Text(lr.sr.gx())
                              .FontSize(14).Bold().FontColor(lr.sr.LI());
                       });

                    // ═══════════════════════════════════════════════════════
                    // COL DERECHA — datos de plaza y vehículo
                    // ═══════════════════════════════════════════════════════
                    row.RelativeItem()
                       .Padding(16, Unit.Millimetre)
                       .Column(col =>
                       {
                           col.Item().Background(lr.sr.cB())
                              .PaddingVertical(12)
                              .PaddingHorizontal(18)
                              .Text(lr.sr.Li()).FontSize(30).Bold().FontColor(lr.sr.cS());

                           // Badge de tipo de plaza (si aplica)
                           if (spotTag != null)
                           {
                               // The 5-point gap and the badge are added together, only when there
                               // is a tag.
                               col.Item().Height(5); // gap
                               col.Item().Background(tagColorHex!)
                                  .PaddingVertical(7)
                                  .PaddingHorizontal(18)
                                  .Text(spotTag).FontSize(14).Bold().FontColor(lr.sr.cS());
                           }

                           // Spacing in this column comes from empty fixed-height items like this
                           // one, since the column sets no spacing of its own.
                           col.Item().Height(12);
                           col.Item().Text(lr.sr.LJ()).FontSize(11).Bold().FontColor(lr.sr.Lj());
                           col.Item().PaddingTop(2).Text(spotId).FontSize(96).Bold().FontColor(lr.sr.LK());
                           // A 4-point bar under the spot id, filled with the same colour as the
                           // heading band.
                           col.Item().Height(4).Background(lr.sr.cB());

                           col.Item().Height(14);
                           col.Item().Text(ownerDisplay).FontSize(11).Bold().FontColor(lr.sr.Lj());

                           col.Item().Height(5);
                           // The plate box is at most 130 mm wide, so its 2.5-point border does
                           // not span the whole column.
                           col.Item()
                              .MaxWidth(130, Unit.Millimetre)
                              .Border(2.5f).BorderColor(lr.sr.LK())
                              .PaddingVertical(9)
                              .PaddingHorizontal(14)
                              .Text(plateDisplay).FontSize(38).Bold().FontColor(lr.sr.LK());
                       });
                });
            });
        });
        // Returned unsaved; the caller decides where the document is written.
        return document;
    }
}
