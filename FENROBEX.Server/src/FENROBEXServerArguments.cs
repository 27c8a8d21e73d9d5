/*
 * Adds a base data directory string to the inherited SolsaVel argument set.
 */
using FENROBEX.SolsaVel;
using FENROBEX.Server;

namespace FENROBEX.Server
{
    public class FENROBEXServerArguments : SolsaVelArguments
    {
        /// <summary>
        /// Null until assigned, since the empty constructor sets nothing.
        /// </summary>
        public string BaseDataDirectory;

        public FENROBEXServerArguments()
        {
        }
    }
}
