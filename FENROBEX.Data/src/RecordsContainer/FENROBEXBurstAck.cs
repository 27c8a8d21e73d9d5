/*
 * Declares an empty public class with no members or behaviour.
 */
namespace FENROBEX.Data.RecordsContainer
{
    public class FENROBEXBurstAck
    {
    }
}
