namespace ParkingManager.LocalDb.Entities;

/// <summary>The revenue entered for one tenant on one day.</summary>
public class LocalDailyRevenue
{
    public int Id { get; set; }
    public string TenantId { get; set; } = string.Empty;
    public DateTime Date { get; set; }
    public decimal Amount { get; set; }
    public DateTime UpdatedAt { get; set; }
}
