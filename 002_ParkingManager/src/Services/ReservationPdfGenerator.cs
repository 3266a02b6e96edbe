using System;
using System.IO;
using System.Threading.Tasks;
using ParkingManager.DataModel.Enums;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace ParkingManager.Services;

/// <summary>
/// Generador de etiquetas PDF para reservas de plaza (A4 apaisado).
///
/// Diseño:
///   • Col izquierda (90mm): marca grande + rótulo
///   • Col derecha: cabecera + tipo de plaza + plaza + placa/modelo
/// El PDF se guarda en la carpeta base de la aplicación y se elimina automáticamente tras 60 segundos.
/// </summary>
public static class ReservationPdfGenerator
{
    /// <summary>
    /// Returns the saved file path, or null when building or saving fails. The exception is logged,
    /// not rethrown, so callers must check for null.
    /// </summary>
    public static string? Generate(
        string spotId,
        string plate,
        string? carModel,
        string? owner,
        DateTime? validFrom,
        DateTime? validTo,
        SpotType spotType = SpotType.Standard)
    {
        try
        {
            var document = ReservationPdfDocument.Build(spotId, plate, carModel, spotType);

            // ── Guardar ───────────────────────────────────────────────────────
            string safeSpotId = spotId.Replace(lr.sr.Cg(), lr.sr.Gt()).Replace(lr.sr.aT(), lr.sr.gv()).Replace(lr.sr.gW(), lr.sr.gv());
            // Eight characters of a new Guid keep file names distinct when the same spot is
            // printed twice within the 60-second window.
            string fileName = $"{lr.sr.gw()}{safeSpotId}{lr.sr.Gt()}{Guid.NewGuid().ToString(lr.sr.cQ())[..8]}{lr.sr.fQ()}";
            string filePath = Path.Combine(AppPaths.BaseDir, fileName);

            // If the write fails, the exception goes to the catch, and no deletion is scheduled.
            document.GeneratePdf(filePath);

            // ── Auto-borrado a los 60 s ───────────────────────────────────────
            _ = Task.Delay(TimeSpan.FromSeconds(60)).ContinueWith(_ =>
            {
                // This runs on a pool thread with nothing awaiting it. If the file is still open
                // elsewhere, the delete error is swallowed and the file stays on disk.
                try { if (File.Exists(filePath)) File.Delete(filePath); } catch { }
            });

            // The caller has about 60 seconds to open or print the file at this path before it is
            // removed.
            return filePath;
        }
        catch (Exception ex)
        {
            App.LogError(ex);
            return null;
        }
    }
}
