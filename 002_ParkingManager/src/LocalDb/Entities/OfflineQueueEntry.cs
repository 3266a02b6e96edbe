namespace ParkingManager.LocalDb.Entities;

/// <summary>An operation made while the server was unreachable, replayed in CreatedAt order.</summary>
public class OfflineQueueEntry
{
    public int Id { get; set; }
    public string TenantId { get; set; } = string.Empty;
    public string OperationType { get; set; } = string.Empty;
    public string SpotApiId { get; set; } = string.Empty;
    public string Payload { get; set; } = string.Empty;
    public DateTime CreatedAt { get; set; }
    public OfflineQueueStatus Status { get; set; }
    public int RetryCount { get; set; }
    public string? LastError { get; set; }
}

/// <summary>Stored as its name.</summary>
public enum OfflineQueueStatus { Pending, Done, Failed }

/// <summary>The values of OfflineQueueEntry.OperationType.</summary>
public static class OfflineQueueOps
{
    public const string Park = "Park";
    public const string Release = "Release";
    public const string Update = "Update";
    public const string ParkAndClose = "ParkAndClose";
}
