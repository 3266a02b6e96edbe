using System;
using System.Collections.Generic;
using System.IO;

namespace ParkingManager.Updater;

/// <summary>
/// The updater's copy rule, apart from the window so that it needs no WPF type.
/// </summary>
public static class FileCopier
{
    // Files that are never overwritten during an update — they are skipped
    private static readonly HashSet<string> _skipFiles = new(StringComparer.OrdinalIgnoreCase)
    {
        "appsettings.json",  // User settings — never overwrite
        "Updater.exe",       // Cannot overwrite a running process
        "Updater.dll"        // ...nor the assembly that it runs
    };

    /// <summary>
    /// Copies every file under newFilesDir into installDir at the same relative path;
    /// progress gets (done, total, current file).
    /// </summary>
    public static void CopyAll(string newFilesDir, string installDir, Action<int, int, string> progress)
    {
        // The file list is taken once, so total stays fixed for the whole copy.
        var allFiles = Directory.GetFiles(newFilesDir, "*", SearchOption.AllDirectories);
        var total    = allFiles.Length;
        var done     = 0;

        foreach (var srcPath in allFiles)
        {
            var fileName = Path.GetFileName(srcPath);
            // Files are matched by name only, so a skipped name is skipped in every subfolder.
            // Skipped files still count toward done, so the bar reaches 100%.
            if (_skipFiles.Contains(fileName))
            {
                done++;
                progress(done, total, $"Preskačem: {fileName}");
                continue;
            }

            var relativePath = Path.GetRelativePath(newFilesDir, srcPath);
            var destPath     = Path.Combine(installDir, relativePath);
            var destDir      = Path.GetDirectoryName(destPath);

            if (destDir is not null)
                Directory.CreateDirectory(destDir);

            File.Copy(srcPath, destPath, overwrite: true);
            done++;
            progress(done, total, relativePath);
        }
    }
}
