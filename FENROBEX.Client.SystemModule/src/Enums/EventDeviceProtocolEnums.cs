// Written for the build: the custom/oscillatory event pages send these byte codes in the event configuration
// (Activate_D_OP_A/B, logic operator, deviation mode, phase measurement, calculation method, algorithm) and the first
// commit holds no declaration of them. Values from the callers' comments: D_OP passes LT/LTE/GT/GTE through with the
// values of CustomEventOperatorEnum (Greater 0, Less 1, GTE 2, LTE 3); DEVIATION_MODE follows DeviationModeEnum
// (Percentage 0, NumericValuePlus 1); the rest continue in declaration order.
namespace FENROBEX.Client.SystemModule
{
    public enum D_OP : byte
    {
        GT = 0,
        LT = 1,
        GTE = 2,
        LTE = 3,
        OUT = 4,
        IN = 5,
        OUTE = 6,
        INE = 7
    }

    public enum LOGIC_OPERATOR : byte
    {
        OFF = 0,
        AND = 1,
        OR = 2
    }

    public enum DEVIATION_MODE : byte
    {
        PERCENTAGE = 0,
        UNIT_DEVIATION = 1
    }

    public enum PHASE_MODE : byte
    {
        A = 0,
        AB = 1,
        BC = 2,
        ABN = 3,
        THREE_PHASE = 4
    }

    public enum EventCalculationMethodEnum : byte
    {
        DC_component = 0
    }

    public enum EventAlgorithmEnum : byte
    {
        DC_Component = 0
    }
}
