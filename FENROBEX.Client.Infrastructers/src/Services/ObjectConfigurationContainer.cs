/*
 * Declares an empty internal class with no members or behavior.
 */
namespace FENROBEX.Client.Infrastructers.Services
{
    class ObjectConfigurationContainer
    {
    }
}
