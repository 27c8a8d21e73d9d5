/*
 * Server-side event manager that passes its arguments unchanged to EventManager, answers every
 * component-existence check with true, and throws NotImplementedException for any single-event
 * lookup.
 */
using System;
using System.Collections.Generic;
using FENROBEX.SolsaVel;
using FENROBEX.Logger;
using FENROBEX.DAL;
using FENROBEX.Server.Common.Data.Event;

namespace FENROBEX.Server
{
    public class ServerEventManager : EventManager
    {
        public ServerEventManager(FENROBEXServer ParentComponent, SolsaVelLog Logger, IDAL DAL,
            String DataRootDirectory, Dictionary<string, WeakReference> prmGlobalObjects)
            : base(ParentComponent, Logger, DAL, DataRootDirectory, prmGlobalObjects)
        {
        }

        /// <summary>
        /// Any name, including null or empty, counts as existing.
        /// </summary>
        public override bool CheckComponentExists(string PhysicalName)
        {
            return true;
        }			

        protected override EventBase GetEvent(int EventID, string NodePhysicalName)
        {
            throw new NotImplementedException("Not Implement GetEvent method in ServerEventManager.");
        }
    }
}
