/*
 * Specializes the class A signal base for voltage: the constructor passes frequency, topology and
 * phase unchanged to the base, and the override fixes the measured quantity as voltage.
 */
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools.ClassA
{
    internal class SignalDataBaseClassAVoltage : SignalDataBaseClassA
    {
        public SignalDataBaseClassAVoltage(BaseFrequency SystemFrequency, NetworkTopology Topology, BinaryBasedBasicCodesType Phase)
            : base(SystemFrequency, Topology, Phase)
        {
             
        }
        /// <summary>
        /// Returns the same value for every instance, whatever the constructor arguments.
        /// </summary>
        public override VoltageCurrent VoltageCurrent
        {
            get
            {
                return VoltageCurrent.Voltage;
            }
        }
    }
}
