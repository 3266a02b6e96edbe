using ParkingManager.DataModel.Enums;

namespace ParkingManagement.Shared.Requests.Sessions;

/// <summary>
/// Ends a session.
///
/// EndTime:
///   null = not set
///   set  = explicit end time
///
/// AmountOverride:
///   null = no override
///   set  = operator manually edited the price
/// </summary>
public class EndSessionRequest
{
    /// <summary>Whether the session is paid.</summary>
    public bool IsPaid { get; set; } = true;

    /// <summary>Explicit end time.</summary>
    public DateTime? EndTime { get; set; } = null;

    /// <summary>
    /// Sent even when IsPaid is false.
    /// </summary>
    public PaymentMethod PaymentMethod { get; set; }

    /// <summary>Manual price override.</summary>
    public decimal? AmountOverride { get; set; }
}
