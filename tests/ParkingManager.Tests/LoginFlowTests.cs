using ParkingManager.Services;

namespace ParkingManager.Tests;

/// <summary>
/// The login path's parts that need no window: what an online login leaves for the offline login,
/// and the offline window that stands in for a missing grant. LoginWindow's offline-login decision
/// and App's error-log backup live in WPF types, which do not load here.
/// </summary>
[Collection(AppStateCollection.Name)]
public class LoginFlowTests
{
    [Fact]
    public void OnlineLogin_LeavesTheLastKeyThatFindsTheCachedUserOffline()
    {
        LocalUserCacheService.EnsureCreated();
        var tenant = Guid.NewGuid();
        // Stored as LoginWindow stores an online login: the user, then the token with its last key.
        LocalUserCacheService.SaveUser("Op@Example.com", "user-7", "Operator", "Manager", tenant, "Garage");
        CredentialManagerService.SaveJwt("Op@Example.com", tenant.ToString(), "a.b.c");

        var (email, tenantId) = CredentialManagerService.LoadLastKey()!.Value;
        var user = LocalUserCacheService.GetUser(email, tenantId);
        Assert.Equal(("user-7", "Operator", "Manager"), (user?.UserId, user?.DisplayName, user?.Role));
    }

    [Theory]
    [InlineData(71, true)]
    [InlineData(73, false)]
    public void WithoutAGrant_OfflineLoginNeedsServerContactWithin72Hours(int hoursAgo, bool allowed)
    {
        EncryptedConfig.SetLastOnlineAt(DateTime.UtcNow.AddHours(-hoursAgo));
        Assert.Equal(allowed, CredentialManagerService.IsOfflineWindowValid());
    }
}
