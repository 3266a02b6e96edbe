/*
 * Reports three deletion counts; Total is computed on each read, e.g. 2 + 3 + 1 gives 6.
 */
namespace ParkingManagement.Shared.DTOs;

public class TokenCleanupResultDto
{
    public int RefreshTokensDeleted { get; init; }
    public int PasswordResetTokensDeleted { get; init; }
    public int UserApprovalTokensDeleted { get; init; }
    public int Total => RefreshTokensDeleted + PasswordResetTokensDeleted + UserApprovalTokensDeleted;
}
