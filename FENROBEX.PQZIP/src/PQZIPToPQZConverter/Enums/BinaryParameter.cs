/*
 * Numbers the binary signal channels for the PQZIP-to-PQZ converter: voltages and currents by
 * phase and neutral, frequency, digital and analogue I/O, DSP timer, user values, Vdc and
 * line-to-line voltages, from 0 to 24 with no gaps.
 */
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Translator.DefinitronFile.Enums;

namespace FENROBEX.PQZIPToPQZConverter.Enums
{
    public enum BinaryParameter
    {
		 V1 = 0,
		 V2 = 1,
		 V3 = 2,
		 VN = 3,
		 V5 = 4,
		 I1 = 5,
		 I2 = 6,
		 I3 = 7,
		 IN = 8,
		 I5 = 9,
		 Frequency = 10,
		 IODigitalInput = 11,
		 IODigitalInput_1_32 = 12,
		 IODigitalInput_33_64 = 13,
		 DSPTimer = 14,
		 IODigitalOutput = 15,
		 IORelay = 16,
		 IOAnalog = 17,
		 IOAnalogInput = 18,
		 IOAnalogOutput = 19,
		 UserValues = 20,
		 Vdc = 21,
		 /// <summary>
		 /// The line-to-line voltages come after Vdc, not next to V1 to V5.
		 /// </summary>
		 V12 = 22,
		 V23 = 23,
		 V31 = 24,
    }
}
