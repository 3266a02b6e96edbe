namespace ParkingManagement.Shared.DTOs;

/// <summary>
/// Per-user counts of entries and exits, with revenue, keyed in the report by user.
/// </summary>
public record UserSessionStats
{
    public int Entries { get; init; }
    public int Exits { get; init; }
    public decimal Revenue { get; init; }
}

/// <summary>
/// Record of session totals between From and To, with revenue split into paid and pending amounts.
/// </summary>
public record ReportDto
{
    public DateTime From { get; init; }
    public DateTime To { get; init; }
    public int TotalSessions { get; init; }
    public int ActiveSessions { get; init; }
    public int CompletedSessions { get; init; }
    public int PaidSessions { get; init; }
    public int UnpaidSessions { get; init; }
    public decimal TotalRevenue { get; init; }
    public decimal PendingRevenue { get; init; }
    /// <summary>
    /// Stored as a double of hours, so ninety minutes reads 1.5.
    /// </summary>
    public double AverageDurationHours { get; init; }
    public int TotalLoyaltyPointsEarned { get; init; }

    /// <summary>Sessions grouped by floor name.</summary>
    public Dictionary<string, int> SessionsByFloor { get; init; } = new();

    /// <summary>Revenue grouped by floor name.</summary>
    public Dictionary<string, decimal> RevenueByFloor { get; init; } = new();

    /// <summary>Sessions grouped by payment method.</summary>
    public Dictionary<string, int> SessionsByPaymentMethod { get; init; } = new();

    /// <summary>Sessions grouped by space type.</summary>
    public Dictionary<string, int> SessionsBySpotType { get; init; } = new();

    /// <summary>Sessions and revenue grouped by user (entries / exits).</summary>
    public Dictionary<string, UserSessionStats> SessionsByUser { get; init; } = new();
}
