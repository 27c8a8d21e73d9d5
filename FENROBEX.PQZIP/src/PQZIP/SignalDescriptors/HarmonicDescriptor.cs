/*
 * Describes a harmonic signal channel, adding the harmonic count, nominal, multiplier and
 * tolerance to the common descriptor header. Its three read-only properties switch on the
 * inherited Paramater: two classify it as voltage or current, and the third maps it to a phase.
 */
using System;

using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.PQZIP.Records;

namespace FENROBEX.PQZIP.SignalDescriptors
{
    class HarmonicDescriptor : SignalDescriptor
    {
        /// <summary>
        /// Byte widths of the fields this descriptor adds after the common header; together they
        /// come to 13 (1 + 4 + 4 + 4).
        /// </summary>
        public const byte NUMBER_OF_HARMONICS_LENGTH = 1;
        public const byte NOMINAL_LENGTH = 4;
        public const byte MULTIPLIER_LENGTH = 4;
        public const byte TOLERANCE_LENGTH = 4;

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
                    case BinaryParameter.V1:
                    case BinaryParameter.V2:
                    case BinaryParameter.V3:
                    case BinaryParameter.VN:
                        return true;
                    default:
                        return false;
                }
            }
        }
        /// <summary>
        /// Five parameters count here: the three phase currents, IN and I5. Any parameter outside
        /// these and the four voltages makes both IsVoltage and IsCurrent false.
        /// </summary>
        public bool IsCurrent
        {
            get
            {
                switch (Paramater)
                {
                    case BinaryParameter.I1:
                    case BinaryParameter.I2:
                    case BinaryParameter.I3:
                    case BinaryParameter.IN:
                    case BinaryParameter.I5:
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
                // Voltage and current on the same phase give the same value, so V2 and I2 both
                // give L2. I5 gives L5 and has no voltage counterpart. Callers that check
                // IsVoltage or IsCurrent first avoid the exception.
                switch (Paramater)
                {
                    case BinaryParameter.V1:
                    case BinaryParameter.I1:
                        return CodesPhase.L1;
                    case BinaryParameter.V2:
                    case BinaryParameter.I2:
                        return CodesPhase.L2;
                    case BinaryParameter.V3:
                    case BinaryParameter.I3:
                        return CodesPhase.L3;
                    case BinaryParameter.VN:
                    case BinaryParameter.IN:
                        return CodesPhase.LN;
                    case BinaryParameter.I5:
                        return CodesPhase.L5;
                    default:
                        throw new NotSupportedException("Unknown Phase");
                }
            }
        }
    }
}
