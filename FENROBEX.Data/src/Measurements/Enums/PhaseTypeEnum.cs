/*
 * Gives each phase kind an int code by position, from Voltage at 0 to NetworkCalculation at 12,
 * with no explicit values set.
 */
using FENROBEX.Data.Common.Attributes;

namespace FENROBEX.Data.Measurements.Enums
{
    public enum PhaseTypeEnum
    {
        Voltage,
        Current,
        Power, 
        Line,
        Freq,
        Unknown,
        // Names the server and other parts use.
        Single,
        Unclassified,
        AnalogNetwork,
        BinaryNetwork,
        Feeder,
        Phase,
        NetworkCalculation
    }
}
