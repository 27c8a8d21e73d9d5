/*
 * Reads fault-location inputs from a task configuration by string key. ParseDualMeasurementPoints
 * fills the data container's two measurement points from the S1 and S2 component GUID and feeder
 * entries. Parse_R1R0X1X0_Configurations reads four doubles and an input-mode byte into an
 * Impedance, using the key names an R_X_ParametersCodes instance carries. Both report success as a
 * bool and stop at the first entry that is missing or cannot be parsed.
 */
using System;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Tasks.ExportFaultLocationCommon.Data
{
    public static class ParseUtils
    {
        /// <summary>
        /// Checks run strictly in the order S1 component, S1 feeder, S2 component, S2 feeder. The
        /// first failure sets errorMessage and skips the rest, and errorMessage is left untouched
        /// on success.
        /// </summary>
        public static bool ParseDualMeasurementPoints(ConfigurationParameterAndValueContainer taskConfiguration,
             FaultDataContainer dataContainer, ref string errorMessage)
        {
            bool retVal = true;
            Guid componentS1;
            string sComp;
            // A missing key and a string that is not a GUID produce the same message, so callers
            // cannot tell the two cases apart.
            if (!taskConfiguration.TryGetConfigurationValue<string>(new CustomConfiguration("FAULT_LOCATION_S1_COMPONENT_ID",
                                                 FENROBEXType.STRING), out sComp))
            {
                errorMessage = "Input parsing:Failed to find components";
                retVal = false;
            }
            else if (!Guid.TryParse(sComp, out componentS1))
            {
                errorMessage = "Input parsing:Failed to find components";
                retVal = false;
            }
            else
            {
                uint feederS1;
                if (!taskConfiguration.TryGetConfigurationValue<uint>(new CustomConfiguration("FAULT_LOCATION_S1_COMPONEN_FEEDER_ID",
                                                     FENROBEXType.UINT4), out feederS1))
                {
                    errorMessage = "Input parsing:Failed to find feeder";
                    retVal = false;
                }
                else
                {
                    // S1 is written before any S2 entry is read, so when an S2 lookup fails the
                    // method returns false with SourceMeasurementPoint already changed.
                    dataContainer.SourceMeasurementPoint.ID = componentS1;
                    dataContainer.SourceMeasurementPoint.Feeder = feederS1;

                    Guid componentS2;
                    string sCompX;
                    if (!taskConfiguration.TryGetConfigurationValue<string>(new CustomConfiguration("FAULT_LOCATION_S2_COMPONENT_ID",
                                                         FENROBEXType.STRING), out sCompX))
                    {
                        errorMessage = "Input parsing:Failed to find components";
                        retVal = false;
                    }
                    else if (!Guid.TryParse(sCompX, out componentS2))
                    {
                        errorMessage = "Input parsing:Failed to find components";
                        retVal = false;
                    }
                    else
                    {
                        uint feederS2;
                        if (!taskConfiguration.TryGetConfigurationValue<uint>(new CustomConfiguration("FAULT_LOCATION_S2_COMPONEN_FEEDER_ID",
                                                             FENROBEXType.UINT4), out feederS2))
                        {
                            errorMessage = "Input parsing:Failed to find feeder";
                            retVal = false;
                        }
                        else
                        {
                            dataContainer.RMeasurementPoint.ID = componentS2;
                            dataContainer.RMeasurementPoint.Feeder = feederS2;
                        }
                    }
                }
            }
            return retVal;
        }
        /// <summary>
        /// Returns false as soon as any of R1, R0, X1 or X0 is missing, before impedance is
        /// touched.
        /// </summary>
        public static bool Parse_R1R0X1X0_Configurations(R_X_ParametersCodes codes,
                                    ConfigurationParameterAndValueContainer taskConfiguration,
                                    Impedance impedance)
        {
            double r1;
            if (!taskConfiguration.TryGetConfigurationValue<double>(
                new CustomConfiguration(codes.R1_CODE, FENROBEXType.REAL8), out r1))
                return false;
            double r0;
            if (!taskConfiguration.TryGetConfigurationValue<double>(
                new CustomConfiguration(codes.R0_CODE, FENROBEXType.REAL8), out r0))
                return false;
            double x1;
            if (!taskConfiguration.TryGetConfigurationValue<double>(
                new CustomConfiguration(codes.X1_CODE, FENROBEXType.REAL8), out x1))
                return false;
            double x0;
            if (!taskConfiguration.TryGetConfigurationValue<double>(
                new CustomConfiguration(codes.X0_CODE, FENROBEXType.REAL8), out x0))
                return false;
            // InitImpedance runs before the input mode is read. If the mode is missing, impedance
            // still holds the new R and X values while the method returns false, and InputMethod
            // keeps its earlier value.
            impedance.InitImpedance(r0, x0, r1, x1);

            byte inputModeByte;
            if (!taskConfiguration.TryGetConfigurationValue<byte>(new CustomConfiguration(codes.INPUT_MODE, FENROBEXType.UINT1), out inputModeByte))
                return false;
            // The cast does not check the byte against the enum's named members, so any value from
            // 0 to 255 is stored as is.
            var inputMode = (FaultLocationInputMode)inputModeByte;
            impedance.InputMethod = inputMode;
            return true;
        }
    }
    /// <summary>
    /// Bundles the five configuration keys used to read one impedance; the static properties supply
    /// the line, S1 and S2 sets.
    /// </summary>
    public class R_X_ParametersCodes
    {
        public readonly string INPUT_MODE;
        public readonly string R1_CODE;
        public readonly string R0_CODE;
        public readonly string X1_CODE;
        public readonly string X0_CODE;

        public R_X_ParametersCodes(string input, string r1, string r0, string x1, string x0)
        {
            INPUT_MODE = input;
            R1_CODE = r1;
            R0_CODE = r0;
            X1_CODE = x1;
            X0_CODE = x0;
        }

        /// <summary>
        /// Each getter builds a new instance on every access, so callers never share one object.
        /// </summary>
        public static R_X_ParametersCodes LineImpedance
        {
            get
            {
                return new R_X_ParametersCodes("FAULT_LOCATION_INPUT_MODE",
                    "FAULT_LOCATION_LINE_R1_POSITIVE_SEQUENCE_CODE_ID",
                     "FAULT_LOCATION_LINE_R0_ZERO_SEQUENCE_SEQUENCE_CODE_ID",
                    "FAULT_LOCATION_LINE_X1_POSITIVE_INDUCTANCE_CODE_ID",
                    "FAULT_LOCATION_LINE_X0_ZERO_INDUCTANCE_CODE_ID");
            }
        }
        /// <summary>
        /// SImpedance reads the S1 keys, the same prefix ParseDualMeasurementPoints uses for
        /// SourceMeasurementPoint.
        /// </summary>
        public static R_X_ParametersCodes SImpedance
        {
            get
            {
                return new R_X_ParametersCodes("FAULT_LOCATION_S1_INPUT_MODE",
                    "FAULT_LOCATION_S1_R1_POSITIVE_SEQUENCE_CODE_ID",
                     "FAULT_LOCATION_S1_R0_ZERO_SEQUENCE_SEQUENCE_CODE_ID",
                    "FAULT_LOCATION_S1_X1_POSITIVE_INDUCTANCE_CODE_ID",
                    "FAULT_LOCATION_S1_X0_ZERO_INDUCTANCE_CODE_ID");
            }
        }
        /// <summary>
        /// RImpedance reads the S2 keys, matching ParseDualMeasurementPoints, which stores the S2
        /// component and feeder in RMeasurementPoint.
        /// </summary>
        public static R_X_ParametersCodes RImpedance
        {
            get
            {
                return new R_X_ParametersCodes("FAULT_LOCATION_S2_INPUT_MODE",
                    "FAULT_LOCATION_S2_R1_POSITIVE_SEQUENCE_CODE_ID",
                     "FAULT_LOCATION_S2_R0_ZERO_SEQUENCE_SEQUENCE_CODE_ID",
                    "FAULT_LOCATION_S2_X1_POSITIVE_INDUCTANCE_CODE_ID",
                    "FAULT_LOCATION_S2_X0_ZERO_INDUCTANCE_CODE_ID");
            }
        }
    }
}
