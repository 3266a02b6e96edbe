using ParkingManagement.Shared.Constants;
using ParkingManager.LocalDb.Entities;
using ParkingManager.Services;

namespace ParkingManager.Tests;

[Collection(AppStateCollection.Name)]
public class SessionServicesTests
{
    private static readonly string ConfigFile = Path.Combine(AppPaths.BaseDir, "appconfig.json");

    [Fact]
    public void TicketCode_RoundTripsTheEntryTime()
    {
        var entry = new DateTime(2024, 5, 17, 8, 30, 15);
        Assert.True(TicketTokenService.TryDecode(TicketTokenService.Generate(entry), out var decoded));
        Assert.Equal(entry, decoded);
    }

    [Fact]
    public void TicketCode_WithNoSecretAnywhere_IsSignedWithANewSecretKeptInTheConfig()
    {
        SessionContext.Current.Clear();
        LocalAppConfig.Instance.TicketSecret = "";
        LocalAppConfig.Instance.SettingsCache = null;

        var code = TicketTokenService.Generate(new DateTime(2024, 5, 17, 8, 30, 15));

        Assert.Matches("^[0-9A-F]{32}$", LocalAppConfig.Instance.TicketSecret);
        Assert.Equal(LocalAppConfig.Instance.TicketSecret, LocalAppConfig.Load().TicketSecret);
        Assert.True(TicketTokenService.TryDecode(code, out _));
    }

    [Theory]
    [InlineData("|20240517083015|", "|20240517103015|")] // entry time moved
    [InlineData("PM|", "XX|")]                            // other prefix
    [InlineData("|20240517083015|", "|")]                 // part missing
    public void ChangedTicketCode_IsRefused(string part, string replacement)
    {
        var code = TicketTokenService.Generate(new DateTime(2024, 5, 17, 8, 30, 15));
        Assert.False(TicketTokenService.TryDecode(code.Replace(part, replacement), out _));
    }

    [Theory]
    [InlineData(UserRoles.Manager, UserRoles.Operator, true)]
    [InlineData(UserRoles.Manager, UserRoles.Manager, true)]
    [InlineData(UserRoles.Manager, UserRoles.TenantAdmin, false)]
    [InlineData(UserRoles.SuperAdmin, UserRoles.TenantAdmin, true)]
    [InlineData("Guest", UserRoles.Operator, false)]
    [InlineData(UserRoles.SuperAdmin, "Guest", false)]
    public void HasMinRole_OrdersRolesByUserRolesRanks(string role, string minRole, bool expected)
    {
        SessionContext.Current.SetAuth("token", "user", Guid.NewGuid(), "name", role);
        try { Assert.Equal(expected, SessionContext.Current.HasMinRole(minRole)); }
        finally { SessionContext.Current.Clear(); }
    }

    [Fact]
    public void LocalAppConfig_SavesAndLoadsItsSettingsFile()
    {
        var cfg = LocalAppConfig.Load();
        cfg.LockTimeoutMinutes = 7;
        cfg.ThermalPrinterName = "POS-80";
        cfg.ReplaceTenants([new LocalTenant { Id = "t1", Name = "Garage Noord" }]);
        cfg.Save();

        var loaded = LocalAppConfig.Load();
        Assert.Equal(7, loaded.LockTimeoutMinutes);
        Assert.Equal("POS-80", loaded.ThermalPrinterName);
        Assert.Equal(cfg.TicketSecret, loaded.TicketSecret);
        Assert.Equal("Garage Noord", Assert.Single(loaded.Tenants).Name);
    }

    [Fact]
    public void LocalAppConfig_BlankTicketSecretTakesTheCachedServerSecret()
    {
        File.WriteAllText(ConfigFile, """{ "TicketSecret": "", "SettingsCache": { "TicketSecret": "SERVER" } }""");
        Assert.Equal("SERVER", LocalAppConfig.Load().TicketSecret);
    }

    [Fact]
    public void LocalAppConfig_UnreadableFileFallsBackToDefaultsWithNewSecret()
    {
        File.WriteAllText(ConfigFile, "{ not json");
        var cfg = LocalAppConfig.Load();
        Assert.Equal(15, cfg.LockTimeoutMinutes);
        Assert.Matches("^[0-9A-F]{32}$", cfg.TicketSecret);
        Assert.Equal(cfg.TicketSecret, LocalAppConfig.Load().TicketSecret);
    }

    [Fact]
    public void FromApiUtc_ReadsApiTimesAsUtcAndGivesLocalTime()
    {
        var api = new DateTime(2024, 1, 15, 12, 0, 0, DateTimeKind.Unspecified);
        var local = api.FromApiUtc();
        Assert.Equal(DateTimeKind.Local, local.Kind);
        Assert.Equal(api, DateTime.SpecifyKind(local.ToUniversalTime(), DateTimeKind.Unspecified));
        Assert.Equal(local, ((DateTime?)api).FromApiUtc());
        Assert.Null(((DateTime?)null).FromApiUtc());
    }
}
