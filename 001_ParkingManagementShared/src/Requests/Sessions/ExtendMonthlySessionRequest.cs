using ParkingManager.DataModel.Enums;

namespace ParkingManagement.Shared.Requests.Sessions;

/// <summary>
/// Extends (renews) a monthly session.
/// </summary>
public class ExtendMonthlySessionRequest
{
    /// <summary>Amount paid for the renewal.</summary>
    public decimal AmountPaid { get; set; }

    /// <summary>
    /// AmountPaid has no range check; zero or negative values pass validation.
    /// </summary>
    public PaymentMethod PaymentMethod { get; set; }

    /// <summary>
    /// Whether the renewal is paid.
    /// </summary>
    public bool IsPaid { get; set; } = true;
}
