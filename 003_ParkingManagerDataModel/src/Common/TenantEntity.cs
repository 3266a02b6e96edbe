/*
 * Base entity extended with the Guid of its owning tenant.
 */
using System;

namespace ParkingManager.DataModel.Common;

public abstract class TenantEntity : BaseEntity
{
    public Guid TenantId { get; set; }
}
