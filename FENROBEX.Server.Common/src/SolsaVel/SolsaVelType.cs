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
        Node = 5,
        DatabaseServer = 6,
        Computer = 7,
        FENROBEXServer = 8,
        FENROBEXEnvironment = 9,
        FENROBEXSun = 10,
        FENROBEXGeneva = 11,
        FENROBEXUniverse = 12,
        Generator = 13,
        ClusterStructureManager = 14,
        ClusterStructureDatabase = 15
    }
}
