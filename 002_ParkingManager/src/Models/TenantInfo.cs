namespace ParkingManager.Models;

/// <summary>A tenant as the main window's tenant list keeps it.</summary>
public class TenantInfo
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
}
