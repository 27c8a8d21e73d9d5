/*
 * Carries the result of a server selection: the server key, its groups both as names and as
 * ServerConfigurationGroup values, and whether it can be edited.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using System.Collections.Generic;

namespace FENROBEX.Client.SystemModule.Data
{
    public class SelectServerResponse
    {
        public List<string> Groups { get; set; }
        public List<ServerConfigurationGroup> GroupsEnums { get; set; }
        public ServerCompositeKey ServerKey { get; set; }
        public bool IsEditable { get; set; }
    }
}
