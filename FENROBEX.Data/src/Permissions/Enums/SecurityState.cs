namespace FENROBEX.Data.Permissions.Enums
{
    /// <summary>
    /// The result of of IsActionValid request
    /// </summary>
    public enum SecurityState
    {
        /// <summary>
        /// Only Valid signals success; every other member is a denial or failure reason.
        /// </summary>
        NoLicense,
        LicenseExpired,
        NoUserPermissions, // don't have permission for selected component.
        Valid,
        WindowsUserShouldBeAdmin,
        Uknown,
        Default,
        Enable,
        ShoulBeAdmin,
        Unavailable,
        AddOnNotEnabled,
        FeatureUnavailable,
        None,
        Readable,
        Writeable,
        // Names the server and other parts use.
        Password,
        Allowed,
        Denied,
        ALLOW
    }
}
