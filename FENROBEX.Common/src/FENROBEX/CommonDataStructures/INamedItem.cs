/*
 * Exposes a read-only Name of type T, used as the item's key.
 */
using System.Xml.Serialization;

namespace FENROBEX.CommonDataStructures
{
    public interface INamedItem<T>
    {
        T Name { get; }
    }
}
