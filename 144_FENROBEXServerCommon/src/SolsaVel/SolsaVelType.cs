using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.SolsaVel
{
    /// <summary>
    /// Defines types of FENROBEX components
    /// </summary>
    [DataContractAttribute()]
    public enum SolsaVelType
    {
        /// <summary>
        /// Point of Presence Node
        /// </summary>
        [EnumMember()]
        PNode = 1,
        /// <summary>
        /// FENROBEX Site
        /// </summary>
        [EnumMember()]
        Site = 2,
        /// <summary>
        /// FENROBEX Server
        /// </summary>
        [EnumMember()]
        Server = 3,
        /// <summary>
        /// FENROBEX Manager
        /// </summary>
        [EnumMember()]
        Manager = 4,
        // Names the server and other parts use.
        Node = 5
    }
}
