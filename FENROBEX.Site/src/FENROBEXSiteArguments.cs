/*
 * Argument type for FENROBEXSite, adding nothing to SolsaVelArguments.
 */
using FENROBEX.SolsaVel;

namespace FENROBEX.Site 
{    
    public class FENROBEXSiteArguments : SolsaVelArguments
    {
        public FENROBEXSiteArguments()
        {
        }
    }
}
