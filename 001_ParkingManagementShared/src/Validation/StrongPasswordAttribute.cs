using System.ComponentModel.DataAnnotations;

// Project-wide strong password validator.
//
// Rule: at least 8 characters and one uppercase, one lowercase and one digit.
namespace ParkingManagement.Shared.Validation;

/// <summary>
/// Validates a plain password string against the project strong-password policy. NOT for hashed
/// values and NOT for persisted data — it inspects only the raw value at the input boundary.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
public sealed class StrongPasswordAttribute : ValidationAttribute
{
    /// <summary>
    /// Runs once per annotated member during DataAnnotations validation. The error lists every
    /// unmet rule at once, so a user sees all gaps in a single round trip.
    /// </summary>
    protected override ValidationResult? IsValid(object? value, ValidationContext context)
    {
        // Null, non-string and empty values pass here so this attribute never duplicates the
        // Required message.
        if (value is not string password || password.Length == 0)
            return null; // nothing provided -> [Required] (where present) reports it

        // Example: "abc" fails length, uppercase and digit, giving three entries in one joined
        // message.
        var missing = new List<string>();
        if (password.Length < 8) missing.Add("najmanje 8 znakova");
        // char.IsUpper and char.IsLower accept any Unicode letter case, so letters outside A-Z
        // also satisfy these checks.
        if (!password.Any(char.IsUpper)) missing.Add("jedno veliko slovo (A-Z)");
        if (!password.Any(char.IsLower)) missing.Add("jedno malo slovo (a-z)");
        // char.IsDigit accepts Unicode decimal digits, not only 0-9.
        if (!password.Any(char.IsDigit)) missing.Add("jednu cifru (0-9)");

        return missing.Count == 0
            ? ValidationResult.Success
            : new ValidationResult("Lozinka mora sadržavati: " + string.Join(", ", missing) + ".");
    }
}
