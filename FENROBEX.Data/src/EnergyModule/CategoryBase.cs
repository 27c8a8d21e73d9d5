/*
 * Serves as the base for energy aggregation categories, holding a display name and units. Equality
 * and the hash rest on the name alone and ignore units, while derived types add their own keys on
 * top.
 */
using System;

namespace FENROBEX.Data.EnergyModule
{
    public class CategoryBase : IEquatable<CategoryBase>
    {
        public CategoryBase(string name, string units)
        {
            // Set properties

            Name = name;
            Units = units;
        }

        public string Name { get; protected set; }
        public string Units { get; protected set; }

        public virtual bool Equals(CategoryBase other)
        {
            return Name == other.Name;
        }
        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
    }
}
