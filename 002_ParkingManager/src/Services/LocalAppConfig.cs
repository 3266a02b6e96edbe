/*
 * Persists per-workstation settings as indented JSON in appconfig.json under the application base
 * directory. The static Instance is filled by Load the first time the class is used, and Save
 * writes the current object and makes it the new Instance. Load guarantees a non-blank
 * TicketSecret, taking the cached tenant settings value when present and otherwise a new one, and
 * writes it back so later starts reuse the same value.
 */
using ParkingManagement.Shared.DTOs;
using System;
using System.Text.Json;


namespace ParkingManager.Services;

/// <summary>
/// Configuration locale du poste : fenêtre, interface, imprimante, paramètres récupérés en cache.
/// </summary>
public class LocalAppConfig
{
    public double WindowLeft { get; set; } = -1;
    public double WindowTop { get; set; } = -1;
    public double WindowWidth { get; set; } = 1280;
    public double WindowHeight { get; set; } = 800;
    public string WindowState { get; set; } = "Normal";
    public double UiScale { get; set; } = 1.0;
    public int LastFloor { get; set; } = 0;
    public bool ShowTodayRevenue { get; set; } = true;
    public bool DisableMonthlyPrintPopup { get; set; } = false;
    public bool QuickParkFromGarage { get; set; } = false;
    public bool AutoRefreshTimerEnabled { get; set; } = true;
    public int AutoRefreshIntervalSeconds { get; set; } = 60;
    /// <summary>Minutes without mouse or keyboard input before the operator is logged out.</summary>
    public int LockTimeoutMinutes { get; set; } = 15;
    public bool LockParkingZoom { get; set; } = false;
    public double ParkingZoom { get; set; } = 1.0;
    public double ParkingScrollX { get; set; } = 0.0;
    public double ParkingScrollY { get; set; } = 0.0;

    public string ThermalPrinterName { get; set; } = string.Empty;
    public bool PrintEntryTicket { get; set; } = false;
    public string TicketSecret { get; set; } = string.Empty;

    /// <summary>
    /// Active ou désactive les notifications "toast" Windows.
    /// </summary>
    public bool ToastNotificationsEnabled { get; set; } = true;


    public bool BackupEnabled { get; set; } = true;

    public int BackupRetentionDays { get; set; } = 7;



    public bool AutoUpdateOnClose { get; set; } = false;

    public string LastAppliedHotfixVersion { get; set; } = string.Empty;

    public TenantSettingsDto? SettingsCache { get; set; }
    public Models.PricingRule? PricingCache { get; set; }
    /// <summary>The operator's tenants, in the order they chose.</summary>
    public List<LocalDb.Entities.LocalTenant> Tenants { get; set; } = new();

    /// <summary>
    /// Stores the caller's list itself rather than a copy; nothing reaches disk until Save is
    /// called.
    /// </summary>
    public void ReplaceTenants(List<LocalDb.Entities.LocalTenant> tenants) => Tenants = tenants;

    public string? GetServerBaseUrl() => AppConstants.ApiBaseUrl;

    private static readonly string _configPath =
        System.IO.Path.Combine(AppPaths.BaseDir, "appconfig.json");

    /// <summary>
    /// Runs Load once, when the class is first touched, and Load never returns null, so Instance is
    /// never null.
    /// </summary>
    public static LocalAppConfig Instance { get; private set; } = Load();

    public static LocalAppConfig Load()
    {
        var opts = new System.Text.Json.JsonSerializerOptions { WriteIndented = true };
        try
        {
            if (System.IO.File.Exists(_configPath))
            {
                // A file whose JSON is the literal null yields a default config instead of a null
                // result.
                var cfg = JsonSerializer.Deserialize<LocalAppConfig>(System.IO.File.ReadAllText(_configPath)) ?? new LocalAppConfig();
                if (string.IsNullOrWhiteSpace(cfg.TicketSecret))
                {
                    // Example: with a blank secret and no cached settings, a new GUID gives a
                    // 32-character uppercase hex string. The write is best-effort; if it fails,
                    // the value lives only in memory and may differ on the next start.
                    cfg.TicketSecret = cfg.SettingsCache?.TicketSecret ?? Guid.NewGuid().ToString("N").ToUpperInvariant();
                    try { System.IO.File.WriteAllText(_configPath, System.Text.Json.JsonSerializer.Serialize(cfg, opts)); } catch { }
                }
                return cfg;
            }
        }
        catch { }
        // Reached when the file is missing or when reading or parsing threw; if the write
        // succeeds, this default config replaces whatever file was there.
        var fresh = new LocalAppConfig { TicketSecret = Guid.NewGuid().ToString("N").ToUpperInvariant() };
        try { System.IO.File.WriteAllText(_configPath, System.Text.Json.JsonSerializer.Serialize(fresh, opts)); } catch { }
        return fresh;
    }

    public void Save()
    {
        try
        {
            var opts = new System.Text.Json.JsonSerializerOptions { WriteIndented = true };
            System.IO.File.WriteAllText(_configPath, JsonSerializer.Serialize(this, opts));
            // Instance changes only after a successful write; if writing throws, Instance keeps
            // its previous object.
            Instance = this;
        }
        catch { }
    }
}
