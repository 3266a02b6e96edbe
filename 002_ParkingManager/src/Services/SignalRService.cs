using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using ParkingManagement.Shared.Constants;

namespace ParkingManager.Services;

/// <summary>
/// Conecta con el hub compartido de SignalR para recibir en tiempo real los cambios
/// de estado de las plazas. El JWT de la sesión se entrega al hub mediante
/// <c>AccessTokenProvider</c>.
/// </summary>
public sealed class SignalRService
{
    /// <summary>
    /// One instance for the process, so every subscriber shares a single hub connection.
    /// </summary>
    public static readonly SignalRService Instance = new();

    private HubConnection? _connection;
    private Action<Guid, string, bool>? _onSpotUpdated;
    /// <summary>
    /// The handlers live here rather than on the HubConnection, so subscribers stay attached when
    /// ConnectAsync throws the connection away and builds a new one.
    /// </summary>
    public event Action<Guid, string, bool>? SpotUpdated
    {
        add => _onSpotUpdated += value;
        remove => _onSpotUpdated -= value;
    }

    private void HandleSpotUpdated(SpotUpdatedPayload p) => _onSpotUpdated?.Invoke(p.SpotId, p.SpotNumber, p.IsOccupied);

    private sealed class SpotUpdatedPayload
    {
        public Guid SpotId { get; set; }
        public string SpotNumber { get; set; } = string.Empty;
        public bool IsOccupied { get; set; }
    }

    public async Task ConnectAsync(CancellationToken ct = default)
    {
        // Only a Connected hub returns early. A hub that is Connecting or Reconnecting is torn
        // down and rebuilt.
        if (_connection?.State == HubConnectionState.Connected) return;

        // Siempre un hub nuevo: el JWT puede haber caducado o la sesión haber
        // rotado, así que no reutilizamos el objeto.
        await DisconnectAsync();

        var url = AppConstants.ApiBaseUrl + SignalREvents.HubPath;

        _connection = new HubConnectionBuilder()
            .WithUrl(url, options =>
            {
                // The provider runs when the client connects, so it reads the session token
                // current at that moment rather than at build time.
                options.AccessTokenProvider = () =>
                    Task.FromResult<string?>(SessionContext.Current.Token);
            })
            .WithAutomaticReconnect()
            .Build();

        // The handler is registered before StartAsync so no update that arrives right after the
        // connection opens is missed.
        _connection.On<SpotUpdatedPayload>(SignalREvents.SpotUpdated, HandleSpotUpdated);

        // If start fails, the hub stays disconnected and a later ConnectAsync call rebuilds it.
        try { await _connection.StartAsync(ct); } catch { }
    }

    public async Task DisconnectAsync()
    {
        if (_connection is null) return;
        // _connection is cleared even if stop or dispose throws, so the next connect always starts
        // from a fresh object.
        try { await _connection.StopAsync(); await _connection.DisposeAsync(); }
        catch { }
        finally { _connection = null; }
    }
}
