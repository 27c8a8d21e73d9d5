/*
 * Event arguments carrying a server ID and its URL.
 */
using System;

namespace FENROBEX.CommonUI.Security
{
    public class ServerSecurityChangedArgs : EventArgs
    {
        public Guid ServerID { get; set; }
        public String URL { get; set; }
    }
}
