/*
 * Composite condition: an operator string plus child conditions, which may be further closures or
 * parameter conditions, forming a tree.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using System.Collections.Generic;

namespace FENROBEX.Data.Configurations.ConfigurationGroups
{
    public class VisibilityClosure : ConditionBase
    {
        public string Operator { get; set; } = string.Empty;

        /// <summary>
        /// Starts as an empty list, so AppendElement can be called right after construction.
        /// </summary>
        public List<ConditionBase> conditionsList { get; set; } = new List<ConditionBase>();

        public void AppendElement(ConditionBase child)
        {
            conditionsList.Add(child);
        }
    }
}
