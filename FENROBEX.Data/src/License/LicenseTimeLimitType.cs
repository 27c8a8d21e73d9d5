using System.ComponentModel;

namespace FENROBEX.Data.License
{
    /// <summary>
    /// NoLimit is 0, so the default value means no time limit.
    /// </summary>
    public enum LicenseTimeLimitType : int
    {
        [Description("No Limit")]
        NoLimit = 0,
        [Description("Periodic")]
        Periodic = 1,
        // Names the server and other parts use.
        Unlimited = 2,
        Limited = 3
    }
}
