namespace ParkingManager.DataModel.Enums;

/// <summary>
/// Identifies the tenant field that a service is "linked" to. While linked,
/// saving a new value to that field forces a managed update to the service's
/// NetPrice on the next save so the row tracks the configured rate.
///
/// The long-term goal is for every entry under Setări → Prețuri fixe to
/// be linkable in the same way; for now only MonthlyRate is wired up. New
/// values can be added here as more fields are extended.
/// </summary>
public enum PricingSyncField
{
    /// <summary>No link — service is a free-standing line item, NetPrice is
    /// the user's manual input always.</summary>
    None = 0,

    /// <summary>Service tracks the tenant's MonthlyRate (Setări → Tarifare
    /// → Preţ pentru Abonament Lunar). Saving a new value to that field
    /// forces the linked service's NetPrice to match — preserving VAT
    /// rate, type, and unit.</summary>
    MonthlyRate = 1
}
