/*
 * Holds shared numeric constants for the fault calculations: angle factors, phase-angle tolerance
 * bands, a current-difference limit, and stability and margin settings.
 */
namespace FENROBEX.Tasks.ExportFaultLocationCommon.Utils
{
    public static class FaultCalcUtils
    {
        public static double PI2 = 2 * System.Math.PI;
        /// <summary>
        /// Multiplying a value in degrees by this gives radians, e.g. 180 becomes π.
        /// </summary>
        public static double PI_TO_DEGREE_RATIO = System.Math.PI / 180.0;
        public static double CURRENT_FAULT_DELTA_AMP_BETWEEN_TOW_PHASES = 2.0;
        public static double VOLTAGE_PHASE_BALANCE_LIMIT = 8.0;
        /// <summary>
        /// Together with the upper limit this gives a band of 112 to 128, which is 120 with 8
        /// either side.
        /// </summary>
        public static double VOLTAGE_PHASE_DELTA_VN_TO_VN_LOWER_LIMIT = 120.0 - VOLTAGE_PHASE_BALANCE_LIMIT;
        public static double VOLTAGE_PHASE_DELTA_VN_TO_VN_UPPER_LIMIT = 120.0 + VOLTAGE_PHASE_BALANCE_LIMIT;
        /// <summary>
        /// Band of 172 to 188, which is 60 + 120 with the same 8 either side.
        /// </summary>
        public static double CURRENT_PHASE_DELTA_I_TO_I_UPPER_LIMIT = 60.0 + 120.0 + 8.0;
        public static double CURRENT_PHASE_DELTA_I_TO_I_LOWER_LIMIT = 60.0 + 120.0 - 8.0;
        public static double VOLTAGE_PHASE_DELTA_VLL_TO_VN_LIMIT = 30.0;
        public static int MINIMUM_STAIBLE_FAULT_LEN = 2;
        public static double ORIGINAL_CURRENT_STABILITY_FACTOR = 0.0005;
        public static int STABILITY_LOOP_COUNTER_LIMIT = 200;
        public static int START_FAULT_MARGIN_MS = 100;
    }
}
