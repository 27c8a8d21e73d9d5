/*
 * Empty abstract base type; its protected constructor lets only subclasses instantiate it.
 */
namespace FENROBEX.Node.Common
{
    public abstract class Parameter
    {
        protected Parameter() { }
    }
}
