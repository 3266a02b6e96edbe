namespace ParkingManager.Services;

/// <summary>
/// The currency shown beside amounts: the company profile's currency, or EUR (the company form's
/// default) while no profile is loaded.
/// </summary>
public static class CurrencyService
{
    public static string Symbol => SessionContext.Current.Profile?.Currency ?? "EUR";
}
