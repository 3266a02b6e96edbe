/*
 * Ticket store on the generic repository, plus a token lookup whose result may be null.
 */
using ParkingManager.DataModel.Entities;

namespace ParkingManager.DataModel.Interfaces
{
    public interface IIssuedTicketRepository : IRepository<IssuedTicket>
    {
        Task<IssuedTicket?> FindByTokenAsync(string token, CancellationToken ct = default);
    }
}
