/*
 * Immutable positional record holding an issued ticket's token, spot and times.
 */
namespace ParkingManagement.Shared.DTOs;

public record IssuedTicketDto(string Token, string SpotId, DateTime EntryTime, DateTime IssuedAt);
