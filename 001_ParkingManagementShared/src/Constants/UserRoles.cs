/*
 * Defines four role names as string constants and ranks them from Operator (1) to SuperAdmin (4),
 * so roles can be compared numerically.
 */
namespace ParkingManagement.Shared.Constants;

public static class UserRoles
{
    public const string Operator   = "Operator";
    public const string Manager    = "Manager";
    public const string TenantAdmin = "TenantAdmin";
    public const string SuperAdmin = "SuperAdmin";

    /// <summary>
    /// Lookups are case-sensitive, since this dictionary uses the default string comparer.
    /// </summary>
    public static readonly IReadOnlyDictionary<string, int> Ranks = new Dictionary<string, int>
    {
        [Operator]    = 1,
        [Manager]     = 2,
        [TenantAdmin] = 3,
        [SuperAdmin]  = 4,
    };
}
