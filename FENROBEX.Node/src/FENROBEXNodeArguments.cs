/*
 * Node-side arguments type that derives from SolsaVelArguments and adds no members or constructor
 * logic.
 */
using FENROBEX.DAL;
using FENROBEX.Logger;
using FENROBEX.SolsaVel;
using FENROBEX.Scheduler;
using FENROBEX.Server.Common.Node;

namespace FENROBEX.Node
{
    public class FENROBEXNodeArguments : FENROBEX.SolsaVel.SolsaVelArguments
    {
        public FENROBEXNodeArguments()
        {
        }
    }
}
