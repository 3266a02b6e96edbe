namespace ParkingManager.DataModel.Enums
{
    /// <summary>
    /// How an invoice's letterhead is rendered on the A4 preview + printout.
    /// The dialog defaults to the tenant's setting, but the operator can flip
    /// it per-dialog so a single invoice can be issued with either kind of
    /// header without changing tenant-level defaults.
    /// </summary>
    public enum InvoiceLetterheadMode
    {
        /// <summary>Text layout from TenantProfile (Name + Tax ID + Address + …).
        /// Renders the PredefinedLetterhead image at left and overlays the
        /// tenant data on the right half of the strip.</summary>
        Predefined = 0,

        /// <summary>Tenant-uploaded image — drawn verbatim across the full
        /// strip width with a top accent bar above. Useful for tenants who
        /// have a designed header (logo + custom layout) that they want
        /// invoices to use exactly as designed.</summary>
        CustomImage = 1
    }
}
