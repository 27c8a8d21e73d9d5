/*
 * Turns underscore-separated measurement codes into parameter objects and rewrites such codes. A
 * MULTI code has its group at token 2, a STD code at token 1, and any other code becomes a custom
 * parameter. After the group, harmonic groups take a harmonic token, and ParseParameter reads the
 * remaining tokens by their first letter. The builders then settle the quantity, pick the
 * averaging type, check phase against group and create a channel or network/feeder parameter,
 * deriving a missing location from the phase. Other members insert sync intervals, expand harmonic
 * ranges, handle '&' unit suffixes and hold group lookup tables.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using TelroLor;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Measurements;


namespace FENROBEX.Data.Measurements
{
    /// <summary>
    /// Every member is static and the class keeps no fields other than constants, so calls share no
    /// state and need no set-up order; each builder starts from fresh local defaults.
    /// </summary>
    public static class MeasurementParameterFactory
    {
        /// <summary>
        /// Prefix texts tested by the sync-inserting methods; their lengths, 4 and 6, are written
        /// as literals in the Substring calls there, so a change here must be matched there. The
        /// builders test the shorter "MULTI" and "STD" instead, so a code such as "STDX_..." counts
        /// as standard for them but not for the sync-inserting methods.
        /// </summary>
        private const string STANDARD_PREFIX = "STD_";
        private const string MULTI_PREFIX = "MULTI_";
        /// <summary>
        /// '#' is the generic placeholder accepted for source, network, feeder and channel numbers,
        /// and GenerateListOfMeasurementParameters also splits on it to separate a code from its
        /// quantity names.
        /// </summary>
        private const string CHAR_FOR_GENERIC_PARAMETERS = "#";
        /// <summary>
        /// Type-specific generic tokens: "#C" maps to channel 0, "#F" and "#N" to feeder and
        /// network 1, and "#H", read only by STD codes, to harmonic 0.
        /// </summary>
        private const string CHAR_FOR_GENERIC_CHANNELS = "#C";
        private const string CHAR_FOR_GENERIC_FEEDERS = "#F";
        private const string CHAR_FOR_GENERIC_NETWORKS = "#N";
        private const string CHAR_FOR_GENERIC_HARMONICS = "#H";
        /// <summary>
        /// Separates a realtime code from its unit name, as in "ABC&amp;xyz";
        /// CreateStringFromRealTimeParameter writes it and ParseRealtimeParameterCodeAndUnits reads
        /// it back.
        /// </summary>
        private const char REALTIME_PRM_DELIMITER = '&';

        /// <summary>
        /// Get MeasurementParameterBase, and extract the source, network and feeder from the phase
        /// </summary>
        /// <param name="parameterCodeName"></param>
        /// <param name="paramType"></param>
        /// <param name="unit"></param>
        /// <param name="ignoreNetworkParameters"></param>
        /// <returns></returns>
        public static MeasurementParameterBase GenerateNewMesurmentParameterWithoutSplit(string parameterCodeName, FENROBEXType paramType = FENROBEXType.REAL4, UnitBase unit = null, bool ignoreNetworkParameters = true, string customParameterPresentedName = "") 
        {
            // Trimming first lets the prefix tests and the token split ignore outer whitespace; a
            // null code throws NullReferenceException here. Only this builder trims; the builder
            // without harmonic parsing works on the code as given.
            string parameterCodeNameCopy = parameterCodeName.Trim();
            MeasurementParameterBase param;
            // Defaults that stand when the code has no matching token: an ISX sync interval,
            // calculation base BCYC, quantity QAVG, location numbers 0 and phase None. The group
            // default RMS is always replaced in the MULTI and STD branches, since
            // ParseGroupFromString either returns a group or throws.
            Group groupEnum = Group.RMS;
            AvgCalculationType avgType;
            SyncInterval intervalSync = new SyncInterval(IntervalSynchronized.ISX);
            CalculationBase calcBase = CalculationBase.BCYC;
            QuantityEnum quantity = QuantityEnum.QAVG;
            uint feeder = 0;
            uint network = 0;
            uint source = 0;
            // In this builder either harmonicNum or the min/max pair gets set, never both;
            // harmonicNum stays null for a group that takes no harmonic.
            int? harmonicNum = null;
            int? minHarmonicNum = null;
            int? maxHarmonicNum = null;
            PhaseMeasurementEnum phase = PhaseMeasurementEnum.None;
            uint channel = 0;
            bool isChannelParam = false;

            // A code starting with MULTI never reaches the STD test, even when its second token is
            // STD.
            if (parameterCodeNameCopy.StartsWith("MULTI")){
                bool existsQuantityInCode = false;

                // Tokens 0 and 1 are skipped and the group is read at index 2, so
                // "MULTI_STD_HRMS_3_UV1N" gives group HRMS with i then at 3. A code with fewer
                // than three tokens throws IndexOutOfRangeException, and an unknown group name
                // throws from ParseGroupFromString.
                string[] splitArray = parameterCodeNameCopy.Split('_');
                int i = 2;

                groupEnum = ParseGroupFromString(splitArray[i]);
                i = i + 1;

                // For harmonic groups the token after the group is tried in four ways, and only
                // the last leaves it unconsumed. A harmonic group still needs that token to exist:
                // "MULTI_STD_HRMS" alone throws IndexOutOfRangeException.
                if (IsHarmonicNumNeeded(groupEnum))
                {
                    string harmonicNumSTR = splitArray[i];

                    int tempHarmonicNum;
                    // A plain integer such as "3" becomes the single harmonic and the token is
                    // consumed.
                    if (int.TryParse(harmonicNumSTR, out tempHarmonicNum))
                    {
                        harmonicNum = tempHarmonicNum;
                        i = i + 1;
                    }
                    else if(harmonicNumSTR.Contains(':'))
                    {
                        // Only the first two pieces are read, so "2:40:5" still yields 2 and 40;
                        // an empty or non-integer piece, as in "5:" or ":5", throws.
                        string[] minMaxHarmonicSplit = harmonicNumSTR.Split(':');
                        int tempValue;
                        if (!int.TryParse(minMaxHarmonicSplit[0], out tempValue))
                        {
                            throw new Exception("Can't convert the min harmonic value to integer");
                        }
                        minHarmonicNum = tempValue;
                        if (!int.TryParse(minMaxHarmonicSplit[1], out tempValue))
                        {
                            throw new Exception("Can't convert the max harmonic value to integer");
                        }
                        maxHarmonicNum = tempValue;
                        i = i + 1;
                    }
                    else if (harmonicNumSTR.StartsWith("ACT"))
                    {
                        harmonicNum = -1;
                        i = i + 1;
                    }
                    else
                    {
                        harmonicNum = -1;
                    }
                }

                // ParseParameter walks the tokens from i to the end and overwrites only the values
                // whose tokens it finds; existsQuantityInCode turns true only when a Q token or
                // the NONE token is seen.
                ParseParameter(ref intervalSync, ref calcBase, ref quantity, ref feeder, ref network, ref source, ref phase, ref channel,
                    ref isChannelParam, ref existsQuantityInCode, splitArray, ref i);

                //checks if quantity exists in the code
                if (existsQuantityInCode)
                {
                    if (!CheckGroupWithQuantity(groupEnum, quantity))
                    {
                        throw new Exception("the group ' " + groupEnum.ToString() + "' not support the quantity '" + quantity.ToString() + "'. ");
                    }
                }
                else if (intervalSync.SyncIntervalEnum == IntervalSynchronized.ISN)
                {
                    quantity = QuantityEnum.QSAMPLE;
                }
                else
                {
                    quantity = QuantityEnum.QAVG;
                }

                // Chosen from the group alone; a group missing from that table throws
                // NotSupportedException even though parsing succeeded.
                avgType = InitAvgCalculationTypeAccordingToGroup(groupEnum);

                // A C token makes a channel parameter, and any phase, source, network or feeder
                // tokens parsed earlier are dropped. The range constructor is used only when both
                // bounds were parsed.
                if (isChannelParam)
                {
                    if (minHarmonicNum != null && maxHarmonicNum != null)
                    {
                        param = new ChannelMeasurementParameter(channel, groupEnum, intervalSync, calcBase, quantity, avgType, minHarmonicNum, maxHarmonicNum);
                    }
                    else
                    {
                        param = new ChannelMeasurementParameter(channel, groupEnum, intervalSync, calcBase, quantity, avgType, harmonicNum);
                    }
                }
                else
                {
                    // Computed from phase and group before the phase check, which throws when
                    // CheckPhaseWithGroup rejects the pair.
                    bool isFeederTypeParameter = TagPhaseUtils.IsFeederTypeParameter(phase, groupEnum);
                    if (!CheckPhaseWithGroup(phase, groupEnum))
                    {
                        throw new Exception("The UPH value is not valid becouse of the Group value ");
                    }

                    // The location numbers are normalized: a feeder-type parameter or an explicit
                    // feeder drops any network, and a source survives only for the UFREQUENCY
                    // phase. Example: tokens "F_2_N_3" with phase UV1N keep feeder 2 and clear
                    // network 3.
                    if (isFeederTypeParameter || feeder != 0)
                    {
                        network = 0;
                    }
                    if (phase != PhaseMeasurementEnum.UFREQUENCY)
                    {
                        source = 0;
                    }

                    // When all three are zero the phase decides: most phases give feeder 1,
                    // UFREQUENCY gives source 1, and None throws. So "MULTI_STD_RMS_UV1N" ends
                    // with feeder 1, network 0, source 0. An explicit "0" token cannot be told
                    // from a missing one and also leads here.
                    if (source == 0 && network == 0 && feeder == 0)
                    {
                        GetValuesAccordingToPhase(phase, groupEnum, out source, out network, out feeder);
                    }

                    if (minHarmonicNum != null && maxHarmonicNum != null)
                    {
                        // A parsed range is used in place of the single value; this pair is set
                        // only from a "min:max" token.
                        param = new NetworkFeederMeasurementParameter(source, network, feeder, phase, groupEnum, intervalSync, calcBase, quantity, avgType, minHarmonicNum, maxHarmonicNum);
                    }
                    else
                    {
                        param = new NetworkFeederMeasurementParameter(source, network, feeder, phase, groupEnum, intervalSync, calcBase, quantity, avgType, harmonicNum);
                    }
                }

            }
            else if (parameterCodeNameCopy.StartsWith("STD"))
            {
                bool existsQuantityInCode = false;

                string[] splitArray = parameterCodeNameCopy.Split('_');
                int i = 1;

                groupEnum = ParseGroupFromString(splitArray[i]);
                i = i + 1;

                if (IsHarmonicNumNeeded(groupEnum))
                {
                    string harmonicNumSTR = splitArray[i];
                    int tempHarmonicNum;
                    if (harmonicNumSTR.Equals(CHAR_FOR_GENERIC_HARMONICS))
                    {
                        tempHarmonicNum = 0;
                    }
                    else if (!int.TryParse(harmonicNumSTR, out tempHarmonicNum))
                    {
                        throw new Exception("Can't convert the harmonic value to integer");
                    }
                    harmonicNum = tempHarmonicNum;
                    i = i + 1;
                }

                ParseParameter(ref intervalSync, ref calcBase, ref quantity, ref feeder, ref network, ref source, ref phase, ref channel,
                    ref isChannelParam, ref existsQuantityInCode, splitArray, ref i);

                // Same quantity rule as the MULTI branch: a Q token is checked against the group,
                // otherwise ISN gives QSAMPLE and any other interval QAVG.
                if (existsQuantityInCode)
                {
                    if (!CheckGroupWithQuantity(groupEnum, quantity))
                    {
                        throw new Exception("the group ' " + groupEnum.ToString() + "' not support the quantity '" + quantity.ToString() + "'. ");
                    }
                }
                else if (intervalSync.SyncIntervalEnum == IntervalSynchronized.ISN)
                {
                    quantity = QuantityEnum.QSAMPLE;
                }
                else
                {
                    quantity = QuantityEnum.QAVG;
                }

                avgType = InitAvgCalculationTypeAccordingToGroup(groupEnum);

                if (isChannelParam)
                {
                    // STD channel parameters always use the single-harmonic constructor, since
                    // this branch never sets a range.
                    param = new ChannelMeasurementParameter(channel, groupEnum, intervalSync, calcBase, quantity, avgType, harmonicNum);
                }
                else
                {
                    bool isFeederTypeParameter = TagPhaseUtils.IsFeederTypeParameter(phase, groupEnum);
                    if (!CheckPhaseWithGroup(phase, groupEnum))
                    {
                        throw new Exception("The UPH value is not valid becouse of the Group value ");
                    }

                    // With ignoreNetworkParameters false neither clearing happens, so a parsed
                    // network and source are kept alongside a feeder; with the default true the
                    // clearing matches the MULTI branch.
                    if ((isFeederTypeParameter || feeder != 0) & ignoreNetworkParameters)
                    {
                        network = 0;
                    }
                    if ((phase != PhaseMeasurementEnum.UFREQUENCY) & ignoreNetworkParameters)
                    {
                        source = 0;
                    }

                    // With ignoreNetworkParameters false this is reached only when the code gave
                    // no nonzero location at all.
                    if (source == 0 && network == 0 && feeder == 0)
                    {
                        GetValuesAccordingToPhase(phase, groupEnum, out source, out network, out feeder);
                    }

                    param = new NetworkFeederMeasurementParameter(source, network, feeder, phase, groupEnum, intervalSync, calcBase, quantity, avgType, harmonicNum);
                }

            }
            else
            {
                // Any code not starting with MULTI or STD becomes a custom parameter; paramType,
                // unit and customParameterPresentedName are used only on this path.
                param = CreateCustomParameter(parameterCodeNameCopy, paramType, unit, customParameterPresentedName);
            }

            return param;
        }

        /// <summary>
        /// Get MeasurementParameterBase, and extract the source, network and feeder from the phase
        /// </summary>
        /// <param name="parameterCodeName"></param>
        /// <param name="paramType"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static MeasurementParameterBase GenerateNewMesurmentParameterWithoutSplitAndWithoutHarmonic(string parameterCodeName, FENROBEXType paramType = FENROBEXType.REAL4, UnitBase unit = null, string customParameterPresentedName = "")
        {
            // The code is not trimmed here, so leading whitespace sends a STD or MULTI code to the
            // custom path; this builder also has no ignoreNetworkParameters option.
            string parameterCodeNameCopy = string.Copy(parameterCodeName);
            MeasurementParameterBase param;
            Group groupEnum = Group.RMS;
            AvgCalculationType avgType;
            SyncInterval intervalSync = new SyncInterval(IntervalSynchronized.ISX);
            CalculationBase calcBase = CalculationBase.BCYC;
            QuantityEnum quantity = QuantityEnum.QAVG;
            uint feeder = 0;
            uint network = 0;
            uint source = 0;
            int? harmonicNum = null;
            int? minHarmonicNum = null;
            int? maxHarmonicNum = null;
            PhaseMeasurementEnum phase = PhaseMeasurementEnum.None;
            uint channel = 0;
            bool isChannelParam = false;


            // The MULTI branch skips harmonic parsing: the token after the group goes straight to
            // ParseParameter, where a number or "2:40" starts with a digit and an ACT token with
            // 'A', so all three are ignored and harmonicNum stays null.
            if (parameterCodeNameCopy.StartsWith("MULTI"))
            {
                bool existsQuantityInCode = false;

                string[] splitArray = parameterCodeNameCopy.Split('_');
                int i = 2;

                groupEnum = ParseGroupFromString(splitArray[i]);
                i = i + 1;

                ParseParameter(ref intervalSync, ref calcBase, ref quantity, ref feeder, ref network, ref source, ref phase, ref channel,
                    ref isChannelParam, ref existsQuantityInCode, splitArray, ref i);

                //checks if quantity exists in the code
                if (existsQuantityInCode)
                {
                    if (!CheckGroupWithQuantity(groupEnum, quantity))
                    {
                        throw new Exception("the group ' " + groupEnum.ToString() + "' not support the quantity '" + quantity.ToString() + "'. ");
                    }
                }
                else if (intervalSync.SyncIntervalEnum == IntervalSynchronized.ISN)
                {
                    quantity = QuantityEnum.QSAMPLE;
                }
                else
                {
                    quantity = QuantityEnum.QAVG;
                }

                avgType = InitAvgCalculationTypeAccordingToGroup(groupEnum);

                if (isChannelParam)
                {
                    if (minHarmonicNum != null && maxHarmonicNum != null)
                    {
                        param = new ChannelMeasurementParameter(channel, groupEnum, intervalSync, calcBase, quantity, avgType, minHarmonicNum, maxHarmonicNum);
                    }
                    else
                    {
                        param = new ChannelMeasurementParameter(channel, groupEnum, intervalSync, calcBase, quantity, avgType, harmonicNum);
                    }
                }
                else
                {
                    bool isFeederTypeParameter = TagPhaseUtils.IsFeederTypeParameter(phase, groupEnum);
                    if (!CheckPhaseWithGroup(phase, groupEnum))
                    {
                        throw new Exception("The UPH value is not valid becouse of the Group value ");
                    }

                    // Location normalization and the phase-derived default work as in the first
                    // builder's MULTI branch.
                    if (isFeederTypeParameter || feeder != 0)
                    {
                        network = 0;
                    }
                    if (phase != PhaseMeasurementEnum.UFREQUENCY)
                    {
                        source = 0;
                    }

                    if (source == 0 && network == 0 && feeder == 0)
                    {
                        GetValuesAccordingToPhase(phase, groupEnum, out source, out network, out feeder);
                    }

                    if (minHarmonicNum != null && maxHarmonicNum != null)
                    {
                        param = new NetworkFeederMeasurementParameter(source, network, feeder, phase, groupEnum, intervalSync, calcBase, quantity, avgType, minHarmonicNum, maxHarmonicNum);
                    }
                    else
                    {
                        param = new NetworkFeederMeasurementParameter(source, network, feeder, phase, groupEnum, intervalSync, calcBase, quantity, avgType, harmonicNum);
                    }
                }
                // Every MULTI result of this method is flagged as harmonic, whatever its group;
                // GenerateNewMesurmentParameterWithSplit reads this flag together with
                // HarmonicNum.
                param.IsHarmonicParameter = true;

            }
            else if (parameterCodeNameCopy.StartsWith("STD"))
            {
                bool existsQuantityInCode = false;

                string[] splitArray = parameterCodeNameCopy.Split('_');
                int i = 1;

                groupEnum = ParseGroupFromString(splitArray[i]);

                i = i + 1;

                // For STD codes the harmonic token stays mandatory in this method too: "#H" gives
                // 0, an integer gives itself, and anything else throws.
                if (IsHarmonicNumNeeded(groupEnum))
                {
                    string harmonicNumSTR = splitArray[i];
                    int tempHarmonicNum;
                    if (harmonicNumSTR.Equals(CHAR_FOR_GENERIC_HARMONICS))
                    {
                        tempHarmonicNum = 0;
                    }
                    else if (!int.TryParse(harmonicNumSTR, out tempHarmonicNum))
                    {
                        throw new Exception("Can't convert the harmonic value to integer");
                    }
                    harmonicNum = tempHarmonicNum;
                    i = i + 1;
                }

                ParseParameter(ref intervalSync, ref calcBase, ref quantity, ref feeder, ref network, ref source, ref phase, ref channel,
                    ref isChannelParam, ref existsQuantityInCode, splitArray, ref i);

                if (existsQuantityInCode)
                {
                    if (!CheckGroupWithQuantity(groupEnum, quantity))
                    {
                        throw new Exception("the group ' " + groupEnum.ToString() + "' not support the quantity '" + quantity.ToString() + "'. ");
                    }
                }
                else if (intervalSync.SyncIntervalEnum == IntervalSynchronized.ISN)
                {
                    quantity = QuantityEnum.QSAMPLE;
                }
                else
                {
                    quantity = QuantityEnum.QAVG;
                }

                avgType = InitAvgCalculationTypeAccordingToGroup(groupEnum);

                if (isChannelParam)
                {
                    param = new ChannelMeasurementParameter(channel, groupEnum, intervalSync, calcBase, quantity, avgType, harmonicNum);
                }
                else
                {
                    bool isFeederTypeParameter = TagPhaseUtils.IsFeederTypeParameter(phase, groupEnum);
                    // When TagPhaseUtils reports an energy group, both clearings are skipped, so a
                    // parsed network and source are kept even next to a feeder.
                    bool isEnergyParam = TagPhaseUtils.IsEnergyParameter(groupEnum);
                    if (!CheckPhaseWithGroup(phase, groupEnum))
                    {
                        throw new Exception("The UPH value is not valid becouse of the Group value ");
                    }

                    if (isFeederTypeParameter || feeder != 0)
                    {
                        if (!isEnergyParam)
                        {
                            network = 0;
                        }
                    }
                    if (phase != PhaseMeasurementEnum.UFREQUENCY && !isEnergyParam)
                    {
                        source = 0;
                    }

                    if (source == 0 && network == 0 && feeder == 0)
                    {
                        GetValuesAccordingToPhase(phase, groupEnum, out source, out network, out feeder);
                    }

                    param = new NetworkFeederMeasurementParameter(source, network, feeder, phase, groupEnum, intervalSync, calcBase, quantity, avgType, harmonicNum);
                }

            }
            else
            {
                // The custom path receives the code as passed in, which here equals the copy
                // because nothing was trimmed.
                param = CreateCustomParameter(parameterCodeName, paramType, unit, customParameterPresentedName);
            }

            return param;
        }


        /// <summary>
        /// Splits off an optional unit, builds the parameter with the first builder's defaults,
        /// then sets the unit: a name Enum.TryParse finds in UnitsEnum gives a standard unit, any
        /// other text a custom unit, and an empty unit leaves Details.Units as built. Enum.TryParse
        /// is case-sensitive here and also accepts numeric text.
        /// </summary>
        public static MeasurementParameterBase GenerateRealtimeMesuarmentParameterWithoutSplit(string code)
        {
            string pcode;
            string unitCode;
            ParseRealtimeParameterCodeAndUnits(code, out pcode, out unitCode);
            MeasurementParameterBase param = GenerateNewMesurmentParameterWithoutSplit(pcode, FENROBEXType.REAL4, null, true, "");
            if (!string.IsNullOrEmpty(unitCode))
            {
                UnitsEnum unit;
                if (Enum.TryParse<UnitsEnum>(unitCode, out unit))
                {
                    param.Details.Units = new StandartUnits(unit);
                }
                else
                {
                    param.Details.Units = new CustomUnit(unitCode);
                }
            }
            return param;
        }

        /// <summary>
        /// STD codes are returned whole and never searched for '&amp;'. For other codes the text
        /// before the first '&amp;' is the code and the text after it the unit: "ABC_ISN&amp;xyz"
        /// gives "ABC_ISN" and "xyz", a third piece after another '&amp;' is dropped, and a code
        /// without '&amp;' gets an empty unit.
        /// </summary>
        public static void ParseRealtimeParameterCodeAndUnits(string code, out string pcode, out string unitCode)
        {
            pcode = string.Empty;
            unitCode = string.Empty;
            if (code.StartsWith("STD"))
            {
                pcode = code;
            }
            else
            {
                string[] splits = code.Split(REALTIME_PRM_DELIMITER);
                if (splits.Length > 1)
                {
                    pcode = splits[0];
                    unitCode = splits[1];
                }
                else
                {
                    pcode = code;
                }
            }
        }

        /// <summary>
        /// Reads the group token by the builders' prefix rule (MULTI at 2, STD at 1, else 0)
        /// without validating it, then returns the first later token starting with 'B' as the
        /// calculation base. Example: "STD_RMS_UV1N_BCYC" gives "RMS" and BCYC. With no B token the
        /// result is BU, unlike the builders' default BCYC.
        /// </summary>
        public static void GetGroupAndCalculationBaseFromParameter(string parameterCodeName, out string groupStr, out CalculationBase calcBase)
        {
            string[] splitArr = parameterCodeName.Split('_');
            int startIndex;
            if (parameterCodeName.StartsWith("MULTI"))
            {
                startIndex = 2;
            }
            else if (parameterCodeName.StartsWith("STD"))
            {
                startIndex = 1;
            }
            else
            {
                startIndex = 0;
            }
            groupStr = splitArr[startIndex];
            startIndex++;
            for (; startIndex < splitArr.Length; startIndex++)
            {
                // An empty token, as from "__", throws IndexOutOfRangeException here, and a B
                // token that is not a CalculationBase name throws from the parser.
                if (splitArr[startIndex][0].Equals('B'))
                {
                    calcBase = ParseCalculationBaseFromString(splitArr[startIndex]);
                    return;
                }
            }
            calcBase = CalculationBase.BU;
        }


        public static List<MeasurementParameterBase> GenerateNewMesurmentParameterWithSplit(string parameterCodeName)
        {
            // Parses with all defaults of the first builder, then expands a harmonic range if
            // there is one.
            return GenerateNewMesurmentParameterWithSplit(GenerateNewMesurmentParameterWithoutSplit(parameterCodeName));
        }

        /// <summary>
        /// Generate List for specific big MeasurementParameterBase, if the MeasurementParameterBase contians harmonic.
        /// In any other case will return List that contains only the given MeasurementParameterBase
        /// </summary>
        public static List<MeasurementParameterBase> GenerateNewMesurmentParameterWithSplit(MeasurementParameterBase bigParam)
        {
            List<MeasurementParameterBase> result = new List<MeasurementParameterBase>();

            // A non-harmonic parameter, or one with a single harmonic, comes back alone in the
            // list as the same instance, not a clone.
            if (!bigParam.IsHarmonicParameter || (bigParam.HarmonicNum != null))
            {
                result.Add(bigParam);
                return result;
            }
            else //harmonic parameter with min and max 
            {
                // Otherwise both bounds must be set, since casting a null MinimumHarmonicNum or
                // reading a null MaximumHarmonicNum.Value throws InvalidOperationException. Each
                // harmonic from min to max inclusive gets its own clone with that number and no
                // range: min 2 and max 4 give harmonics 2, 3 and 4, and min above max gives an
                // empty list.
                for (int i = (int)bigParam.MinimumHarmonicNum; i <= bigParam.MaximumHarmonicNum.Value; i++)
                {
                    MeasurementParameterBase tempParam = (MeasurementParameterBase)bigParam.Clone();
                    tempParam.HarmonicNum = i;
                    tempParam.MinimumHarmonicNum = null;
                    tempParam.MaximumHarmonicNum = null;
                    result.Add(tempParam);
                }
            }



            return result;
        }

        /// <summary>
        /// Parse string to MeasurementParameterBase instance, after inserting the sync interval into the parameter code
        /// </summary>
        /// <param name="parameterCodeWithoutSync"></param>
        /// <param name="syncIntervalSTR"></param>
        /// <returns></returns>
        public static MeasurementParameterBase GenerateNewMesurmentParameter(string parameterCodeWithoutSync, string syncIntervalSTR)
        {
            // Validates the sync text first, then finds where the interval token belongs and
            // inserts it with a trailing underscore before building. The position adds "MULTI_"
            // and "STD_" when present, the group and its underscore, and the harmonic token and
            // its underscore when it counts. Example: "STD_HRMS_5_UV1N" with "ISN" gives index 4 +
            // 5 + 2 = 11 and builds "STD_HRMS_5_ISN_UV1N".
            try
            {
                // The returned interval is discarded; only the throw matters, since the text
                // itself is inserted later, and any parse error becomes one generic exception.
                GetSyncIntervalFromString(syncIntervalSTR);
            }
            catch
            {
                throw new Exception("syncIntervalSTR is not with valid format");
            }

            string parameterCodeNameCopy = string.Copy(parameterCodeWithoutSync);
            int index = 0;
            bool isMultiParam = false;
            // STD_ is tested after MULTI_ is cut off, so "MULTI_STD_" adds 10 to the index.
            if (parameterCodeNameCopy.StartsWith(MULTI_PREFIX))
            {
                index += 6;
                parameterCodeNameCopy = parameterCodeNameCopy.Substring(6);
                isMultiParam = true;
            }
            if (parameterCodeNameCopy.StartsWith(STANDARD_PREFIX))
            {
                index += 4;
                parameterCodeNameCopy = parameterCodeNameCopy.Substring(4);
            }

            // The group must be followed by an underscore: with none, IndexOf returns -1 and
            // Substring throws ArgumentOutOfRangeException, so "STD_RMS" alone cannot take an
            // interval.
            string groupSTR = parameterCodeNameCopy.Substring(0, parameterCodeNameCopy.IndexOf("_"));
            parameterCodeNameCopy = parameterCodeNameCopy.Substring(groupSTR.Length + 1);
            index += groupSTR.Length + 1;

            Group groupEnum;
            // An unknown group throws here, before any index is used.
            if (!Enum.TryParse<Group>(groupSTR, out groupEnum))
            {
                throw new Exception("Standard parameter must have group");
            }

            //if it's parameter with harmonics, get the harmonic
            if (IsHarmonicNumNeeded(groupEnum))
            {
                // The harmonic token must also be followed by an underscore, or Substring throws
                // the same way.
                string harmonicSTR = parameterCodeNameCopy.Substring(0, parameterCodeNameCopy.IndexOf("_"));
                //in multi description may be defined with harmonic num as '3' or as 'H'. Take the harmonic string only when harmonic defined
                if (isMultiParam)
                {
                    // A MULTI harmonic token counts only when it starts with "ACT", is one
                    // character long, holds only digits, or holds a ':' range. Any other token
                    // stays in place, and the sync interval goes in front of it. So "12" is
                    // skipped here, as "3" is.
                    if (harmonicSTR.StartsWith("ACT") || harmonicSTR.All(char.IsDigit) ||
                        harmonicSTR.Length == 1  || harmonicSTR.Contains(':'))
                    {
                        index += harmonicSTR.Length + 1;
                    }
                }
                else//standard parameter. the harmonic is mandatory
                {
                    // For STD codes the harmonic token is always skipped, as the builder always
                    // consumes it.
                    index += harmonicSTR.Length + 1;
                }
            }

            //Defualt is regular sync interval, and attributes is ommited from parameter string

            syncIntervalSTR += "_";
            //generate the common param
            return GenerateNewMesurmentParameterWithoutSplit(parameterCodeWithoutSync.Insert(index, syncIntervalSTR));
        }

        public static List<MeasurementParameterBase> GenerateNewMesurmentParameter(string parameterCodeWitoutQuantity, QuantityEnum quantity, bool isSplitHarmonics = false)
        {
            // Parses with default options, then replaces the quantity, so a Q token in the code is
            // overridden. If the result is a StandardMeasurementParameter whose group rejects the
            // new quantity, an empty list comes back instead of an exception; other parameter
            // types skip this check.
            MeasurementParameterBase paramWithDefaultQuantity = GenerateNewMesurmentParameterWithoutSplit(parameterCodeWitoutQuantity);
            paramWithDefaultQuantity.Quantity = quantity;
            StandardMeasurementParameter standardParam = paramWithDefaultQuantity as StandardMeasurementParameter;
            if (standardParam != null)
            {
                if (!CheckGroupWithQuantity(standardParam.Group, quantity))
                {
                    return new List<MeasurementParameterBase>();
                }
            }
            // isSplitHarmonics expands a harmonic range into one parameter per harmonic; without
            // it a range stays as one parameter.
            if (isSplitHarmonics)    
            {
                return GenerateNewMesurmentParameterWithSplit(paramWithDefaultQuantity);
            }
            else
            {
                return new List<MeasurementParameterBase>() { paramWithDefaultQuantity };
            }
        }

        public static List<MeasurementParameterBase> GenerateNewMesurmentParameter(string parameterCodeWitoutQuantityAndInterval, QuantityEnum quantity, string syncIntervalSTR, bool isSplitHarmonics)
        {
            // Same as the overload above but also replaces the sync interval, which is parsed
            // before the code; here a rejected quantity throws instead of giving an empty list.
            SyncInterval interval;
            try
            {
                // Any parse error of the interval text becomes one generic exception, whether the
                // number or the name was at fault.
                interval = GetSyncIntervalFromString(syncIntervalSTR);
            }
            catch
            {
                throw new Exception("syncIntervalSTR is not with valid format");
            }

            MeasurementParameterBase paramWithDefaultQuantity = GenerateNewMesurmentParameterWithoutSplit(parameterCodeWitoutQuantityAndInterval);
            paramWithDefaultQuantity.SyncInterval = interval;
            paramWithDefaultQuantity.Quantity = quantity;
            StandardMeasurementParameter standardParam = paramWithDefaultQuantity as StandardMeasurementParameter;
            if (standardParam != null)
            {
                if (!CheckGroupWithQuantity(standardParam.Group, quantity))
                {
                    throw new Exception("the group ' " + standardParam.Group.ToString() + "' not support the quantity '" + quantity.ToString() + "'. ");
                }
            }
            if (isSplitHarmonics)
            {
                return GenerateNewMesurmentParameterWithSplit(paramWithDefaultQuantity);
            }
            else
            {
                return new List<MeasurementParameterBase>() { paramWithDefaultQuantity };
            }
        }

        public static List<MeasurementParameterBase> GenerateListOfMeasurementParameters(string parameterCodeWithMultipleQuantities)
        {
            List<MeasurementParameterBase> resultParameters = new List<MeasurementParameterBase>();

            // Splits on '#': the first piece is the code and each later piece a quantity name.
            // Example: "STD_RMS_UV1N#QAVG#QSAMPLE" gives two parameters without harmonic
            // splitting. Unknown names are skipped silently, a quantity the group rejects adds
            // nothing, and because of the split the code part cannot hold placeholders such as
            // "#F".
            string[] splitedParams = parameterCodeWithMultipleQuantities.Split(CHAR_FOR_GENERIC_PARAMETERS.ToCharArray());
            string parameterWithoutQuantity = splitedParams[0];
            for (int i = 1; i < splitedParams.Length; i++)
            {
                QuantityEnum quantity;
                if (Enum.TryParse<QuantityEnum>(splitedParams[i], out quantity))
                {
                    List<MeasurementParameterBase> measurementParameters = GenerateNewMesurmentParameter(parameterWithoutQuantity, quantity, false);
                    resultParameters.AddRange(measurementParameters);
                }
            }

            return resultParameters;
        }


        public static string GenerateNewMesurmentParameterStr(string parameterCodeWitoutSync, string syncIntervalSTR)
        {
            // Builds the same code text as the sync-inserting GenerateNewMesurmentParameter
            // without creating a parameter. The group is cut off with ParseGroupFromString(ref),
            // and the index grows by the enum name's length, which matches the token only when the
            // token is the name exactly as Group spells it.
            try
            {
                GetSyncIntervalFromString(syncIntervalSTR);
            }
            catch
            {
                throw new Exception("syncIntervalSTR is not with valid format");
            }

            string parameterCodeNameCopy = string.Copy(parameterCodeWitoutSync);
            int index = 0;
            bool isMultiParam = false;
            if (parameterCodeNameCopy.StartsWith(MULTI_PREFIX))
            {
                index += 6;
                parameterCodeNameCopy = parameterCodeNameCopy.Substring(6);
                isMultiParam = true;
            }
            if (parameterCodeNameCopy.StartsWith(STANDARD_PREFIX))
            {
                index += 4;
                parameterCodeNameCopy = parameterCodeNameCopy.Substring(4);
            }

            Group groupEnum = ParseGroupFromString(ref parameterCodeNameCopy);
            index += groupEnum.ToString().Length + 1;

            //if it's parameter with harmonics, get the harmonic
            if (IsHarmonicNumNeeded(groupEnum))
            {
                string harmonicSTR = parameterCodeNameCopy.Substring(0, parameterCodeNameCopy.IndexOf("_"));
                //in multi description may be defined with harmonic num as '3' or as 'H'. Take the harmonic string only when harmonic defined
                if (isMultiParam)
                {
                    if (harmonicSTR.StartsWith("ACT") || harmonicSTR.All(char.IsDigit) ||
                        harmonicSTR.Length == 1 || harmonicSTR.Contains(':'))
                    {
                        index += harmonicSTR.Length + 1;
                    }
                }
                else//standard parameter. the harmonic is mandatory
                {
                    index += harmonicSTR.Length + 1;
                }
            }

            //Defualt is regular sync interval, and attributes is ommited from parameter string

            syncIntervalSTR += "_";
            //generate the common param
            return parameterCodeWitoutSync.Insert(index, syncIntervalSTR);
        }

        /// <summary>
        /// Returns true for groups a channel parameter can carry, false for the second list, and
        /// throws NotSupportedException for any group in neither list, such as WAVEREALTIME, DF or
        /// IL.
        /// </summary>
        public static bool IsGroupSupportByChannel(Group group)
        {
            switch (group)
            {
                case Group.RMS:
                case Group.RMSFUND:
                case Group.RMSNONFUND:
                case Group.RMSRW:
                case Group.THD:
                case Group.THDODD:
                case Group.THDEVEN:
                case Group.THDI:
                case Group.CRESTF:
                case Group.KF:
                case Group.HRMS:
                case Group.HRMSINCYC:
                case Group.HRMSG:          
                case Group.IHRMS:
                case Group.IHRMSPER:
                case Group.IHRMSG:
                case Group.IHRMSB:
                case Group.IHRMSA: 
                case Group.IHRMSPA:
                case Group.HRMSANG:
                case Group.HRMSANGREV1:
                case Group.HRMSPER:
                case Group.HRMSPERINCYC:
                case Group.HRMSPERG:
                case Group.FREQ:
                case Group.FREQBYPHASE: 
                case Group.WAVE:  
                case Group.PEAK:
                case Group.PEAKF: 
                case Group.WAVEF:  
                case Group.WAVEH:  
                case Group.PEAKH:  
                case Group.AI:
                case Group.AO: 
                case Group.DI: 
                case Group.DO:
                case Group.RELAY:
                case Group.DIPULSECOUNT:
                case Group.TOLERANCE:
                case Group.TOTALRMS:
                case Group.TEMPC: 
                case Group.TDD: 
                case Group.HDD:
                case Group.TIF:
                case Group.IL15:
                case Group.IL30:
                case Group.TDD15:
                case Group.TDD30:
                    return true;
                case Group.UNDERDEV:
                case Group.OVERDEV:
                case Group.PST:
                case Group.PLT:
                case Group.PINSTMAX:
                case Group.PHASORANG:
                case Group.PHASORAMPANG:
                case Group.ACTPWR:
                case Group.REAPWR:
                case Group.APPPWR:
                case Group.PF:
                case Group.PFSOURCE:
                case Group.PFTRUE:
                case Group.PFTRUESOURCE:
                case Group.ACTPWRF:
                case Group.REAPWRF:
                case Group.APPPWRF:
                case Group.PFF: 
                case Group.PFFSOURCE:
                case Group.ACTPWRH:
                case Group.REAPWRH:
                case Group.APPPWRH:
                case Group.PFH:
                case Group.PFHSOURCE:
                case Group.R:
                case Group.RH:
                case Group.RF:
                case Group.ENERGYINACT:
                case Group.ENERGYINREA:
                case Group.ENERGYAPP:
                case Group.ENERGYOUTACT:
                case Group.ENERGYOUTREA:
                case Group.DEMANDINACT:
                case Group.DEMANDINREA:
                case Group.DEMANDAPP:
                case Group.DEMANDOUTACT:
                case Group.DEMANDOUTREA:
                case Group.UNBAL:
                case Group.ZUNBAL:
                case Group.ZSEQ:
                case Group.NSEQ:
                case Group.PSEQ:
                case Group.PWRHRMSANG:
                case Group.PWRHRMSPF:
                case Group.PWRHRMSPFSOURCE:
                case Group.PWRHRMSACT:
                case Group.PWRHRMSREACT:
                case Group.PWRHRMSAPP:    
                case Group.IMPAMP:   
                case Group.IMPREAL:     
                case Group.IMPIMG:    
                case Group.IMPANG:   
                case Group.IMPAMPANG: 
                case Group.ADMAMP:     
                case Group.ADMREAL:     
                case Group.ADMIMG:      
                case Group.ADMANG:    
                case Group.ADMAMPANG: 
                    return false;
                default:
                    throw new NotSupportedException();
            }
        }

        public static string CreateStringFromRealTimeParameter(MeasurementParameterBase parameter)
        {
            // Custom parameters get '&' and their unit name appended so
            // ParseRealtimeParameterCodeAndUnits can split them again; other parameters give just
            // their code.
            if (parameter is CustomMeasurementParameter)
            {
                return parameter.BuidCodeFromParameter() + REALTIME_PRM_DELIMITER + parameter.Details.Units.Name;
            }
            else
            {
                return parameter.BuidCodeFromParameter();
            }
        }


        public static ChannelMeasurementParameter ConvertElectricalParameterToChannelParameter(NetworkFeederMeasurementParameter netFeedParam, uint channelNum)
        {
            // Copies group, interval, calculation base, quantity, averaging type and harmonic data
            // into a channel parameter for channelNum; phase and location numbers are left behind.
            // The range constructor is chosen whenever MinimumHarmonicNum has a value.
            ChannelMeasurementParameter ch;
            if (netFeedParam.MinimumHarmonicNum.HasValue)
            {
                ch = new ChannelMeasurementParameter(channelNum, netFeedParam.Group, netFeedParam.SyncInterval, netFeedParam.CalcultionBase,
                                             netFeedParam.Quantity, netFeedParam.AvgType, netFeedParam.MinimumHarmonicNum, netFeedParam.MaximumHarmonicNum);
            }
            else
            {
                ch = new ChannelMeasurementParameter(channelNum, netFeedParam.Group, netFeedParam.SyncInterval, netFeedParam.CalcultionBase,
                                                         netFeedParam.Quantity, netFeedParam.AvgType, netFeedParam.HarmonicNum);
            }
            return ch;
        }

        public static NetworkFeederMeasurementParameter ConvertChannelParameterToElectricalParameter(ChannelMeasurementParameter chParam, uint source, uint network, uint feeder, PhaseMeasurementEnum phase)
        {
            // The reverse of the method above: the caller supplies the location and phase a
            // channel parameter lacks, and a new SyncInterval is built from the channel's one.
            if (chParam.MinimumHarmonicNum.HasValue)
            {
                return new NetworkFeederMeasurementParameter(source, network, feeder, phase, chParam.Group, new SyncInterval(chParam.SyncInterval), chParam.CalcultionBase,
                        chParam.Quantity, chParam.AvgType,
                        chParam.MinimumHarmonicNum,
                        chParam.MaximumHarmonicNum);
            }
            else
            {
                return new NetworkFeederMeasurementParameter(source, network, feeder, phase, chParam.Group, new SyncInterval(chParam.SyncInterval), chParam.CalcultionBase,
                        chParam.Quantity, chParam.AvgType, 
                        chParam.HarmonicNum);
            }
        }

        public static FENROBEXType GetTypeFromGroup(Group groupEnum)
        {
            // DI, DO and RELAY map to INT1, DIPULSECOUNT to INT4, four groups to VREAL4, and every
            // other group, listed or not, to REAL4; unlike the other group tables this one never
            // throws.
            switch (groupEnum)
            {
                case Group.FREQ:
                case Group.FREQBYPHASE:
                    return FENROBEXType.REAL4;
                case Group.HRMS:
                case Group.HRMSINCYC:
                case Group.HRMSG:
                case Group.IHRMS:
                case Group.IHRMSPER:
                case Group.IHRMSG:
                case Group.IHRMSB:
                case Group.IHRMSA:
                case Group.IHRMSPA:
                case Group.HRMSANG:
                case Group.HRMSANGREV1:
                case Group.HRMSPER:
                case Group.HRMSPERINCYC:
                case Group.HRMSPERG:
                case Group.PWRHRMSANG:
                case Group.PWRHRMSPF:
                case Group.PWRHRMSPFSOURCE:
                case Group.PWRHRMSACT:
                case Group.PWRHRMSREACT:
                case Group.PWRHRMSAPP:
                case Group.IMPAMP:
                case Group.IMPREAL:
                case Group.IMPIMG:
                case Group.IMPANG:
                case Group.ADMAMP:
                case Group.ADMREAL:
                case Group.ADMIMG:
                case Group.ADMANG:
                    return FENROBEXType.REAL4;
                case Group.WAVEREALTIME:
                case Group.PHASORAMPANG:
                case Group.IMPAMPANG:
                case Group.ADMAMPANG:
                    return FENROBEXType.VREAL4;
                case Group.DI:
                case Group.DO:
                case Group.RELAY:
                    return FENROBEXType.INT1;
                case Group.DIPULSECOUNT:
                    return FENROBEXType.INT4;
                default:
                    return FENROBEXType.REAL4;
            }
        }


        private static void ParseParameter(ref SyncInterval intervalSync, ref CalculationBase calcBase, ref QuantityEnum quantity, ref uint feeder, ref uint network, ref uint source,
                                             ref PhaseMeasurementEnum phase, ref uint channel, ref bool isChannelParam, ref bool existsQuantity, string[] splitArray, ref int i)
        {
            // Each non-empty token from i onward is classified by its first character alone. I, B,
            // Q and U tokens are parsed whole; C, F, S and N are markers whose value is the next
            // token. Example: tokens "ISN", "UV1N", "F", "2" set interval ISN, phase UV1N and
            // feeder 2. Tokens starting with other characters, such as digits, '#' or ACT, are
            // ignored, and empty tokens from "__" are skipped.
            while (i < splitArray.Length)
            {
                string attrType = string.Empty;
                if (!splitArray[i].Equals(string.Empty))
                {
                    attrType += splitArray[i][0];
                    switch (attrType)
                    {
                        case "I":
                            {
                                intervalSync = ParseIntervalSyncFromString(splitArray, ref i);
                                break;
                            }
                        case "B":
                            {
                                calcBase = ParseCalculationBaseFromString(splitArray[i]);
                                break;
                            }
                        case "Q":
                            {
                                existsQuantity = true;
                                quantity = ParseQuantityFromString(splitArray[i]);
                                break;
                            }
                        case "C":
                            {
                                // A marker as the last token leaves nothing to read and throws
                                // IndexOutOfRangeException, as do F, N and S; any token starting
                                // with C counts as the marker, whatever follows the C.
                                i++;
                                channel = ParseChannelNumFromString(splitArray[i]);
                                isChannelParam = true;
                                break;
                            }
                        case "U":
                            {
                                // The whole token is the phase name, such as "UV1N"; a token
                                // starting with U that is no phase name throws.
                                phase = ParsePhaseFromString(splitArray[i]);
                                break;
                            }
                        case "F":
                            {
                                i++;
                                feeder = ParseFeederFromString(splitArray[i]);
                                break;
                            }
                        case "N":
                            {
                                // The quantity NONE, as BuildCodeStr writes it, begins with N too.
                                if (splitArray[i] == QuantityEnum.NONE.ToString())
                                {
                                    existsQuantity = true;
                                    quantity = QuantityEnum.NONE;
                                    break;
                                }
                                // Any other N token is the network marker, and its value is the
                                // following token.
                                i++;
                                network = ParseNetworkFromString(splitArray[i]);
                                break;
                            }
                        case "S":
                            {
                                i = i + 1;
                                source = ParseSourceFromString(splitArray[i]);
                                break;
                            }
                        default:
                            break;
                    }
                }
                // Advances past the token just read; together with the inner increments, a marker
                // and its value take two tokens.
                i = i + 1;
            }
        }

        private static MeasurementParameterBase CreateCustomParameter(string parameterCodeNameCopy, FENROBEXType paramType, UnitBase unit, string customParameterPresentedName = "")
        {
            SyncInterval intervalSync = new SyncInterval(IntervalSynchronized.ISX);
            CalculationBase calcBase = CalculationBase.BCYC;
            QuantityEnum quantity = QuantityEnum.QAVG;
            uint feeder = 0;
            uint network = 0;
            uint source = 0;
            PhaseMeasurementEnum phase = PhaseMeasurementEnum.None;
            uint channel = 0;
            bool isChannelParam = false;
            bool existsQuantity = false;


            // The first token is the custom code and serves as both code and details name; the
            // rest go through ParseParameter. Only interval, calculation base and quantity reach
            // the parameter; parsed phase, channel and location numbers are discarded. ISN does
            // not switch the quantity to QSAMPLE here, so "ABC_ISN" keeps QAVG unless a Q token is
            // given.
            string[] splitArray = parameterCodeNameCopy.Split('_');
            int i = 0;
            string parameterCode = splitArray[i];
            i = i + 1;

            ParseParameter(ref intervalSync, ref calcBase, ref quantity, ref feeder, ref network, ref source, ref phase, ref channel,
                    ref isChannelParam, ref existsQuantity, splitArray, ref i);
            // Custom parameters always average arithmetically, and a missing unit becomes RAW.
            AvgCalculationType avgType = AvgCalculationType.Arithmetic;
            return new CustomMeasurementParameter(parameterCode, paramType, intervalSync, calcBase, quantity, avgType, null, null, null, 
                                                  new MeasurmentsParameterDetails(unit ?? new StandartUnits(UnitsEnum.RAW), parameterCode, customParameterPresentedName));
        }

        private static uint ParseSourceFromString(string sourceSTR)
        {
            // '#' means source 1; otherwise an unsigned integer is required, so "-1" or "x"
            // throws, while "0" is accepted and later treated as no source.
            if (sourceSTR.Equals(CHAR_FOR_GENERIC_PARAMETERS))
            {
                return 1;
            }
            uint tempResult;
            if (!uint.TryParse(sourceSTR, out tempResult))
            {
                throw new Exception("Can't convert the source value to integer type");
            }

            return tempResult;
        }


        private static uint ParseNetworkFromString(string netSTR)
        {
            // '#' and "#N" both mean network 1.
            if (netSTR.Equals(CHAR_FOR_GENERIC_PARAMETERS) || netSTR.Equals(CHAR_FOR_GENERIC_NETWORKS))
            {
                return 1;
            }
            uint tempResult;
            if (!uint.TryParse(netSTR, out tempResult))
            {
                throw new Exception("Can't convert the network value to integer type");
            }

            return tempResult;
        }
        private static uint ParseFeederFromString(string feederSTR)
        {
            // '#' and "#F" both mean feeder 1; a "0" feeder counts as no feeder in the builders.
            if (feederSTR.Equals(CHAR_FOR_GENERIC_PARAMETERS) || feederSTR.Equals(CHAR_FOR_GENERIC_FEEDERS))
            {
                return 1;
            }
            uint tempResult;
            if (!uint.TryParse(feederSTR, out tempResult))
            {
                throw new Exception("Can't convert the feeder value to integer type");
            }

            return tempResult;
        }
        private static PhaseMeasurementEnum ParsePhaseFromString(string phaseSTR)
        {
            PhaseMeasurementEnum tempPhase;
            // Enum.TryParse is case-sensitive by default, so "uv1n" throws.
            if (!Enum.TryParse<PhaseMeasurementEnum>(phaseSTR, out tempPhase))
            {
                throw new Exception("The UPH value is not valid");
            }

            return tempPhase;
        }
        private static uint ParseChannelNumFromString(string chSTR)
        {
            // Channel placeholders give 0, not 1 as the location placeholders do.
            if (chSTR.Equals(CHAR_FOR_GENERIC_PARAMETERS) || chSTR.Equals(CHAR_FOR_GENERIC_CHANNELS))
            {
                return 0; //0 means for all channels
            }

            uint tempResult;
            if (!uint.TryParse(chSTR, out tempResult))
            {
                throw new Exception("Can't convert the channel value to integer");
            }

            return tempResult;
        }
        private static QuantityEnum ParseQuantityFromString(string quantitySTR)
        {
            QuantityEnum tempQuantity;
            // Case-sensitive match against QuantityEnum names, such as QAVG.
            if (!Enum.TryParse<QuantityEnum>(quantitySTR, out tempQuantity))
            {
                throw new Exception("The calculation base is not valid");
            }

            return tempQuantity;
        }

        private static CalculationBase ParseCalculationBaseFromString(string calcBaseSTR)
        {
            CalculationBase tempCalcBase;
            // The whole B token must be a CalculationBase name, such as BCYC.
            if (!Enum.TryParse<CalculationBase>(calcBaseSTR, out tempCalcBase))
            {
                throw new Exception("The calculation base is not valid");
            }
            return tempCalcBase;
        }

        private static SyncInterval ParseIntervalSyncFromString(string[] splitArray, ref int i)
        {
            string syncIntervalSTR = splitArray[i];
            SyncInterval syncInterval;
            // An ISX prefix means a custom interval: the text after the three letters is read as
            // an invariant-culture number that must be positive, so "ISX0.5" gives 0.5 while "ISX"
            // alone or "ISX0" throws. NumberStyles.Any also lets forms such as "ISX1e2" through as
            // 100. i is taken by ref but not moved, so the interval is always one token.
            if (syncIntervalSTR.StartsWith(IntervalSynchronized.ISX.ToString())) // IntervalSynchronized with different interval 
            {
                double tempInterval;
                if (!double.TryParse(syncIntervalSTR.Substring(3), NumberStyles.Any, CultureInfo.InvariantCulture, out tempInterval))
                {
                    throw new Exception("The value of the interval sync is not valid");
                }
                if (tempInterval <= 0)
                {
                    throw new Exception("The requested sync interval must be positive number! ");
                }
                syncInterval = new SyncInterval(tempInterval);
            }
            else
            {
                // Any other text must be an IntervalSynchronized name such as ISN.
                IntervalSynchronized tempIntervalSync;
                if (!Enum.TryParse<IntervalSynchronized>(syncIntervalSTR, out tempIntervalSync))
                {
                    throw new Exception("The interval sync is not valid");
                }
                syncInterval = new SyncInterval(tempIntervalSync);
            }

            return syncInterval;
        }

        /// <summary>
        /// Get Enum from string 
        /// </summary>
        public static Group ParseGroupFromString(string groupSTR)
        {
            Group groupEnum;
            // Case-sensitive lookup; Enum.TryParse also takes numeric text such as "5" and returns
            // that value even when no Group member has it.
            if (!Enum.TryParse<Group>(groupSTR, out groupEnum))
            {
                throw new Exception("Standard parameter must have group");
            }
            return groupEnum;
        }

        /// <summary>
        /// Get Enum from string 
        /// </summary>
        public static Group ParseGroupFromString(ref string parameterCodeNameCopy)
        {
            Group groupEnum;
            // Cuts the group and its underscore off the caller's string before validating, so the
            // ref string is shortened even when the name then throws; a string without an
            // underscore throws from Substring. Example: "HRMS_5_UV1N" returns HRMS and leaves
            // "5_UV1N".
            string groupSTR = parameterCodeNameCopy.Substring(0, parameterCodeNameCopy.IndexOf("_"));
            parameterCodeNameCopy = parameterCodeNameCopy.Substring(groupSTR.Length + 1);
            if (!Enum.TryParse<Group>(groupSTR, out groupEnum))
            {
                throw new Exception("Standard parameter must have group");
            }

            return groupEnum;
        }

        /// <summary>
        /// Validate that you can create sync interval from the inputString
        /// </summary>
        internal static SyncInterval GetSyncIntervalFromString(string syncIntervalSTR)
        {
            SyncInterval syncInterval;
            // Same rules as ParseIntervalSyncFromString applied to one string; the public methods
            // call it first to reject bad interval text before touching the code.
            if (syncIntervalSTR.StartsWith(IntervalSynchronized.ISX.ToString())) // IntervalSynchronized with different interval 
            {
                double tempInterval;
                if (!double.TryParse(syncIntervalSTR.Substring(3), NumberStyles.Any, CultureInfo.InvariantCulture, out tempInterval))
                {
                    throw new Exception("The value of the interval sync is not valid");
                }
                if (tempInterval <= 0)
                {
                    throw new Exception("The requested sync interval must be positive number! ");
                }
                syncInterval = new SyncInterval(tempInterval);
            }
            else
            {
                IntervalSynchronized tempIntervalSync;
                if (!Enum.TryParse<IntervalSynchronized>(syncIntervalSTR, out tempIntervalSync))
                {
                    throw new Exception("The interval sync is not valid");
                }
                syncInterval = new SyncInterval(tempIntervalSync);
            }
            return syncInterval;
        }

        public static AvgCalculationType InitAvgCalculationTypeAccordingToGroup(Group group)
        {
            // Each listed group maps to one averaging type, with the last list of cases under
            // Angle and IMPAMP and ADMAMP under VecAmp. Any group not listed throws
            // NotSupportedException with its name, and the MULTI and STD paths of both builders
            // call this, so a new Group member must be added here.
            switch (group)
            {
                case Group.RMS:
                case Group.RMSFUND:
                case Group.RMSNONFUND:
                case Group.RMSRW:
                case Group.HRAWDATA:
                    return AvgCalculationType.RMS;

                case Group.THD:
                case Group.THDODD:
                case Group.THDEVEN:
                case Group.THDI:
                    return AvgCalculationType.RMS;

                case Group.CRESTF:
                    return AvgCalculationType.RMS;

                case Group.KF:
                    return AvgCalculationType.RMS;
                case Group.IMPAMP:
                case Group.ADMAMP:
                    return AvgCalculationType.VecAmp;
                case Group.IMPREAL:
                case Group.IMPIMG:
                case Group.ADMREAL:
                case Group.ADMIMG:
                    return AvgCalculationType.Arithmetic;
                case Group.HRMS:
                case Group.HRMSINCYC:
                case Group.HRMSG:
                case Group.IHRMS:
                case Group.IHRMSG:
                case Group.IHRMSB:
                    return AvgCalculationType.RMS;
                case Group.IHRMSPER:
                case Group.HRMSPER:
                case Group.HRMSPERINCYC:
                case Group.HRMSPERG:
                    return AvgCalculationType.RMS;
                case Group.PHASORAMPANG:
                    return AvgCalculationType.AngleAmp;
                case Group.IMPAMPANG:
                case Group.ADMAMPANG:
                    return AvgCalculationType.AngleAmpVec;
                case Group.IHRMSA:
                case Group.IHRMSASIN:
                case Group.IHRMSACOS:
                case Group.IHRMSPA:
                case Group.IHRMSPASIN:
                case Group.IHRMSPACOS:
                case Group.HRMSANG:
                case Group.HRMSANGSIN:
                case Group.HRMSANGCOS:
                case Group.HRMSANGREV1:
                case Group.HRMSANGREV1SIN:
                case Group.HRMSANGREV1COS:
                case Group.PHASORANG:
                case Group.PHASORANGSIN:
                case Group.PHASORANGCOS:
                case Group.IMPAMPCOUNT:
                case Group.IMPANG:
                case Group.IMPANGSIN:
                case Group.IMPANGCOS:
                case Group.ADMANG:
                case Group.ADMAMPCOUNT:
                case Group.ADMANGSIN:
                case Group.ADMANGCOS:
                    return AvgCalculationType.Angle;
                case Group.FREQ:
                case Group.FREQBYPHASE:
                    return AvgCalculationType.Arithmetic;

                case Group.WAVE:
                case Group.WAVEREALTIME:
                case Group.PEAK:
                case Group.PEAKF:
                case Group.WAVEF:
                case Group.WAVEH:
                case Group.PEAKH:
                case Group.WAVECYCSTAT:
                    return AvgCalculationType.Arithmetic;
                case Group.UNDERDEV:
                case Group.OVERDEV:
                    return AvgCalculationType.RMS;
                case Group.PST:
                case Group.PLT:
                case Group.PINSTMAX:
                    return AvgCalculationType.Arithmetic;

                case Group.AI:
                case Group.AO:
                case Group.DI:
                case Group.DO:
                case Group.RELAY:
                case Group.DIPULSECOUNT:
                case Group.CUSTOM:
                case Group.TOLERANCE:
                    return AvgCalculationType.Arithmetic;
                case Group.ENERGYINACT:
                case Group.ENERGYINREA:
                case Group.ENERGYAPP:
                case Group.ENERGYOUTACT:
                case Group.ENERGYOUTREA:
                case Group.ENERGYACTCOUNTER:
                case Group.ENERGYREACOUNTER:
                case Group.ENERGYINACTCOUNTER:
                case Group.ENERGYINREACOUNTER:
                case Group.ENERGYAPPCOUNTER:
                case Group.ENERGYOUTACTCOUNTER:
                case Group.ENERGYOUTREACOUNTER:
                case Group.DEMANDINACT:
                case Group.DEMANDINREA:
                case Group.DEMANDAPP:
                case Group.DEMANDOUTACT:
                case Group.DEMANDOUTREA:
                    return AvgCalculationType.Arithmetic;
                case Group.UNBAL:
                case Group.ZUNBAL:
                case Group.ZSEQ:
                case Group.NSEQ:
                case Group.PSEQ:
                case Group.UNBALIL:
                case Group.ZUNBALIL:
                case Group.TOTALRMS:
                    return AvgCalculationType.RMS;

                case Group.ACTPWR:
                case Group.REAPWR:
                case Group.APPPWR:
                case Group.PF:
                case Group.PFSOURCE:
                case Group.PFTRUE:
                case Group.PFTRUESOURCE:
                case Group.DF:
                case Group.ACTPWRF:
                case Group.REAPWRF:
                case Group.APPPWRF:
                case Group.PFF:
                case Group.PFFSOURCE:
                case Group.ACTPWRH:
                case Group.REAPWRH:
                case Group.APPPWRH:
                case Group.PFH:
                case Group.PFHSOURCE:
                case Group.R:
                case Group.RH:
                case Group.RF:
                case Group.PWRHRMSANG:
                case Group.PWRHRMSPF:
                case Group.PWRHRMSPFSOURCE:
                case Group.PWRHRMSACT:
                case Group.PWRHRMSREACT:
                case Group.PWRHRMSAPP:
                    return AvgCalculationType.Arithmetic;

                case Group.IL:
                case Group.TDD:
                case Group.HDD:
                case Group.TIF:
                case Group.HRAWDATAREAL:
                case Group.HRAWDATAIMAGE:
                    return AvgCalculationType.RMS;

                case Group.TEMPC:
                    return AvgCalculationType.Arithmetic;
                case Group.GETTIMES:
                    return AvgCalculationType.Arithmetic;
                case Group.IL15:
                case Group.IL30:
                case Group.TDD15:
                case Group.TDD30:
                    return AvgCalculationType.Arithmetic;
                default:
                    throw new NotSupportedException(group.ToString());
            }
        }

        /// <summary>
        /// Returns <value>True</value> if need to parse harmonic number all over the group , else returns <value>false</value>
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public static bool IsHarmonicNumNeeded(Group group)
        {
            // Groups whose codes carry a harmonic token right after the group; the builders and
            // the sync-inserting methods use it to decide whether to read or skip that token. Any
            // other group, including unknown values, returns false.
            switch (group)
            {
                case Group.HRMS:
                case Group.HRMSINCYC:
                case Group.HRMSG:
                case Group.IHRMS:
                case Group.IHRMSPER:
                case Group.IHRMSG:
                case Group.IHRMSB:
                case Group.IHRMSA:
                case Group.IHRMSPA:
                case Group.HRMSANG:
                case Group.HRMSANGREV1:
                case Group.HRMSPER:
                case Group.HRMSPERINCYC:
                case Group.HRMSPERG:
                case Group.PWRHRMSANG:
                case Group.PWRHRMSPF:
                case Group.PWRHRMSPFSOURCE:
                case Group.PWRHRMSACT:
                case Group.PWRHRMSREACT:
                case Group.PWRHRMSAPP:
                case Group.HDD:
                case Group.HRAWDATA:
                case Group.HRAWDATAREAL:
                case Group.HRAWDATAIMAGE:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Check that the value of phaseEnum is valid according to the Group
        /// </summary>
        /// <param name="phase"></param>
        /// <param name="group"></param>
        public static bool CheckPhaseWithGroup(PhaseMeasurementEnum phase, Group group)
        {
            bool isPQ = false;
            bool isIEC = false;
            bool isLeak = false;
            bool isDC = false;
            // First sorts the phase into four flags: UV phases set isPQ, UI phases isIEC, UL
            // phases isLeak, and None or UFREQUENCY isDC; UP phases, UPDC and any unlisted phase
            // set none. Each group then accepts a set of flags.
            switch (phase)
            {
                case PhaseMeasurementEnum.UV1N:
                case PhaseMeasurementEnum.UV2N:
                case PhaseMeasurementEnum.UV3N:
                case PhaseMeasurementEnum.UVN:
                case PhaseMeasurementEnum.UV1G:
                case PhaseMeasurementEnum.UV2G:
                case PhaseMeasurementEnum.UV3G:
                case PhaseMeasurementEnum.UV12:
                case PhaseMeasurementEnum.UV23:
                case PhaseMeasurementEnum.UV31:
                case PhaseMeasurementEnum.UVDC:
                case PhaseMeasurementEnum.UV123:
                case PhaseMeasurementEnum.UVLEAK:
                    isPQ = true;
                    break;
                case PhaseMeasurementEnum.UI1:
                case PhaseMeasurementEnum.UI2:
                case PhaseMeasurementEnum.UI3:
                case PhaseMeasurementEnum.UIN:
                case PhaseMeasurementEnum.UIG:
                case PhaseMeasurementEnum.UI12:
                case PhaseMeasurementEnum.UI23:
                case PhaseMeasurementEnum.UI31:
                case PhaseMeasurementEnum.UIDC:
                case PhaseMeasurementEnum.UIAUX:
                case PhaseMeasurementEnum.UI123:
                case PhaseMeasurementEnum.UILEAK:
                    isIEC = true;
                    break;
                case PhaseMeasurementEnum.UL1:
                case PhaseMeasurementEnum.UL2:
                case PhaseMeasurementEnum.UL3:
                case PhaseMeasurementEnum.ULN:
                case PhaseMeasurementEnum.UL12:
                case PhaseMeasurementEnum.UL23:
                case PhaseMeasurementEnum.UL31:
                case PhaseMeasurementEnum.UL123:
                    isLeak = true;
                    break;
                case (PhaseMeasurementEnum.None):
                    isDC = true;
                    break;
                case (PhaseMeasurementEnum.UFREQUENCY):
                    isDC = true;
                    break;
                case PhaseMeasurementEnum.UP1:
                case PhaseMeasurementEnum.UP2:
                case PhaseMeasurementEnum.UP3:
                case PhaseMeasurementEnum.UPN:
                case PhaseMeasurementEnum.UP12:
                case PhaseMeasurementEnum.UP23:
                case PhaseMeasurementEnum.UP31:
                case PhaseMeasurementEnum.UP123:
                    break;
                case PhaseMeasurementEnum.UPDC:
                    break;
                default:
                    break;
            }
            // Examples: RMS with UV1N passes, but with UL1 or None fails; PST accepts only UV
            // phases; the ACTPWR to ADMANGCOS list accepts only unflagged or UL phases, such as
            // UP1 or UL1; the energy and demand list rejects UV and UI phases.
            switch (group)
            {
                case Group.RMS:
                case Group.RMSFUND:
                case Group.RMSNONFUND:
                case Group.RMSRW:
                case Group.THD:
                case Group.THDODD:
                case Group.THDEVEN:
                case Group.THDI:
                case Group.CRESTF:
                case Group.HRMS:
                case Group.HRMSINCYC:
                case Group.HRMSG:
                case Group.IHRMS:
                case Group.IHRMSPER:
                case Group.IHRMSG:
                case Group.IHRMSB:
                case Group.IHRMSA:
                case Group.IHRMSASIN:
                case Group.IHRMSACOS:
                case Group.IHRMSPA:
                case Group.IHRMSPASIN:
                case Group.IHRMSPACOS:
                case Group.HRMSANG:
                case Group.HRMSANGSIN:
                case Group.HRMSANGCOS:
                case Group.HRMSANGREV1:
                case Group.HRMSPER:
                case Group.HRMSPERINCYC:
                case Group.HRMSPERG:
                case Group.WAVE:
                case Group.WAVEREALTIME:
                case Group.PEAK:
                case Group.PEAKF:
                case Group.WAVEF:
                case Group.WAVEH:
                case Group.PEAKH:
                case Group.PHASORANG:
                case Group.PHASORANGSIN:
                case Group.PHASORANGCOS:
                case Group.PHASORAMPANG:
                case Group.TOLERANCE:
                case Group.UNBAL:
                case Group.ZUNBAL:
                case Group.ZSEQ:
                case Group.NSEQ:
                case Group.PSEQ:
                case Group.UNBALIL:
                case Group.ZUNBALIL:
                case Group.TOTALRMS:
                case Group.TIF:
                case Group.WAVECYCSTAT:
                case Group.HRAWDATA:
                case Group.HRAWDATAREAL:
                case Group.HRAWDATAIMAGE:
                    // For this list only UL phases, None and UFREQUENCY fail; UV, UI and UP phases
                    // and UPDC pass.
                    return !(isLeak || isDC);
                case Group.KF:
                case Group.IL:
                case Group.TDD:
                case Group.HDD:
                    // Only UI phases pass.
                    return (isIEC);
                case Group.PST:
                case Group.PLT:
                case Group.PINSTMAX:
                    return (isPQ);
                case Group.AI:
                case Group.AO:
                case Group.DI:
                case Group.DO:
                case Group.RELAY:
                case Group.DIPULSECOUNT:
                case Group.TEMPC:
                    // Only None and UFREQUENCY pass.
                    return (isDC);
                case Group.ACTPWR:
                case Group.REAPWR:
                case Group.APPPWR:
                case Group.PF:
                case Group.PFSOURCE:
                case Group.PFTRUE:
                case Group.PFTRUESOURCE:
                case Group.DF:
                case Group.ACTPWRF:
                case Group.REAPWRF:
                case Group.APPPWRF:
                case Group.PFF:
                case Group.PFFSOURCE:
                case Group.ACTPWRH:
                case Group.REAPWRH:
                case Group.APPPWRH:
                case Group.PFH:
                case Group.PFHSOURCE:
                case Group.R:
                case Group.RH:
                case Group.RF:
                case Group.PWRHRMSANG:
                case Group.PWRHRMSPF:
                case Group.PWRHRMSPFSOURCE:
                case Group.PWRHRMSACT:
                case Group.PWRHRMSREACT:
                case Group.PWRHRMSAPP:
                case Group.IMPAMP:
                case Group.IMPREAL:
                case Group.IMPIMG:
                case Group.IMPAMPCOUNT:
                case Group.IMPANG:
                case Group.IMPANGSIN:
                case Group.IMPANGCOS:
                case Group.IMPAMPANG:
                case Group.ADMAMP:
                case Group.ADMREAL:
                case Group.ADMIMG:
                case Group.ADMANG:
                case Group.ADMAMPANG:
                case Group.ADMAMPCOUNT:
                case Group.ADMANGSIN:
                case Group.ADMANGCOS:
                    if (isPQ || isDC || isIEC)
                    {
                        return false;
                    }
                    return true;
                case Group.ENERGYINACT:
                case Group.ENERGYINREA:
                case Group.ENERGYAPP:
                case Group.ENERGYOUTACT:
                case Group.ENERGYOUTREA:
                case Group.ENERGYACTCOUNTER:
                case Group.ENERGYREACOUNTER:
                case Group.ENERGYINACTCOUNTER:
                case Group.ENERGYINREACOUNTER:
                case Group.ENERGYAPPCOUNTER:
                case Group.ENERGYOUTACTCOUNTER:
                case Group.ENERGYOUTREACOUNTER:
                case Group.DEMANDINACT:
                case Group.DEMANDINREA:
                case Group.DEMANDAPP:
                case Group.DEMANDOUTACT:
                case Group.DEMANDOUTREA:
                    if (isIEC || isPQ)
                    {
                        return false;
                    }
                    return true;
                case Group.FREQ:
                    return (isDC);
                case Group.FREQBYPHASE:
                    // FREQBYPHASE accepts UV and UI phases only.
                    return (isPQ || isIEC);
                case Group.GETTIMES:
                    return true;
                case Group.IL15:
                case Group.IL30:
                case Group.TDD15:
                case Group.TDD30:
                    return (isIEC);
                // The default label sits before the UNDERDEV and OVERDEV cases, but label order
                // does not matter in a C# switch; those two fall through to the final return true
                // and accept any phase.
                default:
                    throw new Exception("group not exists.");
                case Group.UNDERDEV:
                case Group.OVERDEV:
                    break;
            }
            return true;
        }

        private static bool CheckGroupWithQuantity(Group group, QuantityEnum quantity)
        {
            // Seven groups accept only QAVG or QSAMPLE; every other group accepts any quantity.
            // The builders call this only when the code names a quantity, and the list overloads
            // call it after replacing the quantity.
            if (group == Group.IHRMSPA || group == Group.IHRMSA || group == Group.PHASORAMPANG
                || group == Group.IMPAMPANG || group == Group.IMPANG || group == Group.ADMAMPANG || group == Group.ADMANG)
            {
                if (quantity != QuantityEnum.QAVG && quantity != QuantityEnum.QSAMPLE)
                {
                    return false;
                }
            }
            return true;
        }

        public static bool IsAngleGroupCode(string groupCode)
        {
            // Matches the exact group text, case included, against eight group names; unlike
            // CheckGroupWithQuantity the set includes PHASORANG, so the two sets are not
            // interchangeable.
            if (groupCode == Group.IHRMSPA.ToString() || groupCode == Group.IHRMSA.ToString() || groupCode == Group.PHASORAMPANG.ToString() ||
                groupCode == Group.IHRMSPA.ToString() || groupCode == Group.PHASORANG.ToString() || groupCode == Group.IMPANG.ToString() ||
                groupCode == Group.IMPAMPANG.ToString() || groupCode == Group.ADMANG.ToString() || groupCode == Group.ADMAMPANG.ToString())
            {
                return true;
            }
            return false;
        }

        private static void GetValuesAccordingToPhase(PhaseMeasurementEnum phase, Group group, out uint source, out uint network, out uint feeder)
        {
            // Default location for a parameter whose code gave none: every listed phase gets
            // feeder 1, UFREQUENCY gets source 1, and None or any unlisted phase throws. A group
            // that accepts None, such as AI, still needs a location token that survives the
            // builder's clearing.
            switch (phase)
            {
                case PhaseMeasurementEnum.UV1N:
                case PhaseMeasurementEnum.UV2N:
                case PhaseMeasurementEnum.UV3N:
                case PhaseMeasurementEnum.UVN:
                case PhaseMeasurementEnum.UV1G:
                case PhaseMeasurementEnum.UV2G:
                case PhaseMeasurementEnum.UV3G:
                case PhaseMeasurementEnum.UV12:
                case PhaseMeasurementEnum.UV23:
                case PhaseMeasurementEnum.UV31:
                case PhaseMeasurementEnum.UI1:
                case PhaseMeasurementEnum.UI2:
                case PhaseMeasurementEnum.UI3:
                case PhaseMeasurementEnum.UIN:
                case PhaseMeasurementEnum.UIG:
                case PhaseMeasurementEnum.UI12:
                case PhaseMeasurementEnum.UI23:
                case PhaseMeasurementEnum.UI31:
                case PhaseMeasurementEnum.UVDC:
                case PhaseMeasurementEnum.UIDC:
                case PhaseMeasurementEnum.UIAUX:
                case PhaseMeasurementEnum.UP1:
                case PhaseMeasurementEnum.UP2:
                case PhaseMeasurementEnum.UP3:
                case PhaseMeasurementEnum.UPN:
                case PhaseMeasurementEnum.UP12:
                case PhaseMeasurementEnum.UP23:
                case PhaseMeasurementEnum.UP31:
                case PhaseMeasurementEnum.UL1:
                case PhaseMeasurementEnum.UL2:
                case PhaseMeasurementEnum.UL3:
                case PhaseMeasurementEnum.ULN:
                case PhaseMeasurementEnum.UL12:
                case PhaseMeasurementEnum.UL23:
                case PhaseMeasurementEnum.UL31:
                case PhaseMeasurementEnum.UV123:
                case PhaseMeasurementEnum.UI123:
                case PhaseMeasurementEnum.UP123:
                case PhaseMeasurementEnum.UL123:
                case PhaseMeasurementEnum.UVLEAK:
                case PhaseMeasurementEnum.UILEAK:
                case PhaseMeasurementEnum.UPDC:
                    feeder = 1;
                    network = 0;
                    source = 0;
                    break;
                case (PhaseMeasurementEnum.UFREQUENCY):
                    source = 1;
                    feeder = 0;
                    network = 0;
                    break;
                case (PhaseMeasurementEnum.None):
                    throw new Exception("Phase must be defined for PQ parmaters.");
                default:
                    throw new Exception("phase not defined :" + phase.ToString());
            }
        }
    }
}
