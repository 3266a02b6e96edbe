using System.Drawing;
using System.Drawing.Printing;
using QRCoder;

namespace ParkingManager.Services;

// GDI+ names; the project-wide aliases point Color and Brushes at WPF.
using Brushes = System.Drawing.Brushes;
using Color = System.Drawing.Color;

/// <summary>
/// Emite el ticket de entrada en la impresora térmica del equipo local.
/// El token con el QR lo genera el propio ParkingManager
/// (<see cref="TicketTokenService.Generate"/>). El ticket se encola en
/// <see cref="System.Drawing.Printing.PrintDocument"/> y se dibuja con GDI+.
/// La impresora se toma de <c>LocalAppConfig.ThermalPrinterName</c>.
/// </summary>
public static class ThermalTicketService
{
    /// <summary>
    /// Imprime el ticket de entrada de una plaza.
    /// <paramref name="spotId"/> se imprime y se usa para registrar la emisión en el motor;
    /// <paramref name="entryTime"/> se codifica dentro del token.
    /// </summary>
    public static void PrintEntryTicket(string spotId, string licensePlate, DateTime entryTime)
    {
        // El mismo entryTime se usa para el token y para el registro en el backend,
        // de modo que ambos coinciden exactamente.
        var printerName = LocalAppConfig.Instance.ThermalPrinterName;
        var ticketToken = TicketTokenService.Generate(entryTime);

        // Cacheamos el ticket local antes de imprimir.
        LocalUserCacheService.SaveIssuedTicket(ticketToken, spotId, entryTime);

        // La sincronización con el motor va en segundo plano para no bloquear la
        // impresión; los errores se ignoran.
        _ = Task.Run(async () =>
        {
            // This runs on the thread pool. The ticket is cached and printed whether or not the
            // backend accepts it.
            try { await ApiService.Instance.IssueTicketAsync(ticketToken, spotId, entryTime); }
            catch { }
        });

        // With no printer configured, the ticket is still cached and sent to the backend; only
        // printing is skipped.
        if (string.IsNullOrWhiteSpace(printerName)) return;

        // El QR se genera antes de imprimir; si falla, el ticket sale sin él.
        Bitmap? qrBitmap = null;
        try { qrBitmap = GenerateQrBitmap(ticketToken); } catch { }

        using var doc = new PrintDocument();
        doc.PrinterSettings.PrinterName   = printerName;
        doc.DefaultPageSettings.Margins   = new Margins(0, 0, 0, 0);
        // The handler captures qrBitmap, so the bitmap must outlive Print; it is disposed only in
        // the finally below.
        doc.PrintPage += (_, e) =>
        {
            DrawTicket(e, spotId, licensePlate, entryTime, qrBitmap);
        };

        try { doc.Print(); }
        catch { /* impresora ocupada/offline: no bloquear el flujo de ManagerForm */ }
        finally { qrBitmap?.Dispose(); }
    }

    /// <summary>Imprime un ticket de muestra (sin QR) en la impresora indicada.</summary>
    public static void PrintTestPage(string printerName)
    {
        using var doc = new PrintDocument();
        doc.PrinterSettings.PrinterName = printerName;
        doc.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
        doc.PrintPage += (_, e) =>
        {
            DrawCourierTicket(e, "PRUEBA", "TEST", DateTime.Now, null);
        };
        // Unlike PrintEntryTicket, this lets printing errors reach the caller.
        doc.Print();
    }

    // ── Helpers ───────────────────────────────────────────────────────────────

    /// <summary>
    /// Genera localmente el token del ticket (formato <c>PM|&lt;fechaYYYYMMDDHHmmss&gt;|&lt;firmaHMAC&gt;</c>).
    /// </summary>
    private static string BuildTicketToken(DateTime entryTime) => TicketTokenService.Generate(entryTime);

    /// <summary>
    /// Codifica <paramref name="text"/> como un PNG monocromo listo para pintar
    /// sobre GDI+ en la página del ticket, a 20 píxeles por módulo.
    /// </summary>
    private static Bitmap GenerateQrBitmap(string text)
    {
        using var gen  = new QRCodeGenerator();
        using var data = gen.CreateQrCode(text, QRCodeGenerator.ECCLevel.M);
        // This sets only the raster resolution. The printed size is fixed by DrawCourierTicket,
        // which scales the image to 70% of the content width.
        var png        = new PngByteQRCode(data).GetGraphic(pixelsPerModule: 20);
        using var ms   = new MemoryStream(png);
        return new Bitmap(ms);
    }

    private static void DrawTicket(
        PrintPageEventArgs e,
        string ticketCode,
        string? plate,
        DateTime entryTime,
        Bitmap? qrBitmap)
    {
        // With no Graphics nothing is drawn, and HasMorePages keeps its default of false.
        if (e.Graphics is null) return;
        DrawCourierTicket(e, ticketCode, plate, entryTime, qrBitmap);
    }

    /// <summary>
    /// Dibuja el ticket en Courier New: cabecera con el nombre del tenant, plaza,
    /// matrícula (si la hay), fecha y hora de entrada, el QR (si lo hay) y el pie.
    /// </summary>
    private static void DrawCourierTicket(
        PrintPageEventArgs e,
        string ticketCode,
        string? plate,
        DateTime entryTime,
        Bitmap? qrBitmap)
    {
        var g = e.Graphics!;
        // PageBounds is in hundredths of an inch. A width of 283 gives a margin of 14.15 and a
        // content width of 254.7.
        var pageW = e.PageBounds.Width;
        // 5% de margen a la izquierda y 90% del ancho de página para el contenido.
        var margin = pageW * 0.05f;
        var contentW = pageW * 0.90f;

        var y = 10f; // margen de aire con respecto al borde superior del papel

        using var courier   = new Font("Courier New", 10, FontStyle.Bold);
        using var courierSm = new Font("Courier New", 8.5f);
        // Fuente pequeña para el pie del ticket.
        using var courierTny = new Font("Courier New", 7, FontStyle.Regular);

        // El nombre del tenant sustituye al genérico salvo que no esté configurado.
        var header = SessionContext.Current.Profile?.TenantName is var tenantName && !string.IsNullOrWhiteSpace(tenantName)
            ? tenantName.ToUpperInvariant()
            : "PARKING";
        // Each Draw helper advances y through ref, so lines stack in the order the helpers are
        // called.
        DrawCenteredText(g, header, courier, ref y, margin, contentW, pageW);
        y += 3f;

        DrawSeparator(g, ref y, margin, contentW);
        y += 4f;

        DrawLeftText(g, $"  Plaza:   {ticketCode}", courierSm, ref y, margin, contentW);
        if (!string.IsNullOrWhiteSpace(plate))
            DrawLeftText(g, $"  Coche:   {plate}", courierSm, ref y, margin, contentW);
        DrawLeftText(g, $"  Fecha:   {entryTime:dd/MM/yyyy}", courierSm, ref y, margin, contentW);
        DrawLeftText(g, $"  Hora:    {entryTime:HH:mm:ss}", courierSm, ref y, margin, contentW);

        y += 5f;
        DrawSeparator(g, ref y, margin, contentW);
        y += 6f;

        // QR centrado horizontalmente, al 70% del ancho útil. Si el bitmap no pudo
        // generarse, la sección se omite.
        if (qrBitmap is not null)
        {
            var side = contentW * 0.70f;
            // The QR is centred on the full page, not the content area. With page 283 and content
            // 254.7, side is about 178.3 and x is about 52.35.
            var x = (pageW - side) / 2f;
            g.DrawImage(qrBitmap, new RectangleF(x, y, side, side));
            // The extra 7 keeps the following separator clear of the code.
            y += side + 7f;
        }

        DrawSeparator(g, ref y, margin, contentW);
        y += 3f;

        DrawCenteredText(g, "Parkly — Soluciones de Aparcamiento", courierTny, ref y, margin, contentW, pageW);

        // The whole ticket is drawn in one page event; nothing carries over to a second page.
        e.HasMorePages = false;
    }

    private static void DrawSeparator(Graphics g, ref float y, float margin, float contentW)
    {
        using var pen = new Pen(Color.Black, 0.5f);
        g.DrawLine(pen, margin, y, margin + contentW, y);
        y += 5f;
    }

    private static void DrawCenteredText(Graphics g, string text, Font font, ref float y, float margin, float contentW, float pageW)
    {
        var textSize = g.MeasureString(text, font);
        // Centring uses the measured width against the full page width.
        g.DrawString(text, font, Brushes.Black, (pageW - textSize.Width) / 2f, y);
        y += textSize.Height + 1f;
    }

    private static void DrawLeftText(Graphics g, string text, Font font, ref float y, float margin, float contentW)
    {
        g.DrawString(text, font, Brushes.Black, margin, y);
        // This advances by the font's line height at this Graphics' resolution, plus 3 units of
        // spacing.
        y += font.GetHeight(g) + 3f;
    }
}
