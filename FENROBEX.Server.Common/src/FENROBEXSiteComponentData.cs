using System;
using System.Runtime.Serialization;
using FENROBEX.Server.Common.SolsaVel;

namespace FENROBEX.Server.Common
{
    /// <summary>
    /// What a site keeps about one of its components: its name, type, logical parent and URL, its
    /// position on the site map (X1, Y1, X2, Y2) and the last event the site took from it.
    /// </summary>
    [DataContract]
    public class FENROBEXSiteComponentData
    {
        [DataMember] public string PhysicalName { get; set; }
        [DataMember] public SolsaVelType ComponentType { get; set; }
        [DataMember] public string LogicalParent { get; set; }
        [DataMember] public string URL { get; set; }
        [DataMember] public double X1 { get; set; }
        [DataMember] public double Y1 { get; set; }
        [DataMember] public double X2 { get; set; }
        [DataMember] public double Y2 { get; set; }
        [DataMember] public int LastEventID { get; set; }
        [DataMember] public DateTime LastEventIDCheck { get; set; }
        [DataMember] public DateTime LastEventIDUpdate { get; set; }
    }
}
