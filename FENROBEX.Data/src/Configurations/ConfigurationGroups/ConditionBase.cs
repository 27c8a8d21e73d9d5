/*
 * Empty base type that ParameterCondition and VisibilityClosure both derive from, so they can
 * share one condition list.
 */
using FENROBEX.Data.Common.Values;

namespace FENROBEX.Data.Configurations.ConfigurationGroups
{
    public class ConditionBase
    {
        public ConditionBase(){ }
    }
}
