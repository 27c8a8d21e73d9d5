/*
 * Treats two ValueAndDescription<string> items as equal when their Value strings match, ignoring
 * Description, for use in sets, lookups or Distinct.
 */
using System;
using System.Collections.Generic;

using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Client.SetupModule.ViewModels.ClientSettings.Workspace
{
    public class ValueAndDescriptionComparer : IEqualityComparer<ValueAndDescription<String>>
    {
        public bool Equals(ValueAndDescription<string> x, ValueAndDescription<string> y)
        {
            // String inequality compares contents ordinally and case-sensitively, so "A" and "a"
            // are different values.
            if (x.Value != y.Value)
                return false;
            return true;
        }

        public int GetHashCode(ValueAndDescription<string> obj)
        {
            // Hashes only Value, matching Equals, so entries with equal Values hash the same.
            return obj.Value == null ? 0 : obj.Value.GetHashCode();
        }
    }
}
