// Stand-in for the QuestPDF members this project calls, drawing through PDFsharp (not QuestPDF's code).
using QuestPDF.Infrastructure;

namespace QuestPDF;

public static class Settings
{
    /// <summary>Must be set before a document is generated; the type itself is not checked.</summary>
    public static LicenseType? License { get; set; }
}
