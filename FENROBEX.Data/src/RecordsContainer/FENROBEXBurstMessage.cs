/*
 * Declares a FENROBEXResponse subclass that adds nothing to its base.
 */
namespace FENROBEX.Data.RecordsContainer
{
    public class FENROBEXBurstMessage : FENROBEXResponse
    {
    }
}
