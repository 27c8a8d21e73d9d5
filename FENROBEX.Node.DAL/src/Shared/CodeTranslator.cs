/*
 * Turns a measurement code object into a text key, then uses that key to find a column mapping
 * loaded from the Sig_SupportedParameters table. Init must run first. It reads every row of that
 * table through the given DataAgent and fills a dictionary keyed by ParameterName. GetParameter
 * then builds the key from the code's runtime type, aggregation, group, harmonic setting,
 * voltage/current type, phase and attribute. It looks the key up in that dictionary and returns
 * the object that Clone gives back, with its Code set to the requested code. The dictionary is the
 * only state shared between the loading path and the lookup path.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using static FENROBEX.Node.DAL.Database.Summaries;
using FENROBEX.DBFramework;
using FENROBEX.DBFramework.Queries;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.DAL.Shared
{
    public class CodeTranslator
    {
        /// <summary>
        /// Keyed by the ParameterName column text, compared with the default case-sensitive ordinal
        /// string comparer, so every key GetParameterKeyValue builds must match a stored name
        /// character for character. It stays empty until Init runs.
        /// </summary>
        private Dictionary<string, DBParameterMapping> _Map;

        /// <summary>
        /// Only creates the empty map, so a lookup made before Init finds nothing and ends in the
        /// ArgumentException thrown by DB_GetParameterCode.
        /// </summary>
        public CodeTranslator()
        {
            _Map = new Dictionary<string, DBParameterMapping>();
        }

        /// <summary>
        /// Loads the mapping table through the given agent. The agent is disposed when loading
        /// ends, whether it succeeds or throws, so the caller must not use it afterwards. Calling
        /// Init again clears the map and reloads it.
        /// </summary>
        public void Init(DataAgent DataAgent)
        {
            CreateDBParameterMapping(DataAgent);
        }

        /// <summary>
        /// Resolves a code in two steps: GetParameterKeyValue builds the key, then
        /// DB_GetParameterCode looks it up. Failures surface as exceptions. An unsupported part of
        /// the code raises NotSupportedException or ArgumentOutOfRangeException, and a well-formed
        /// key that was not loaded raises ArgumentException.
        /// </summary>
        public DBParameterMapping GetParameter(ParameterCode code)
        {
            String parameterKeyValue = GetParameterKeyValue(code);
            if (parameterKeyValue == null)
            {
                return null;
            }
            return DB_GetParameterCode(parameterKeyValue, code);
        }

        /// <summary>
        /// Builds the key by testing the code's runtime type in a fixed order: SingleHarmonicCode,
        /// then statistics codes, then any other VoltageCurrentCode, then IOCode, then
        /// UserValueCode. Each branch returns or throws, so a code that matches an earlier test
        /// never reaches a later one, and reordering the tests would change the keys some codes
        /// get. A null code fails every type test and reaches the final throw, where reading
        /// CodeName raises NullReferenceException.
        /// </summary>
        public string GetParameterKeyValue(ParameterCode code)
        {
            // Every branch except the IO one appends to this builder in the same order: optional
            // aggregation prefix, group name, separator, qualifiers, phase.
            StringBuilder keyGenerator = new StringBuilder();

            #region SHC
            if (code is SingleHarmonicCode)
            {
                SingleHarmonicCode shc = (SingleHarmonicCode)code;
                // The aggregation prefix is added only for this computation type; for any other
                // computation type the key starts directly with the group name. Aggregation types
                // not listed in the switch add no prefix either.
                if (shc.ComputationType == CodesComputationType.BinaryClassABasedHarmonic)
                {
                    // Note: Only Voltage and current HarmonicRMS, HarmonicRMSPercent and ActivePower HarmonicCodes can be Ten minute or CLS-A or 3 Sec
                    switch (shc.AggregationType)
                    {
                        case CodesAggregationType.BaseClassA:
                            keyGenerator.Append("ClsA_");
                            break;

                        case CodesAggregationType.ThreeSeconds:
                            keyGenerator.Append("ThreeSec_");
                            break;

                        case CodesAggregationType.TenMinutes:
                            keyGenerator.Append("TenMin_");
                            break;
                    }
                }

                // The group picks the base name, and any group not listed throws
                // NotSupportedException.
                switch (shc.Group)
                {
                    case CodesGroup.RMSHarmonic:
                        keyGenerator.Append("HARMONIC_RMS");
                        break;

                    case CodesGroup.RMSHarmonicGroup:
                        keyGenerator.Append("HARMONIC_RMS_GROUP");
                        break;

                    case CodesGroup.RMSHarmonicSubGroup:
                        keyGenerator.Append("HARMONIC_RMS_SUBGROUP");
                        break;

                    case CodesGroup.RMSHarmonicPercent:
                        keyGenerator.Append("HARMONIC_RMSPERCENT");
                        break;

                    case CodesGroup.RMSHarmonicPercentGroup:
                        keyGenerator.Append("HARMONIC_RMSPERCENT_GROUP");
                        break;

                    case CodesGroup.RMSHarmonicPercentSubGroup:
                        keyGenerator.Append("HARMONIC_RMSPERCENT_SUBGROUP");
                        break;

                    case CodesGroup.ActivePowerHarmonic:
                        keyGenerator.Append("HARMONIC_ACTIVEPOWER");
                        break;

                    case CodesGroup.ReactivePowerHarmonic:
                        keyGenerator.Append("HARMONIC_REACTIVEPOWER");
                        break;

                    case CodesGroup.InterHarmonicAmplitude:
                        keyGenerator.Append("INTERHARMONIC");
                     
                        break;
                    case CodesGroup.InterHarmonicAngle:
                        keyGenerator.Append("INTERHARMONICANGLE");
                        break;

                    case CodesGroup.InterHarmonicPhasorsAngle:
                        keyGenerator.Append("INTERHARMONICPHASORANGLE");
                        break;

                    case CodesGroup.InterHarmonicGroup:
                        keyGenerator.Append("INTERHARMONIC_GROUP");
                        
                        break;

                    case CodesGroup.InterHarmonicSubGroup:
                        keyGenerator.Append("INTERHARMONIC_SUBGROUP");

                        break;
                    default:
                        throw new NotSupportedException("IOCODE:" + shc.Group);
                }

                // Worked example: a Class-A harmonic code with TenMinutes aggregation, group
                // RMSHarmonicPercent, type Voltage and phase L2 gives
                // TenMin_HARMONIC_RMSPERCENT_V2.
                keyGenerator.Append("_");

                switch (shc.VoltageCurrentType)
                {
                    case CodesVoltageCurrentType.Voltage:
                        keyGenerator.Append("V");
                        break;

                    case CodesVoltageCurrentType.Current:
                        keyGenerator.Append("I");
                        break;

                    case CodesVoltageCurrentType.VoltageAndCurrent:
                        keyGenerator.Append("L");
                        break;

                    // None adds nothing, so the phase follows the underscore directly, as in
                    // HARMONIC_RMS_1.
                    case CodesVoltageCurrentType.None:
                        break;
                    default:
                        throw new NotSupportedException("VoltageCurrentType: " + shc.VoltageCurrentType);
                }

                // Only single phases and line pairs are encoded here. The three-phase values throw
                // in this branch, while the same switch in the other branches writes TOTAL. None
                // and any unlisted phase add nothing.
                switch (shc.Phase)
                {
                    case CodesPhase.L1:
                        keyGenerator.Append("1");
                        break;

                    case CodesPhase.L2:
                        keyGenerator.Append("2");
                        break;

                    case CodesPhase.L3:
                        keyGenerator.Append("3");
                        break;

                    case CodesPhase.LN:
                        keyGenerator.Append("N");
                        break;

                    case CodesPhase.L5:
                        keyGenerator.Append("5");
                        break;

                    case CodesPhase.L12:
                        keyGenerator.Append("12");
                        break;

                    case CodesPhase.L23:
                        keyGenerator.Append("23");
                        break;

                    case CodesPhase.L31:
                        keyGenerator.Append("31");
                        break;

                    case CodesPhase.L123:
                    case CodesPhase.L123Delta:
                    case CodesPhase.L123TopologyDependent:
                        throw new NotSupportedException("Code Phase:" + shc.Phase);
                    case CodesPhase.None:
                        break;
                    default:
                        break;
                }
                
                // No attribute suffix is added in this branch, so harmonic codes that differ only
                // in ParameterAttribute map to one key.
                return keyGenerator.ToString();
            } 
            #endregion

            #region FlickerCode Statistics && ParameterExistenceCode IsStatisticCode
            // Catches every StatisticsCode, plus data-existence codes flagged as statistics.
            // Because this test comes before the general VoltageCurrentCode branch, those codes
            // get the STATISTICS_ layout instead of the attribute-suffixed one.
            if (code is StatisticsCode || (code is DataExistenceCode && ((DataExistenceCode)code).IsStatisticCode))
            {
                // The cast throws InvalidCastException for a matching code that is not a
                // VoltageCurrentCode.
                VoltageCurrentCode sc = (VoltageCurrentCode)code;
                // Unlike the harmonic branch, this branch also knows TenSeconds. Each if tests a
                // different value, so at most one prefix is added, and other aggregation types add
                // none.
                if (sc.ComputationType == CodesComputationType.BinaryClassABased)
                {
                    // Applied also to DataExistence code which is also a StatisticCode and which aggragationtype
                    if (sc.AggregationType == CodesAggregationType.BaseClassA)
                    {
                        keyGenerator.Append("ClsA_");
                    }

                    if (sc.AggregationType == CodesAggregationType.ThreeSeconds)
                    {
                        keyGenerator.Append("ThreeSec_");
                    }

                    if (sc.AggregationType == CodesAggregationType.TenMinutes)
                    {
                        keyGenerator.Append("TenMin_");
                    }

                    if (sc.AggregationType == CodesAggregationType.TenSeconds)
                    {
                        keyGenerator.Append("TenSec_");
                    }
                }

                // Frequency and FrequencyWithFFTFilter get distinct names here, FREQUENCYDEVICE
                // and FREQUENCYWITHFFT, whereas the general branch maps both to FREQUENCY.
                // FundamentalPhasorAngle is not listed here and so throws.
                switch (code.Group)
                {
                    case CodesGroup.Frequency:
                        keyGenerator.Append("FREQUENCYDEVICE");
                        break;
                    case CodesGroup.FrequencyWithFFTFilter:
                        keyGenerator.Append("FREQUENCYWITHFFT");
                        break;
                    case CodesGroup.Peak:
                        keyGenerator.Append("PEAK");
                        break;
                    case CodesGroup.RMS:
                        keyGenerator.Append("RMS");
                        break;
                    case CodesGroup.HarmonicRMS:
                        keyGenerator.Append("HARMONICRMS");
                        break;
                    case CodesGroup.THD:
                        keyGenerator.Append("THD");
                        break;
                    case CodesGroup.Crest:
                        keyGenerator.Append("CREST");
                        break;
                    case CodesGroup.KFactor:
                        keyGenerator.Append("KFACTOR");
                        break;
                    case CodesGroup.Negative_Unbalance:
                        keyGenerator.Append("UNBALANCE_NEGATIVE");
                        break;
                    case CodesGroup.Zero_Unbalance:
                        keyGenerator.Append("UNBALANCE_ZERO");
                        break;
                    case CodesGroup.Positive_Sequence:
                        keyGenerator.Append("POSITIVE_SEQUENCE");
                        break;
                    case CodesGroup.Negative_Sequence:
                        keyGenerator.Append("NEGATIVE_SEQUENCE");
                        break;
                    case CodesGroup.Zero_Sequence:
                        keyGenerator.Append("ZERO_SEQUENCE");
                        break;
                    case CodesGroup.ActivePower:
                        keyGenerator.Append("ACTIVEPOWER");
                        break;
                    case CodesGroup.ReactivePower:
                        keyGenerator.Append("REACTIVEPOWER");
                        break;
                    case CodesGroup.ApparentPower:
                        keyGenerator.Append("APPARENTPOWER");
                        break;
                    case CodesGroup.PowerFactor:
                        keyGenerator.Append("POWERFACTOR");
                        break;
                    case CodesGroup.UnderDeviation:
                        keyGenerator.Append("UNDER_DEVIATION");
                        break;
                    case CodesGroup.OverDeviation:
                        keyGenerator.Append("OVER_DEVIATION");
                        break;
                    // Flagging returns at once, keeping only the optional prefix (for example
                    // ClsA_FLAGGING) and skipping the harmonic, type and phase parts.
                    case CodesGroup.Flagging:
                        keyGenerator.Append("FLAGGING");
                        return keyGenerator.ToString();
                    default:
                        throw new NotSupportedException("CODEGROUP:" + code.Group);
                }

                keyGenerator.Append("_");

                // Only Fundamental marks the key here, so All and AllExceptFirstHarmonic produce
                // the same key in this branch. In the general branch the latter adds HARM_.
                switch (sc.HarmonicsInCalculation)
                {
                    case CodeHarmonicsInCalculation.All:
                        break;
                    case CodeHarmonicsInCalculation.AllExceptFirstHarmonic:
                        break;
                    case CodeHarmonicsInCalculation.Fundamental:
                        keyGenerator.Append("FUND_");
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                keyGenerator.Append("STATISTICS_");

                switch (sc.VoltageCurrentType)
                {
                    case CodesVoltageCurrentType.Voltage:
                        keyGenerator.Append("V");
                        break;

                    case CodesVoltageCurrentType.Current:
                        keyGenerator.Append("I");
                        break;

                    case CodesVoltageCurrentType.VoltageAndCurrent:
                        keyGenerator.Append("L");
                        break;

                    // None drops the trailing underscore of STATISTICS_, so the phase is appended
                    // straight after it. For example, group RMS with harmonics All, type None and
                    // phase L123 gives RMS_STATISTICSTOTAL.
                    case CodesVoltageCurrentType.None:
                        keyGenerator.Remove(keyGenerator.Length - 1, 1);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // The three three-phase forms all collapse to TOTAL, so they share one key.
                switch (sc.Phase)
                {
                    case CodesPhase.L1:
                        keyGenerator.Append("1");
                        break;

                    case CodesPhase.L2:
                        keyGenerator.Append("2");
                        break;

                    case CodesPhase.L3:
                        keyGenerator.Append("3");
                        break;

                    case CodesPhase.LN:
                        keyGenerator.Append("N");
                        break;

                    case CodesPhase.L5:
                        keyGenerator.Append("5");
                        break;

                    case CodesPhase.L12:
                        keyGenerator.Append("12");
                        break;

                    case CodesPhase.L23:
                        keyGenerator.Append("23");
                        break;

                    case CodesPhase.L31:
                        keyGenerator.Append("31");
                        break;

                    case CodesPhase.L123:
                    case CodesPhase.L123Delta:
                    case CodesPhase.L123TopologyDependent:
                        keyGenerator.Append("TOTAL");
                        break;
                    case CodesPhase.None:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Example: a Class-A code with BaseClassA aggregation, group RMS, Fundamental
                // harmonics, type Voltage and phase L1 yields ClsA_RMS_FUND_STATISTICS_V1. No
                // attribute suffix is added in this branch.
                return keyGenerator.ToString();
            } 
            #endregion

            #region VPMCode

            // Handles the remaining VoltageCurrentCode types, including data-existence codes not
            // flagged as statistics. Here the key ends with an attribute suffix after a final
            // underscore.
            if (code is VoltageCurrentCode)
            {
                VoltageCurrentCode vpmc = (VoltageCurrentCode)code;
                // Same prefix rule as the statistics branch: prefixes come only with this
                // computation type, and aggregation types outside the four listed add nothing.
                if (vpmc.ComputationType == CodesComputationType.BinaryClassABased)
                {
                    switch (vpmc.AggregationType)
                    {
                        case CodesAggregationType.BaseClassA:
                            keyGenerator.Append("ClsA_");
                            break;

                        case CodesAggregationType.ThreeSeconds:
                            keyGenerator.Append("ThreeSec_");
                            break;

                        case CodesAggregationType.TenMinutes:
                            keyGenerator.Append("TenMin_");
                            break;
                        case CodesAggregationType.TenSeconds:
                            keyGenerator.Append("TenSec_");
                            break;

                    }
                }

                switch (code.Group)
                {
                    case CodesGroup.FrequencyWithFFTFilter:
                    case CodesGroup.Frequency:
                        keyGenerator.Append("FREQUENCY");
                        break;

                    case CodesGroup.Peak:
                        keyGenerator.Append("PEAK");
                        break;

                    case CodesGroup.RMS:
                        keyGenerator.Append("RMS");
                        break;

                    case CodesGroup.HarmonicRMS:
                        keyGenerator.Append("HARMONICRMS");
                        break;

                    case CodesGroup.THD:
                        keyGenerator.Append("THD");
                        break;

                    case CodesGroup.Crest:
                        keyGenerator.Append("CREST");
                        break;

                    case CodesGroup.KFactor:
                        keyGenerator.Append("KFACTOR");
                        break;

                    case CodesGroup.Negative_Unbalance:
                        keyGenerator.Append("UNBALANCE_NEGATIVE");
                        break;

                    case CodesGroup.Zero_Unbalance:
                        keyGenerator.Append("UNBALANCE_ZERO");
                        break;

                    case CodesGroup.Positive_Sequence:
                        keyGenerator.Append("POSITIVE_SEQUENCE");
                        break;

                    case CodesGroup.Negative_Sequence:
                        keyGenerator.Append("NEGATIVE_SEQUENCE");
                        break;

                    case CodesGroup.Zero_Sequence:
                        keyGenerator.Append("ZERO_SEQUENCE");
                        break;

                    case CodesGroup.ActivePower:
                        keyGenerator.Append("ACTIVEPOWER");
                        break;

                    case CodesGroup.ReactivePower:
                        keyGenerator.Append("REACTIVEPOWER");
                        break;

                    case CodesGroup.ApparentPower:
                        keyGenerator.Append("APPARENTPOWER");
                        break;

                    case CodesGroup.PowerFactor:
                        keyGenerator.Append("POWERFACTOR");
                        break;

                    case CodesGroup.UnderDeviation:
                        keyGenerator.Append("UNDER_DEVIATION");
                        break;

                    case CodesGroup.OverDeviation:
                        keyGenerator.Append("OVER_DEVIATION");
                        break;
                    // FundamentalPhasorAngle is accepted only in this branch, where it becomes
                    // PHASORS_ANGLE.
                    case CodesGroup.FundamentalPhasorAngle:
                        keyGenerator.Append("PHASORS_ANGLE");
                        break;
                    case CodesGroup.Flagging:
                        keyGenerator.Append("FLAGGING");
                        return keyGenerator.ToString();
                    default:
                        throw new NotSupportedException("CODEGROUP:" + code.Group);
                }

                keyGenerator.Append("_");

                // Here AllExceptFirstHarmonic adds HARM_, so All and AllExceptFirstHarmonic codes
                // of the same group yield different keys.
                switch (vpmc.HarmonicsInCalculation)
                {
                    case CodeHarmonicsInCalculation.All:
                        break;
                    case CodeHarmonicsInCalculation.AllExceptFirstHarmonic:
                        keyGenerator.Append("HARM_");
                        break;
                    case CodeHarmonicsInCalculation.Fundamental:
                        keyGenerator.Append("FUND_");
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                if (code is StatisticsCode)
                {
                    keyGenerator.Append("STATISTICS_");
                }

                switch (vpmc.VoltageCurrentType)
                {
                    case CodesVoltageCurrentType.Voltage:
                        keyGenerator.Append("V");
                        break;

                    case CodesVoltageCurrentType.Current:
                        keyGenerator.Append("I");
                        break;

                    case CodesVoltageCurrentType.VoltageAndCurrent:
                        keyGenerator.Append("L");
                        break;

                    // None removes the underscore appended after the group or harmonic part.
                    // Example: group Frequency, harmonics All, type None, phase None, attribute
                    // Avg goes FREQUENCY_, then FREQUENCY, then FREQUENCY_ again after the
                    // separator below, and finally FREQUENCY_Avg.
                    case CodesVoltageCurrentType.None:
                        keyGenerator.Remove(keyGenerator.Length - 1, 1);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                switch (vpmc.Phase)
                {
                    case CodesPhase.L1:
                        keyGenerator.Append("1");
                        break;
                    case CodesPhase.L2:
                        keyGenerator.Append("2");
                        break;
                    case CodesPhase.L3:
                        keyGenerator.Append("3");
                        break;
                    case CodesPhase.LN:
                        keyGenerator.Append("N");
                        break;
                    case CodesPhase.L5:
                        keyGenerator.Append("5");
                        break;
                    case CodesPhase.L12:
                        keyGenerator.Append("12");
                        break;
                    case CodesPhase.L23:
                        keyGenerator.Append("23");
                        break;
                    case CodesPhase.L31:
                        keyGenerator.Append("31");
                        break;
                    case CodesPhase.L123:
                    case CodesPhase.L123Delta:
                    case CodesPhase.L123TopologyDependent:
                        keyGenerator.Append("TOTAL");
                        break;
                    case CodesPhase.None:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Separator before the attribute; it is appended even when the phase added
                // nothing.
                keyGenerator.Append("_");

                // Data-existence codes always use the Avg form whatever their own attribute, so
                // they share the key of the matching average code.
                if (code is DataExistenceCode)
                {
                    keyGenerator.Append("Avg");
                }
                else
                {

                    // Sum is accepted here, unlike in the IO branch, and any other attribute
                    // throws NotSupportedException.
                    switch (vpmc.ParameterAttribute)
                    {
                        case CodesAttribute.Base:
                            keyGenerator.Append("Base");
                            break;

                        case CodesAttribute.Min:
                            keyGenerator.Append("Min");
                            break;

                        case CodesAttribute.Max:
                            keyGenerator.Append("Max");
                            break;

                        case CodesAttribute.Avg:
                            keyGenerator.Append("Avg");
                            break;

                        case CodesAttribute.Sum:
                            keyGenerator.Append("Sum");
                            break;

                        default:
                            throw new NotSupportedException("Attribute:" + vpmc.ParameterAttribute);
                    }
                }
                // Example: a code that is not Class-A based, with group RMS, harmonics All, type
                // Current, phase L2 and attribute Max gives RMS_I2_Max. With Class-A computation
                // and TenMinutes aggregation it becomes TenMin_RMS_I2_Max.
                return keyGenerator.ToString();
            } 
            #endregion

            #region IOCode
            // The IO branch builds its key in this string rather than in the builder.
            string iokeyname;
            if (code is IOCode)
            {
                IOCode io = (IOCode)code;
                // Digital, relay and analogue groups return at once, so their attribute is
                // ignored. Only Vdc goes on to take an attribute suffix.
                switch (io.Group)
                {
                    case CodesGroup.DigitalInput:
                        iokeyname = "IO_DIGITAL_INPUT";
                        return iokeyname;
                    case CodesGroup.DigitalOutput:
                        iokeyname = "IO_DIGITAL_OUTPUT";
                        return iokeyname;
                    case CodesGroup.Relay:
                        iokeyname = "IO_RELAY";
                        return iokeyname;
                    case CodesGroup.AnalogueInput:
                        iokeyname = "IO_ANALOGUE_INPUT";
                        return iokeyname;
                    case CodesGroup.AnalogueOutput:
                        iokeyname = "IO_ANALOGUE_OUTPUT";
                        return iokeyname;
                    case CodesGroup.Vdc:
                        iokeyname = "VDC";
                        break;
                    default:
                        throw new NotSupportedException("IOCode:" + io.Group);
                }

                // Base leaves the name as VDC, and Min, Max or Avg give VDC_Min, VDC_Max or
                // VDC_Avg. Sum or any other value throws ArgumentOutOfRangeException.
                switch (code.ParameterAttribute)
                {
                    case CodesAttribute.Base:
                        iokeyname += "";
                        break;
                    case CodesAttribute.Min:
                        iokeyname += "_Min";
                        break;
                    case CodesAttribute.Max:
                        iokeyname += "_Max";
                        break;
                    case CodesAttribute.Avg:
                        iokeyname += "_Avg";
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                return iokeyname;
            } 
    
            #endregion

            #region UserValueCode
            if (code is UserValueCode)
            {
                UserValueCode uvc = (UserValueCode)code;
                // Only the UserValues group is supported, and its key is the fixed USERVALUES with
                // no other part.
                switch (uvc.Group)
                {
                    case CodesGroup.UserValues:
                        keyGenerator.Append("USERVALUES");
                        break;
                    default:
                        throw new NotSupportedException("UserValuesCode:" + uvc.Group);
                }
                return keyGenerator.ToString();
            } 
            #endregion
            
            // Reached by any code type not handled above, with the code's CodeName as the message.
            throw new NotSupportedException(code.CodeName);
        }

        /// <summary>
        /// Looks the key up in the map loaded by Init. On a hit it sets Code on the object Clone
        /// returns rather than on the stored entry. A miss throws ArgumentException naming the key;
        /// this covers names absent from the table as well as rows skipped during loading.
        /// </summary>
        private DBParameterMapping DB_GetParameterCode(string parameterKeyValue, ParameterCode code)
        {
            DBParameterMapping parameter = null;

            if (_Map.TryGetValue(parameterKeyValue, out parameter))
            {
                DBParameterMapping pm = parameter.Clone();
                pm.Code = code;
                return pm;
            }
            else
            {
                throw new ArgumentException("Not In Supported Parameters " + parameterKeyValue);
            }
        }

        private void CreateDBParameterMapping(DataAgent dataAgent)
        {
            // Clearing first lets Init run again without Add failing on names left from the
            // previous load.
            _Map.Clear();
           
            StringBuilder qBuilder = new StringBuilder();
            qBuilder.Append("SELECT ParameterName , ClassID, IndexType, SummaryColumn, ColumnDataType, ParameterDataType,[Group] ");
            qBuilder.Append("FROM Sig_SupportedParameters ");

            // The query has no filter, so every row of the table is read in one pass.
            SelectQuery query = new SelectQuery(qBuilder.ToString());

            // Disposes the caller's agent when the block ends, including when a read or the Add
            // below throws.
            using (dataAgent)
            {
                dataAgent.OpenConnection();

                using (DbDataReader reader = dataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        // ClassID and IndexType are cast from int to their enums without a range
                        // check, so a value outside the enum is stored as it is.
                        ParameterClass classID = (ParameterClass)DataAgent.GetDataReaderValue<int>(reader, "ClassID");
                        string parameterName = DataAgent.GetDataReaderValue<string>(reader, "ParameterName");
                        string summaryColumn = DataAgent.GetDataReaderValue<string>(reader, "SummaryColumn");
                        IndexType indexType = (IndexType)DataAgent.GetDataReaderValue<int>(reader, "IndexType");
                        string columnDataType = DataAgent.GetDataReaderValue<string>(reader, "ColumnDataType");
                        string parameterDataType = DataAgent.GetDataReaderValue<string>(reader, "ParameterDataType");
                        DBDataType dBColumn;
                        // Type names must match exactly, case included. An unlisted column type
                        // skips to the next row, because continue inside a switch applies to the
                        // enclosing while loop. That parameter then has no mapping, and its
                        // lookups throw ArgumentException.
                        switch (columnDataType)
                        {
                            case "real":
                                dBColumn = DBDataType.Real;
                                break;
                            case "bigint":
                                dBColumn = DBDataType.Long;
                                break;
                            case "[varbinary](MAX)":
                                dBColumn = DBDataType.ByteArray;
                                break;
                            case "tinyint":
                                dBColumn = DBDataType.Byte;
                                break;
                            default:
                                continue;
                        }

                        DBDataType dBValue;
                        // The accepted value types differ from the column types: double is allowed
                        // here, varbinary is not. An unlisted value type skips the row the same
                        // way.
                        switch (parameterDataType)
                        {
                            case "real":
                                dBValue = DBDataType.Real;
                                break;
                            case "bigint":
                                dBValue = DBDataType.Long;
                                break;
                            case "double":
                                dBValue = DBDataType.Double;
                                break;
                            case "tinyint":
                                dBValue = DBDataType.Byte;
                                break;
                            default:
                                continue;

                        }

                        // Group is read only for rows that passed both type checks.
                        string group = DataAgent.GetDataReaderValue<string>(reader, "Group");

                        DBParameterMapping mapping = new DBParameterMapping(classID, indexType, summaryColumn, dBColumn, group, dBValue);

                        // Add throws ArgumentException if two rows share a ParameterName. That
                        // aborts the load and leaves the map holding only the rows read before the
                        // duplicate.
                        _Map.Add(parameterName, mapping);
                    }
                }
            }
        }
    }
}
