/*
 * Pairs a value range with a phase type, both fixed at construction. Equals is not overridden, so
 * as a dictionary key it matches only the same instance.
 */
using FENROBEX.PowerQuality.Enums;

namespace FENROBEX.PowerQuality.Rules
{
    public class ComplianceNominalRangeAndPhases
    {
        public ValRange ComplianceNominalRange
        {
            get;
            private set;
        }
        public PhasesEnum PhasesType
        {
            get;
            private set;
        }
        public ComplianceNominalRangeAndPhases(ValRange complianceNominalRange, PhasesEnum phasesType)
        {
            ComplianceNominalRange = complianceNominalRange;
            PhasesType = phasesType;
        }
    }
}
