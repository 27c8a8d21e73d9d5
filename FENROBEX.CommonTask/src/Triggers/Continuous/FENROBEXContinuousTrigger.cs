/*
 * Continuous trigger kind: an IPQSTrigger that carries no settings of its own.
 */
using FENROBEX.Data.Tasks;

namespace FENROBEX.Data.Triggers.Continuous
{
    public class FENROBEXContinuousTrigger : IPQSTrigger
    {
        public FENROBEXContinuousTrigger()
        {
        }
    }
}
