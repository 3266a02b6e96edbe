namespace ParkingManagement.Shared.Requests.Tickets;

/// <summary>Issues a ticket for a spot at the given entry time.</summary>
public record IssueTicketRequest(string Token, string SpotId, DateTime EntryTime);
