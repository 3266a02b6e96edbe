namespace ParkingManager.LocalDb.Entities;

/// <summary>A tenant kept in the local settings file, in the operator's order.</summary>
public class LocalTenant
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public int SortOrder { get; set; }
}
