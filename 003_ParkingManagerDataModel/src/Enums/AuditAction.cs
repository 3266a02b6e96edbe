namespace ParkingManager.DataModel.Enums
{
    /// <summary>
    /// Actions written to the audit log. New values go at the end so existing values keep their
    /// numeric IDs.
    /// </summary>
    public enum AuditAction
    {
        /// <summary>
        /// Order matters: inserting or reordering members renumbers every later value and changes
        /// how stored audit rows read.
        /// </summary>
        SpotAdded,
        SpotRemoved,
        StatusChanged,
        SessionStarted,
        SessionEnded,
        PaymentReceived,
        LayoutSaved,
        LayoutLoaded,
        UserLogin,
        UserLogout,
        TenantCreated,
        TenantBlocked,
        TenantUnblocked,
        PricingChanged,
        UserCreated,
        UserDeactivated,
        UserApproved,
        UserRejected,
        UserDeleted,
        UserRestored,
        UserAddedToTenant,
        UserRemovedFromTenant,
        TenantJoined,
        TenantDeleted,
        UserUpdated,
        UserRightsUpdated,
        UserRoleChanged,
        LicenseGraceExtended,
        TenantBlockedByLicense,
        SubscriptionRenewed,
        TenantRestored,
        TenantAutoRenewed,
        InvoiceCreated,
        InvoicePaid,
        ServiceCreated,
        ServiceUpdated,
        ServiceDeleted,
        SettingsChanged,
        ProfileChanged,
        PasswordReset,
        // Customer database actions (added at the end so existing audit-log
        // values keep their numeric IDs).
        CustomerCreated,
        CustomerUpdated,
        CustomerDeleted,
        // Permanent-deletion actions — distinct from the soft-delete variants
        // above so the audit log can show which level of deletion happened.
        UserPermanentlyDeleted,
        TenantPermanentlyDeleted,
        InvoiceDeleted,
        InvoiceRestored,
        InvoicePermanentlyDeleted,
        CustomerRestored,
        CustomerPermanentlyDeleted,
        FloorAdded,
        ShiftOpened,
        ShiftClosed
    }
}
