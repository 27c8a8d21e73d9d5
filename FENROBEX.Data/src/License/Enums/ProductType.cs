using System.ComponentModel;

namespace FENROBEX.Data.License.Enums
{
    /// <summary>
    /// Values are implicit: FENROBEX is 0, Device is 1, NetworkPlan is 2 and PushServer is 3.
    /// </summary>
    public enum ProductType : int
    {
        [Description("FENROBEX")]
		FENROBEX,
        [Description("Device")]
        Device,
        [Description("NetworkPlan")]
        NetworkPlan,
        [Description("PushServer")]
        PushServer,
        // Names the server and other parts use.
        ForQscadaServer,
        ForPushServer,
        Unknown,
        LocalAnalysis
    }
}
