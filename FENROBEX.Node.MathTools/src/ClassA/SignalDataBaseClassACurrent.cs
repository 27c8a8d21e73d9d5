/*
 * Marks class A signal data as a current signal, passing system frequency, topology and phase
 * unchanged to the base constructor.
 */
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.MathTools.ClassA
{
    internal class SignalDataBaseClassACurrent : SignalDataBaseClassA // SignalDataBaseClassA
    {
        public SignalDataBaseClassACurrent(BaseFrequency SystemFrequency, NetworkTopology Topology, BinaryBasedBasicCodesType Phase) :
            base(SystemFrequency, Topology, Phase)
        {
        }

        /// <summary>
        /// The quantity is fixed for every instance, not chosen through a constructor argument.
        /// </summary>
        public override VoltageCurrent VoltageCurrent => VoltageCurrent.Current;
    }
}
