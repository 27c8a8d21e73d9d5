/*
 * Declares a copy method whose flag selects deep or one-level copying.
 */
namespace FENROBEX.CommonDataStructures
{
    public interface IDeepCloneable
    {
        object Clone(bool deep);
    }
}
