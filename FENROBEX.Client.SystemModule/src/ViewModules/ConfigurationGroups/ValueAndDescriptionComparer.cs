using System.Collections.Generic;
using FENROBEX.Data.Common;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    public class ValueAndDescriptionComparer : IEqualityComparer<ValueAndDescription<string>>
    {
        /// <summary>
        /// Two entries count as equal when their Value strings match; Description is ignored.
        /// </summary>
        public bool Equals(ValueAndDescription<string> x, ValueAndDescription<string> y)
        {
            if (x.Value != y.Value)
                return false;

            return true;
        }

        /// <summary>
        /// Hashes the Value string only, so entries that Equals treats as equal get the same
        /// hash code.
        /// </summary>
        public int GetHashCode(ValueAndDescription<string> obj)
        {
            return obj.Value?.GetHashCode() ?? 0;
        }
    }
}
