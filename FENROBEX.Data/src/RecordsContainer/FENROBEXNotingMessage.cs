/*
 * Declares another FENROBEXResponse subclass with no members of its own.
 */
namespace FENROBEX.Data.RecordsContainer
{
    public class FENROBEXNotingMessage : FENROBEXResponse
    {
    }
}
