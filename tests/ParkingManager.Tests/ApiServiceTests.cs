/*
 * Drives ApiService through real HTTP round trips and checks both what it sends and how it reads
 * the replies. Every test instance takes a free loopback port, serves it from a background loop,
 * and builds its own ApiService only after that address is stored. The loop records each request
 * into _hits and replies with whatever the replaceable _answer delegate returns. A test sets
 * _answer, makes one call, then asserts on the recorded hits and on the returned value.
 * SessionContext.Current is shared app state, so it is cleared when a test starts and again in
 * Dispose.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using ParkingManager.DataModel.Enums;
using ParkingManager.LocalDb;
using ParkingManager.LocalDb.Entities;
using ParkingManager.Services;

namespace ParkingManager.Tests;

/// <summary>
/// ApiService against a loopback listener that each test starts; the client finds it through its
/// own setting (EncryptedConfig.SetApiUrl). Services that call ApiService.Instance are answered on
/// TestHome.ApiUrl, the address the instance was made with.
/// </summary>
[Collection(AppStateCollection.Name)]
public sealed class ApiServiceTests : IDisposable
{
    /// <summary>
    /// Request holds the HTTP method, a space, then the path and query, which is the exact form the
    /// route assertions compare; Auth is null when no Authorization header was sent.
    /// </summary>
    private sealed record Hit(string Request, string? Auth, string Body);

    private readonly HttpListener _listener = new();
    /// <summary>
    /// The server loop fills this on another thread, hence the lock where it is written. Tests read
    /// it after awaiting their call, and each hit is recorded before its response is sent.
    /// </summary>
    private readonly List<Hit> _hits = new();
    /// <summary>
    /// Default reply for tests that only care about the request: a 200 with success true and no
    /// data. It is read per request, so a test that replaces it before calling gets its own reply.
    /// </summary>
    private Func<HttpListenerRequest, (int Status, string Json)> _answer = _ => (200, "{\"success\":true}");
    private readonly ApiService _api;

    public ApiServiceTests()
    {
        // Binding to port 0 lets the OS pick a free port, and the probe is stopped straight away
        // so HttpListener can claim that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        // HttpListener prefixes must end with a slash, so the base address keeps one.
        var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        _listener.Prefixes.Add(url);
        _listener.Start();
        // The serve loop runs unawaited for the test's lifetime and ends when Dispose closes the
        // listener.
        _ = Task.Run(ServeAsync);

        // The address is stored and the base URL reset before the ApiService is built, so the
        // client aims at this test's listener. Clearing the session means a test has no token
        // unless it sets one.
        EncryptedConfig.SetApiUrl(url);
        AppConstants.ResetApiBaseUrl();
        SessionContext.Current.Clear();
        _api = new ApiService();
    }

    public void Dispose()
    {
        // Closing makes the pending GetContextAsync throw, which is how ServeAsync leaves its
        // loop.
        _listener.Close();
        SessionContext.Current.Clear();
    }

    private async Task ServeAsync()
    {
        while (true)
        {
            HttpListenerContext ctx;
            // Any exception from waiting for a request, including the one caused by closing the
            // listener, ends the loop.
            try { ctx = await _listener.GetContextAsync(); } catch { return; }
            // The whole body is read before answering so it can be stored for body checks such as
            // those in the session-start test.
            var body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
            lock (_hits) _hits.Add(new($"{ctx.Request.HttpMethod} {ctx.Request.Url!.PathAndQuery}", ctx.Request.Headers["Authorization"], body));
            // _answer runs on this loop's thread while the client is still awaiting, so a delegate
            // can change local state mid-request, as the pickup replay test does.
            var (status, json) = _answer(ctx.Request);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json";
            ctx.Response.OutputStream.Write(Encoding.UTF8.GetBytes(json));
            ctx.Response.Close();
        }
    }

    /// <summary>
    /// Refresh reply carrying token new and refresh token refresh-2, which the success case then
    /// expects to find in the session.
    /// </summary>
    private const string Refreshed =
        "{\"success\":true,\"data\":{\"token\":\"new\",\"refreshToken\":\"refresh-2\",\"user\":{}}}";

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task Expired_Token_Is_Refreshed_And_The_Call_Retried_Once(bool refreshSucceeds)
    {
        // Signs in with token old and refresh token refresh-1, so the first call carries Bearer
        // old.
        SessionContext.Current.SetPendingAuth("old", "u1", "User", "Admin", "refresh-1");
        // Only requests with Bearer new get data, and everything but the refresh route otherwise
        // gets 401. On success the GET with old gives 401, POST /auth/refresh gives 200 with the
        // new tokens, and the retried GET with new returns one entry. On failure the refresh gives
        // 401 and no retry follows.
        _answer = req => req.Url!.AbsolutePath == "/auth/refresh"
            ? (refreshSucceeds ? 200 : 401, refreshSucceeds ? Refreshed : "{}")
            : req.Headers["Authorization"] == "Bearer new"
                ? (200, "{\"success\":true,\"data\":[{\"licensePlate\":\"AB123\"}]}")
                : (401, "{}");

        var entries = await _api.GetBlacklistAsync();

        if (refreshSucceeds)
        {
            Assert.Equal("AB123", Assert.Single(entries!).LicensePlate);
            // Exactly three requests in this order prove a single refresh and a single retry, and
            // the header check shows that the retry used the new token.
            Assert.Equal(new[] { "GET /blacklist", "POST /auth/refresh", "GET /blacklist" }, _hits.Select(h => h.Request));
            Assert.Equal(new[] { "Bearer old", "Bearer new" }, _hits.Where(h => h.Request == "GET /blacklist").Select(h => h.Auth));
            Assert.Equal(("new", "refresh-2"), (SessionContext.Current.Token, SessionContext.Current.RefreshToken));
        }
        else
        {
            // The original 401 reaches the caller as a failure, and the session keeps its tokens.
            Assert.Null(entries);
            // Only two requests are made: after a failed refresh the call is not retried.
            Assert.Equal(new[] { "GET /blacklist", "POST /auth/refresh" }, _hits.Select(h => h.Request));
            Assert.Equal(("old", "refresh-1"), (SessionContext.Current.Token, SessionContext.Current.RefreshToken));
        }
    }

    /// <summary>
    /// A fixed id, so each expected route can spell it out in full.
    /// </summary>
    private static readonly Guid Id = Guid.Parse("11111111-2222-3333-4444-555555555555");

    /// <summary>
    /// Each call must send one request to its route with the session's bearer token. The audit call
    /// adds count=500 when no count is passed, and the report call puts both days in the query as
    /// year-month-day.
    /// </summary>
    [Theory]
    [InlineData("blacklist", "DELETE /blacklist/11111111-2222-3333-4444-555555555555")]
    [InlineData("floors", "PUT /floors/11111111-2222-3333-4444-555555555555")]
    [InlineData("spots", "PUT /spots/11111111-2222-3333-4444-555555555555/flag")]
    [InlineData("auth", "POST /auth/switch-parking/11111111-2222-3333-4444-555555555555")]
    [InlineData("clients", "POST /clients/version")]
    [InlineData("licence", "GET /api/license/status")]
    [InlineData("monthly", "GET /sessions/monthly/active")]
    [InlineData("audit", "GET /audit-logs/recent?count=500")]
    [InlineData("reports", "GET /reports?from=2025-03-01&to=2025-03-31")]
    public async Task Each_Route_Family_Is_Sent_To_Its_Route(string family, string expected)
    {
        SessionContext.Current.SetPendingAuth("tok", "u1", "User", "Admin");
        // The default arm covers the reports family. Each arm only starts its call, so the single
        // await below serves every return type.
        Task call = family switch
        {
            "blacklist" => _api.RemoveFromBlacklistAsync(Id),
            "floors"    => _api.RenameFloorAsync(Id, "Ground"),
            "spots"     => _api.SetFlagAsync(Id, true),
            "auth"      => _api.SwitchParkingAsync(Id),
            "clients"   => _api.SendClientVersionAsync(),
            "licence"   => _api.CheckLicenceAsync(),
            "monthly"   => _api.GetActiveMonthlySessionsAsync(),
            "audit"     => _api.GetRecentAuditLogsAsync(),
            _           => _api.GetReportAsync(new DateTime(2025, 3, 1), new DateTime(2025, 3, 31)),
        };
        // Return values are ignored: the default reply has no data, and only the request that was
        // sent is checked.
        await call;

        var hit = Assert.Single(_hits);
        Assert.Equal(expected, hit.Request);
        Assert.Equal("Bearer tok", hit.Auth);
    }

    [Fact]
    public async Task StartSession_Posts_The_Callers_Arguments_To_Sessions()
    {
        // The reply carries the new session id, which StartSessionAsync must return.
        _answer = _ => (200, $"{{\"success\":true,\"data\":{{\"id\":\"{Id}\"}}}}");

        var sessionId = await _api.StartSessionAsync(Id, "AB123", "Golf", "Ana", "555", true,
            PaymentMethod.Card, true, 40m, "ana@example.com", false, "Main St 1");

        Assert.Equal(Id, sessionId);
        var hit = Assert.Single(_hits);
        Assert.Equal("POST /sessions", hit.Request);
        // JsonElement.GetProperty is case-sensitive, so these checks also pin the PascalCase names
        // in the request body. GetString on PaymentMethod passes only if the enum is sent as its
        // name, and GetDecimal needs AmountPaid to be a JSON number.
        var body = JsonDocument.Parse(hit.Body).RootElement;
        Assert.True(body.GetProperty("IsMonthly").GetBoolean());
        Assert.Equal("Card", body.GetProperty("PaymentMethod").GetString());
        Assert.Equal(40m, body.GetProperty("AmountPaid").GetDecimal());
        Assert.Equal("ana@example.com", body.GetProperty("OwnerEmail").GetString());
        Assert.Equal("Main St 1", body.GetProperty("OwnerAddress").GetString());
    }

    [Fact]
    public async Task Quick_Check_In_Hands_On_The_Servers_Session_Id()
    {
        // CheckInAsync must lift the id out of data and return it as SessionId alongside Success.
        _answer = _ => (200, $"{{\"success\":true,\"data\":{{\"id\":\"{Id}\"}}}}");

        // Empty strings fill the trailing text arguments, which this test does not check.
        var response = await _api.CheckInAsync(Id, "AB123", PaymentMethod.Cash, SpotType.Standard, false, "", "", "", "", "", "");

        Assert.Equal((true, (Guid?)Id), (response.Success, response.SessionId));
    }

    [Fact]
    public async Task Each_Floors_Spots_Carry_That_Floors_Number()
    {
        // Two floors, numbered 0 and 2, with one and two spots; the spot objects carry no floor
        // number of their own.
        _answer = _ => (200, "{\"success\":true,\"data\":[{\"floorNumber\":0,\"spots\":[{\"spotLabel\":\"A1\"}]}," +
                             "{\"floorNumber\":2,\"spots\":[{\"spotLabel\":\"B1\"},{\"spotLabel\":\"B2\"}]}]}");

#pragma warning disable CS0618 // the main window loads its floors through this call
        var floors = await _api.GetAllFloorsAsync();
#pragma warning restore CS0618

        // Flattened in order, the spots must read 0, 2, 2, which shows that each spot takes the
        // number of the floor it was listed under.
        Assert.Equal(new[] { 0, 2, 2 }, floors!.SelectMany(f => f.Spots).Select(s => s.Floor));
    }

    [Fact]
    public async Task Service_Loads_And_Fails_Softly_While_No_Address_Is_Stored()
    {
        EncryptedConfig.Delete(lr.sr.GL());
        AppConstants.ResetApiBaseUrl();

        // With no stored address, a new ApiService must still be built, return null instead of
        // throwing, and send no request at all.
        Assert.Null(await new ApiService().GetBlacklistAsync());
        Assert.Empty(_hits);
    }

    /// <summary>
    /// Only a 403 counts as a refused licence (false). A 200 gives true, and any other failure,
    /// such as 500, gives null.
    /// </summary>
    [Theory]
    [InlineData(200, true)]
    [InlineData(403, false)]
    [InlineData(500, null)]
    public async Task Licence_Check_Refuses_Only_On_403(int status, bool? expected)
    {
        _answer = _ => (status, "{}");
        Assert.Equal(expected, await _api.CheckLicenceAsync());
    }

    [Theory]
    [InlineData("empty list")]
    [InlineData("false")]
    [InlineData("null")]
    public async Task An_Error_Status_Gives_The_Methods_Failure_Answer(string answer)
    {
        // A 500 with a failure body. Each method is checked against its own failure value: an
        // empty list, false, or null.
        _answer = _ => (500, "{\"success\":false,\"errors\":[\"boom\"]}");
        bool failed = answer switch
        {
            "empty list" => (await _api.GetActiveMonthlySessionsAsync()).Count == 0,
            "false"      => !await _api.SaveFloorShapesAsync(Id, "[]"),
            _            => await _api.FetchOfflineGrantAsync() is null,
        };
        Assert.True(failed);
    }

    [Fact]
    public async Task Paged_Invoices_Are_Read_With_Enums_As_Strings()
    {
        // A paged envelope: the method hands back only the items, and both enums arrive as their
        // names rather than numbers.
        _answer = _ => (200, "{\"success\":true,\"data\":{\"items\":[{\"invoiceNumber\":\"F-1\"," +
                             "\"direction\":\"TenantToCustomer\",\"status\":\"Paid\"}],\"totalCount\":1}}");

        var invoice = Assert.Single(await _api.GetMyIssuedInvoicesAsync());

        // The single request goes to /invoices/my with no query string.
        Assert.Equal("GET /invoices/my", Assert.Single(_hits).Request);
        Assert.Equal(("F-1", InvoiceDirection.TenantToCustomer, InvoiceStatus.Paid),
            (invoice.InvoiceNumber, invoice.Direction, invoice.Status));
    }

    /// <summary>Answers ApiService.Instance too, with the local database ready and a tenant of its own signed in.</summary>
    private Guid ServeInstanceSignedIn()
    {
        // A second prefix on the running listener, so static services that call
        // ApiService.Instance also reach this test's loop.
        _listener.Prefixes.Add(TestHome.ApiUrl);
        // The local database must exist before the static services read or write their tables.
        LocalUserCacheService.EnsureCreated();
        // A fresh tenant per call keeps rows left by other tests out of this test's queries.
        var tenant = Guid.NewGuid();
        SessionContext.Current.SetAuth("tok", "u1", tenant, "Operator", "Admin");
        return tenant;
    }

    [Theory]
    [InlineData(200, false)] // the server's blacklist is empty: the local copy is cleared
    [InlineData(500, true)]  // the server can't be read: the local copy stays
    public async Task Blacklist_Sync_Follows_The_Servers_List(int status, bool stillBlacklisted)
    {
        // Seeds one local blacklist row for the signed-in tenant, then syncs against a server
        // whose list is empty.
        var tenant = ServeInstanceSignedIn();
        using (var db = new LocalDbContext())
        {
            db.Blacklist.Add(new LocalBlacklistEntry { TenantId = tenant.ToString(), ServerId = Id.ToString(), LicensePlate = "WX 12345", Reason = "unpaid" });
            db.SaveChanges();
        }
        _answer = _ => (status, "{\"success\":true,\"data\":[]}");

        await LocalBlacklistService.SyncFromServerAsync();

        // The lookup uses lower case against the stored WX 12345, so the 500 case passing shows
        // that the match ignores letter case.
        Assert.Equal(stillBlacklisted, LocalBlacklistService.Check("wx 12345").blacklisted);
    }

    /// <summary>
    /// Assert.Single fails if the spot has no queue row or more than one, so every caller also
    /// proves that the replay neither added nor dropped rows.
    /// </summary>
    private static OfflineQueueEntry QueuedEntry(Guid spot)
    {
        using var db = new LocalDbContext();
        return Assert.Single(db.OfflineQueue.Where(e => e.SpotApiId == spot.ToString()));
    }

    [Fact]
    public async Task Queue_Replay_Keeps_A_Release_Whose_Session_The_Server_Did_Not_End()
    {
        ServeInstanceSignedIn();
        var spot = Guid.NewGuid();
        // One queued release, where only a request path ending in /end fails, with a 500.
        OfflineSyncService.EnqueueRelease(spot, Id, PaymentMethod.Cash, true, 5m);
        _answer = req => (req.Url!.AbsolutePath.EndsWith("/end") ? 500 : 200, "{\"success\":true}");

        // After one replay the release must still be pending with one retry counted, instead of
        // being removed as if the session had ended.
        await OfflineSyncService.ProcessQueueAsync();

        var entry = QueuedEntry(spot);
        Assert.Equal((OfflineQueueStatus.Pending, 1), (entry.Status, entry.RetryCount));
    }

    [Fact]
    public async Task Queue_Replay_Keeps_A_Pickup_Made_While_Its_Park_Was_Sent_As_A_Release_Of_The_New_Session()
    {
        ServeInstanceSignedIn();
        var spot = Guid.NewGuid();
        // Queues an offline park; the server will answer its POST /sessions with session id Id.
        OfflineSyncService.EnqueuePark(spot, "WX 12345", "Golf", "Jan", "", "", "", false, PaymentMethod.Cash, false, 0m, null, null, SpotType.Standard);
        _answer = req =>
        {
            // The car leaves while the server is taking its park.
            if (req.HttpMethod == "POST" && req.Url!.AbsolutePath == "/sessions")
                OfflineSyncService.TryConvertPendingParkToClose(spot, PaymentMethod.Card, true, 12.5m);
            return (200, $"{{\"success\":true,\"data\":{{\"id\":\"{Id}\"}}}}");
        };

        await OfflineSyncService.ProcessQueueAsync();

        var entry = QueuedEntry(spot);
        // The row must end as a pending release rather than synced. Its payload names the new
        // server session and carries the 12.5 taken at pickup.
        Assert.Equal((OfflineQueueOps.Release, OfflineQueueStatus.Pending), (entry.OperationType, entry.Status));
        Assert.Contains(Id.ToString(), entry.Payload);
        Assert.Contains("12.5", entry.Payload);
    }
}
