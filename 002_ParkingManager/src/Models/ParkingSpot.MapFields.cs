using System.Text.Json.Serialization;

namespace ParkingManager.Models;

/// <summary>
/// What the main window's map keeps on a spot beside the server's fields: the owner's extra
/// details, the section map's ramp and badge state, and the claim data of a printed ticket.
/// </summary>
public partial class ParkingSpot
{
    public string Name { get; set; } = string.Empty;
    public string Color { get; set; } = string.Empty;
    public string OwnerTC { get; set; } = string.Empty;
    public string OwnerAddress { get; set; } = string.Empty;
    public string OwnerCompany { get; set; } = string.Empty;
    public bool IsSubscriber { get; set; }
    public bool IsDisabled { get; set; }

    /// <summary>The same state as <see cref="IsHourly"/>, read the other way round.</summary>
    [JsonIgnore]
    public bool IsMonthly { get => !IsHourly; set => IsHourly = !value; }
    public bool? UnkownMonthDuration { get; set; }
    public int MonthsNumber { get; set; }
    public bool IsExpanded { get; set; }
    public ParkingSession? CurrentSession { get; set; }
    public string ReservedForPlate { get; set; } = string.Empty;
    public string ReservedReason { get; set; } = string.Empty;

    // Section map: neighbour numbers, ramps and badges.
    public string NumberRight { get; set; } = string.Empty;
    public string NumberLeft { get; set; } = string.Empty;
    public string NumberBot { get; set; } = string.Empty;
    public string NumberUp { get; set; } = string.Empty;
    public bool? ContainsRamp { get; set; }
    public bool IsBiggerY { get; set; }
    public string? RampTypeConfigTop { get; set; }
    public string? RampTypeConfigLeft { get; set; }
    public string? RampTypeConfigRight { get; set; }
    public string? RampTypeConfigDown { get; set; }
    [JsonIgnore]
    public List<RampSpec> RampsSpec { get; } = new();
    public string BadgeHideG { get; set; } = "Visible";
    public string BadgeHideY { get; set; } = "Visible";
    public string BadgeHideR { get; set; } = "Visible";
    public string BadgeHideB { get; set; } = "Visible";
    public bool EmergencyBlocked { get; set; }

    // Claim data of the ticket printed for this spot.
    public string? ClaimPin { get; set; }
    public string? ClaimToken { get; set; }
    public string? ClaimBarcode { get; set; }
    public string? ClaimLogo { get; set; }
    public string? PendingClaimToken { get; set; }
    public string? PrintedClaimToken { get; set; }
    public bool BarcodeConfigured { get; set; }
    public string? BarcodeFormat { get; set; }
    public DateTime? ApiUpdatedAt { get; set; }

    /// <summary>Tells every binding to read the spot again, after its fields were copied in.</summary>
    public void NotifyAllPropertyChanges() => OnPropertyChanged(string.Empty);
}
