/*
 * Describes a user as a record: identity, role, optional tenant, approval, lockout and audit
 * fields, plus tenant summaries; FullName is derived, not stored.
 */
using ParkingManager.DataModel.Enums;

namespace ParkingManagement.Shared.DTOs;

public record UserDto
{
    public Guid Id { get; init; }
    public string Email { get; init; } = string.Empty;
    public string FirstName { get; init; } = string.Empty;
    public string LastName { get; init; } = string.Empty;
    /// <summary>
    /// Recomputed on each read and not trimmed, so a blank part leaves a stray space.
    /// </summary>
    public string FullName => $"{FirstName} {LastName}";
    public UserRole Role { get; init; }
    public Guid? TenantId { get; init; }

    // Approval state
    public bool IsActive { get; init; }
    public bool IsApproved { get; init; }
    public bool PreviouslyApproved { get; init; }
    public DateTime? ApprovedAt { get; init; }
    public string? TenantNote { get; init; }

    // Login / lockout
    public DateTime? LastLoginAt { get; init; }
    public DateTime? LoginLockedUntil { get; init; }
    public int FailedLoginAttempts { get; init; }

    // Audit
    public DateTime CreatedAt { get; init; }
    public string? AdminNote { get; init; }

    // Tenants of this user
    public List<TenantSummaryDto> Tenants { get; init; } = new();
}
