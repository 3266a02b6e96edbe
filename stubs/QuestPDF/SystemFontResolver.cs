// Stand-in for the QuestPDF members this project calls, drawing through PDFsharp (not QuestPDF's code).
// PDFsharp needs a font resolver: this one maps every family to a regular or bold TrueType file
// found in the system font folders.
using PdfSharp.Fonts;

namespace QuestPDF.Layout;

internal sealed class SystemFontResolver : IFontResolver
{
    private static readonly string[] RegularFiles = ["DejaVuSans.ttf", "arial.ttf", "LiberationSans-Regular.ttf", "segoeui.ttf"];
    private static readonly string[] BoldFiles = ["DejaVuSans-Bold.ttf", "arialbd.ttf", "LiberationSans-Bold.ttf", "segoeuib.ttf"];
    private static readonly object Gate = new();

    private readonly Dictionary<string, string> _files = new(StringComparer.OrdinalIgnoreCase);

    private SystemFontResolver()
    {
        var options = new EnumerationOptions { RecurseSubdirectories = true, MatchCasing = MatchCasing.CaseInsensitive, IgnoreInaccessible = true };
        foreach (var dir in FontFolders().Where(Directory.Exists))
            foreach (var file in Directory.EnumerateFiles(dir, "*.ttf", options).Order())
                _files.TryAdd(Path.GetFileName(file), file);
    }

    /// <summary>Sets this resolver once, unless the program has already set one.</summary>
    public static void Install()
    {
        lock (Gate)
            GlobalFontSettings.FontResolver ??= new SystemFontResolver();
    }

    private static IEnumerable<string> FontFolders()
    {
        var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        var windir = Environment.GetEnvironmentVariable("WINDIR");
        if (!string.IsNullOrEmpty(windir)) yield return Path.Combine(windir, "Fonts");
        var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        if (!string.IsNullOrEmpty(local)) yield return Path.Combine(local, "Microsoft", "Windows", "Fonts");
        yield return "/usr/share/fonts";
        yield return "/usr/local/share/fonts";
        if (!string.IsNullOrEmpty(home))
        {
            yield return Path.Combine(home, ".fonts");
            yield return Path.Combine(home, ".local", "share", "fonts");
        }
    }

    private string? Find(string[] names) =>
        names.Select(n => _files.GetValueOrDefault(n)).FirstOrDefault(p => p != null);

    public FontResolverInfo? ResolveTypeface(string familyName, bool bold, bool italic)
    {
        var regular = Find(RegularFiles) ?? _files.Values.FirstOrDefault();
        if (regular == null) return null;
        var boldFile = bold ? Find(BoldFiles) : null;
        return boldFile != null
            ? new FontResolverInfo(boldFile, false, italic)
            : new FontResolverInfo(regular, bold, italic);
    }

    public byte[]? GetFont(string faceName) => File.Exists(faceName) ? File.ReadAllBytes(faceName) : null;
}
