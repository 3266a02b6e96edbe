// Stand-in for the QuestPDF members this project calls, drawing through PDFsharp (not QuestPDF's code).
using QuestPDF.Infrastructure;

namespace QuestPDF;

public static class Settings
{
    /// <summary>Kept only because the callers set it; the stand-in does not check it.</summary>
    public static LicenseType? License { get; set; }
}
