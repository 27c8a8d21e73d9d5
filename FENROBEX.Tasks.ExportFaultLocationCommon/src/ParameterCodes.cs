/*
 * Holds the string keys that name the fault-location settings: algorithm, line length, fault type,
 * the components and feeders of both ends, and an input mode and impedance parts for the line and
 * for each end.
 */
namespace FENROBEX.Tasks.ExportFaultLocationCommon
{
    public static class ParameterCodes
    {
        public const string ALGORITHM_CODE = "FAULT_LOCATION_ALGORITHM_CODE_ID";
        public const string LINE_LENGTH_CODE = "FAULT_LOCATION_LINE_LENGTH_ID";
        public const string FAULT_TYPE_CODE = "FAULT_LOCATION_FAULT_TYPE_ID";
        /// <summary>
        /// The S_ constants carry S1 in their text and the R_ constants carry S2, so the C# name
        /// and the key text differ; the text inside each string is the key itself.
        /// </summary>
        public const string S_COMPONENT_CODE = "FAULT_LOCATION_S1_COMPONENT_ID";
        public const string S_COMPONENT_FEDER_CODE = "FAULT_LOCATION_S1_COMPONEN_FEEDER_ID";
        public const string R_COMPONENT_CODE = "FAULT_LOCATION_S2_COMPONENT_ID";
        public const string R_COMPONENT_FEDER_CODE = "FAULT_LOCATION_S2_COMPONEN_FEEDER_ID";

        public const string FAULT_LOCATION_LINE_INPUT_MODE = "FAULT_LOCATION_INPUT_MODE"; 
        public const string FAULT_LOCATION_LOCAL_CORRECTION = "FAULT_LOCATION_LOCAL_CORRECTION";
        public const string FAULT_LOCATION_LINE_CURRENT_NOMINAL = "FAULT_LOCATION_LINE_CURRENT_NOMINAL";
        /// <summary>
        /// The line impedance keys cover R1 and X1 for the positive sequence and R0 and X0 for the
        /// zero sequence, as their text names them.
        /// </summary>
        public const string FAULT_LOCATION_LINE_R1_CODE = "FAULT_LOCATION_LINE_R1_POSITIVE_SEQUENCE_CODE_ID";
        public const string FAULT_LOCATION_LINE_R0_CODE = "FAULT_LOCATION_LINE_R0_ZERO_SEQUENCE_SEQUENCE_CODE_ID";
        public const string FAULT_LOCATION_LINE_X1_CODE = "FAULT_LOCATION_LINE_X1_POSITIVE_INDUCTANCE_CODE_ID";
        public const string FAULT_LOCATION_LINE_X0_CODE = "FAULT_LOCATION_LINE_X0_ZERO_INDUCTANCE_CODE_ID";

        /// <summary>
        /// The S-side group mirrors the line group key for key, with S1 in place of LINE, and the
        /// input-mode key adds S1 where the line's key has no section name.
        /// </summary>
        public const string FAULT_LOCATION_S_INPUT_MODE = "FAULT_LOCATION_S1_INPUT_MODE"; 
        public const string FAULT_LOCATION_S_R1_CODE = "FAULT_LOCATION_S1_R1_POSITIVE_SEQUENCE_CODE_ID";
        public const string FAULT_LOCATION_S_R0_CODE = "FAULT_LOCATION_S1_R0_ZERO_SEQUENCE_SEQUENCE_CODE_ID";
        public const string FAULT_LOCATION_S_X1_CODE = "FAULT_LOCATION_S1_X1_POSITIVE_INDUCTANCE_CODE_ID";
        public const string FAULT_LOCATION_S_X0_CODE = "FAULT_LOCATION_S1_X0_ZERO_INDUCTANCE_CODE_ID";

        /// <summary>
        /// The R-side group repeats the same layout with S2.
        /// </summary>
        public const string FAULT_LOCATION_R_INPUT_MODE = "FAULT_LOCATION_S2_INPUT_MODE";
        public const string FAULT_LOCATION_R_R1_CODE = "FAULT_LOCATION_S2_R1_POSITIVE_SEQUENCE_CODE_ID";
        public const string FAULT_LOCATION_R_R0_CODE = "FAULT_LOCATION_S2_R0_ZERO_SEQUENCE_SEQUENCE_CODE_ID";
        public const string FAULT_LOCATION_R_X1_CODE = "FAULT_LOCATION_S2_X1_POSITIVE_INDUCTANCE_CODE_ID";
        public const string FAULT_LOCATION_R_X0_CODE = "FAULT_LOCATION_S2_X0_ZERO_INDUCTANCE_CODE_ID";

        /// <summary>
        /// The key for how many sections the line is split into.
        /// </summary>
        public const string FAULT_LOCATION_NUMBER_OF_SECTIONS = "FAULT_LOCATION_NUMBER_OF_LINE_SECTIONS";
    }
}
