/*
 * Carries a customer's id and full name; the name defaults to empty.
 */
namespace ParkingManagement.Shared.DTOs;

public record CustomerDto
{
    public Guid Id { get; init; }
    public string FullName { get; init; } = string.Empty;
}
