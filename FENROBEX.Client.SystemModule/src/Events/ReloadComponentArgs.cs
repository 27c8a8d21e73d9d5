/*
 * Names a component to reload by server key and Guid. Unlike OpenComponentForUpdateEventArgs, the
 * constructor takes the server first and the component second.
 */
using FENROBEX.Client.Infrastructers.Data;
using System;

namespace FENROBEX.Client.SystemModule.Events
{
    public class ReloadComponentArgs:EventArgs
    {
        public ReloadComponentArgs(ServerCompositeKey server, Guid component)
        {
            Server = server;
            ComponentID = component;
        }

        public ServerCompositeKey Server { get; set; }

        public Guid ComponentID { get; set; }
    }
}
