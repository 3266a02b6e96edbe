using System.IO;
using Microsoft.EntityFrameworkCore;
using ParkingManager.LocalDb;

namespace ParkingManager.Services;

/// <summary>
/// Автобэкап SQLite базы при запуске приложения.
/// Создаёт копию в папке Backup/ рядом с EXE, ротирует
/// старые файлы (хранит последние N согласно BackupRetentionDays).
/// </summary>
public static class LocalBackupService
{
    public static readonly string BackupDir = Path.Combine(AppPaths.BaseDir, AppStorage.BackupFolder);

    /// <summary>Делает резервную копию если включено в настройках. Вызывать при старте.</summary>
    public static void RunIfEnabled()
    {
        if (!LocalAppConfig.Instance.BackupEnabled) return;

        var dbPath = Path.Combine(AppPaths.BaseDir, AppStorage.DesktopDbFile);
        if (!File.Exists(dbPath)) return;

        try
        {
            Directory.CreateDirectory(BackupDir);

            // The name has minute precision, so a second start within the same minute overwrites
            // that backup.
            var dest = Path.Combine(BackupDir, $"{AppStorage.BackupFilePrefix}{DateTime.Now:yyyy-MM-dd_HH-mm}{AppStorage.BackupFileExt}");

            // SQLite — файловая копия безопасна (WAL-режим мы не включали)
            File.Copy(dbPath, dest, overwrite: true);

            Rotate();
        }
        catch
        {
            // Бэкап не должен блокировать запуск
        }
    }

    private static void Rotate()
    {
        // Despite the setting's name, this keeps a count of files, not days; at least one is
        // always kept.
        var retention = Math.Max(1, LocalAppConfig.Instance.BackupRetentionDays);
        var files = Directory.GetFiles(BackupDir, AppStorage.BackupFilePattern)
            .OrderByDescending(f => f)
            .Skip(retention)
            .ToList();

        foreach (var f in files)
        {
            // A locked or missing file is skipped so the rest of the rotation still runs.
            try { File.Delete(f); } catch { }
        }
    }

    /// <summary>Восстановить из резервной копии. Заменяет текущую БД. ТРЕБУЕТ ПЕРЕЗАПУСК.</summary>
    public static void RestoreFromBackup(string backupPath)
    {
        var target = Path.Combine(AppPaths.BaseDir, AppStorage.DesktopDbFile);
        // Overwrites the live database file; an open connection in this process keeps using the
        // old state until restart.
        File.Copy(backupPath, target, overwrite: true);
    }
}
