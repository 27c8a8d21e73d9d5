using System;

using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.PQZIP.Records;

namespace FENROBEX.PQZIP.SignalDescriptors
{
    class HarmonicDescriptor : SignalDescriptor
    {
        public int NumberOfHarmonics;
        public float Nominal;
        public float Multiplier;
        public float Tolerance;
        /// <summary>
        /// True only for the four voltage parameters; IsCurrent covers the currents including
        /// ground.
        /// </summary>
        public bool IsVoltage
        {
            get
            {
                switch (Paramater)
                {
                    case BinaryParameter.VoltageA:
                    case BinaryParameter.VoltageB:
                    case BinaryParameter.VoltageC:
                    case BinaryParameter.VoltageN:
                        return true;
                    default:
                        return false;
                }
            }
        }
        public bool IsCurrent
        {
            get
            {
                switch (Paramater)
                {
                    case BinaryParameter.CurrentA:
                    case BinaryParameter.CurrentB:
                    case BinaryParameter.CurrentC:
                    case BinaryParameter.CurrentN:
                    case BinaryParameter.CurrentGround:
                        return true;
                    default:
                        return false;
                }
            }
        }
        /// <summary>
        /// Maps the parameter to its phase; ground current maps to G, and any non-voltage,
        /// non-current parameter throws NotSupportedException.
        /// </summary>
        public CodesPhase Phase
        {
            get
            {
                switch (Paramater)
                {
                    case BinaryParameter.VoltageA:
                    case BinaryParameter.CurrentA:
                        return CodesPhase.A;
                    case BinaryParameter.VoltageB:
                    case BinaryParameter.CurrentB:
                        return CodesPhase.B;
                    case BinaryParameter.VoltageC:
                    case BinaryParameter.CurrentC:
                        return CodesPhase.C;
                    case BinaryParameter.VoltageN:
                    case BinaryParameter.CurrentN:
                        return CodesPhase.N;
                    case BinaryParameter.CurrentGround:
                        return CodesPhase.G;
                    default:
                        throw new NotSupportedException("Unknown Phase");
                }
            }
        }
    }
}
