/*
 * Adapts the shared EventManager to one node: it passes the node as parent and checks component
 * names against that node's physical name.
 */
using System;
using System.Collections.Generic;
using FENROBEX.SolsaVel;
using FENROBEX.Logger;
using FENROBEX.DAL;
using FENROBEX.Node.DAL.Request;
using FENROBEX.Server.Common.Data.Event;


namespace FENROBEX.Node
{
    /// <summary>
    /// Node EventManager.
    /// Provide Event management functionality for the Node
    /// </summary>
    /// \ingroup FENROBEXServerNode
    public class NodeEventManager : EventManager
    {
        /// <summary>
        /// The node is passed up as the base component together with the logger, DAL, data root and
        /// the shared global object map.
        /// </summary>
        public NodeEventManager(FENROBEXNode ParentComponent, SolsaVelLog Logger, IDAL DAL, string DataRootDirectory, Dictionary<string, WeakReference> prmGlobalObjects)
            : base((SolsaVelBase)ParentComponent, Logger, DAL, DataRootDirectory, prmGlobalObjects)
        {
        }

        /// <summary>
        /// Check PhysicalName
        /// </summary>
        public override bool CheckComponentExists(string PhysicalName)
        {
            // The base Parent is cast back to FENROBEXNode. The match is an exact, case-sensitive
            // comparison of the node's PhysicalName.
            return ((FENROBEXNode)base.Parent).PhysicalName.Equals(PhysicalName);
        }

        protected override EventBase GetEvent(int EventID, string NodePhysicalName)
        {
            throw new NotImplementedException("Not Implement GetEvent method in NodeEventManager.");
        }
    }
}
