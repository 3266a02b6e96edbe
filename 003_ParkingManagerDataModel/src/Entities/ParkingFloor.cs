/*
 * A named, numbered floor of a tenant's car park, owning its spots and optional layout text.
 */
namespace ParkingManager.DataModel.Entities;

public class ParkingFloor : Common.TenantEntity
{
    public string Name { get; set; } = string.Empty;
    public int FloorNumber { get; set; }
    public string? ShapesJson { get; set; } // serialized canvas items
    public Tenant Tenant { get; set; } = null!;
    public ICollection<ParkingSpot> Spots { get; set; } = new List<ParkingSpot>();
}
