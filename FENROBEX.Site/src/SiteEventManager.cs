/*
 * Resolves site components for the event manager through the parent site's component registry, and
 * assumes the parent is a FENROBEXSite. The existence check asks the registry directly. Event
 * lookup resolves the node name to a node proxy and asks that node for the event by ID.
 */
using System;
using System.Collections.Generic;
using FENROBEX.DAL;
using FENROBEX.Logger;
using Tag = FENROBEX.Logger.LogTag;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;

using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using System.IO.Compression;

namespace FENROBEX.Site
{
    public class SiteEventManager : SolsaVel.EventManager
    {
        public SiteEventManager(FENROBEXSite ParentComponent, SolsaVelLog Logger, IDAL DAL, string DataRootDirectory, Dictionary<string, WeakReference> prmGlobalObjects)
            : base(ParentComponent, Logger, DAL, DataRootDirectory, prmGlobalObjects)
        {
        }


        public override bool CheckComponentExists(string PhysicalName)
        {
            return ((FENROBEXSite)_Parent)._Components.ComponentExists(PhysicalName);
        }

        /// <summary>
        /// GetNode runs outside the try, so a failure there is thrown as is. Only a failure from
        /// node.GetEvent is logged and rethrown wrapped with the event ID and node name.
        /// </summary>
        protected override FENROBEX.Server.Common.Data.Event.EventBase GetEvent(int EventID, string NodePhysicalName)
        {
            FENROBEX.Server.Common.SolsaVel.IPQSNode node = GetNode(NodePhysicalName);
            
            try
            {
                return node.GetEvent(EventID);
            }
            catch (Exception ex)
            {
                string errorMsg = EventID + " that originated at '" + NodePhysicalName + "'. Event could not be retrieved.";
                _Logger.Report(LogType.Error, errorMsg, SolsaVelLog.TagList(Tag.Site), ex, "system");
                throw new Exception(errorMsg, ex);
            }
        }

        /// <summary>
        /// Two cases give the same "does not exist" message: a name missing from the registry, and
        /// a component that is not an IPQSNode. Both are logged before throwing.
        /// </summary>
        private FENROBEX.Server.Common.SolsaVel.IPQSNode GetNode(string NodePhysicalName)
        {
            FENROBEX.Server.Common.SolsaVel.ISolsaVelBase component;

            if (!((FENROBEXSite)_Parent)._Components.TryGetComponentProxy(NodePhysicalName, out component))
            {
                string errorMsg = "Component " + NodePhysicalName + " does not exist";
                _Logger.Report(LogType.Error, errorMsg, SolsaVelLog.TagList(Tag.Site), "system");
                throw new Exception(errorMsg);
            }

            FENROBEX.Server.Common.SolsaVel.IPQSNode node = component as FENROBEX.Server.Common.SolsaVel.IPQSNode;
            if (node == null)
            {
                string errorMsg = "Component " + NodePhysicalName + " does not exist";
                _Logger.Report(LogType.Error, errorMsg, SolsaVelLog.TagList(Tag.Site), "system");
                throw new Exception(errorMsg);
            }

            return node;
        }


    }
}
