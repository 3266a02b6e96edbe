using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ParkingManager.LocalDb.Migrations
{
    /// <summary>
    /// Binds this migration to LocalDbContext; the attribute ID sets its apply order.
    /// </summary>
    [DbContext(typeof(LocalDbContext))]
    [Migration("20260717232306_InitialLocalSchema")]
    public class InitialLocalSchema : Migration
    {
    }
}
