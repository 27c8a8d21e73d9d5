/*
 * Maps PQDIF quantity characteristic tags and a few channel-name strings to the group names used
 * by the measurement model. It also turns a series' raw values into single-precision floats and
 * then applies scale and offset. The two group methods return enum names as strings. A null result
 * lets the caller fall back to the channel, and an empty string means no string match.
 * ValidateSeriesValuesIsFloatConvertable must run before EditValuesIfNeeded, because the second
 * casts every item to FENROBEXValue<float>. Both methods replace the caller's list through the ref
 * parameter, and doConvertToBaseData picks BaseDataValue<float> or plain FENROBEXValue<float>
 * items in each.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Protocols.PQDIF
{
    public partial class PQSPQDIFEngine
    {
        /// <summary>
        /// Returns the group name for a characteristic tag, or null when the caller should use the
        /// channel instead. Only the HRMS branch reads tag, channelName, quantity and valueType
        /// together; every other case decides from PQDIFGroup alone. The only exception is the
        /// default case, which also looks at quantity. harmonicNum reports a harmonic order parsed
        /// from the channel name, when one is found.
        /// </summary>
        private string ConvertQuantityCharacteristicsTagToGroup(FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag PQDIFGroup, FENROBEX.PQDif.Common.ID.QuantityTypeTag tag, string channelName, FENROBEX.PQDif.Common.ID.QuantityUnitsID? quantity, FENROBEX.PQDif.Common.ID.SeriesValueTypeID? valueType, out int harmonicNum)
        {
            // -1 means no harmonic order was parsed. Every path except the "hrm" parse returns
            // with this value. A failed TryParse there sets it to 0 instead.
            harmonicNum = -1;
            
            // Each case returns directly, so no case falls through to another. Where two labels
            // are stacked, both tags map to the same group.
            switch (PQDIFGroup)
            {               
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_PEAK:
                    {
                        return Data.Measurements.Enums.Group.BH_PEAK.ToString();                        
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_RMS:
                    {
                        return Data.Measurements.Enums.Group.RMS.ToString();
                    }
                // The checks run in a fixed order: a response type first, then a channel name
                // containing "hrm", then one containing "harmonic", and finally
                // POWER_FACTOR_MIN_MAX for everything else, including a null or empty channel
                // name. Reordering them changes the group for names that match more than one test.
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_HRMS:
                    {
                        // A response quantity goes to HARM_MIN_MAX whatever the channel name is,
                        // and harmonicNum stays -1.
                        if (tag == FENROBEX.PQDif.Common.ID.QuantityTypeTag.ID_QT_RESPONSE)
                            return Data.Measurements.Enums.Group.HARM_MIN_MAX.ToString();
                        else if (!string.IsNullOrEmpty(channelName) && channelName.ToLower().Contains("hrm")) //translate 50 HRMS11 to harmonic 11
                        {
                            // Any exception while cutting or parsing the name falls back to HRMS
                            // instead of failing the whole conversion.
                            try
                            {
                                // The search runs on the lower-cased name, and 3 is added to skip
                                // past "hrm" itself. For example, "va hrm7" has "hrm" at index 3,
                                // so indOfHRMS is 6.
                                var indOfHRMS = channelName.ToLower().IndexOf("hrm") + 3; 
                                // The substring runs from indOfHRMS to the end of the name. In "Va
                                // HRM7" that is "7", which parses to harmonicNum 7. If the rest is
                                // not an integer, TryParse fails and sets harmonicNum to 0.
                                if (int.TryParse(channelName.Substring(indOfHRMS, channelName.Length - indOfHRMS), out harmonicNum))
                                {
                                    //PQDIF harmonic RMS or angle or also as power harmonics as non polar triplex 
                                    if (quantity == FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_DEGREES)
                                    {
                                        // The degrees unit is checked before the value type, so an
                                        // angle series is HRMSANG even if it is a max, min or avg
                                        // series.
                                        return Data.Measurements.Enums.Group.HRMSANG.ToString();
                                    }

                                    else if (valueType == FENROBEX.PQDif.Common.ID.SeriesValueTypeID.ID_SERIES_VALUE_TYPE_MAX ||
                                    valueType == FENROBEX.PQDif.Common.ID.SeriesValueTypeID.ID_SERIES_VALUE_TYPE_MIN ||
                                    valueType == FENROBEX.PQDif.Common.ID.SeriesValueTypeID.ID_SERIES_VALUE_TYPE_AVG)
                                    {
                                        // Min, max and average series of a numbered harmonic share
                                        // one group, which is also the group used for response
                                        // quantities.
                                        return Data.Measurements.Enums.Group.HARM_MIN_MAX.ToString();
                                    }
                                    else
                                    {
                                        // Any other value type, including a null valueType, is
                                        // treated as a plain harmonic RMS series.
                                        return Data.Measurements.Enums.Group.HRMS.ToString();
                                    }
                                }
                                else
                                {
                                    // The name contains "hrm", but no integer follows it.
                                    // harmonicNum is now 0 from the failed TryParse.
                                    return Data.Measurements.Enums.Group.HRMS.ToString();
                                }
                            }
                            catch
                            {
                                // If the exception came before TryParse ran, harmonicNum is still
                                // -1.
                                return Data.Measurements.Enums.Group.HRMS.ToString();
                            }
                        }
                        else if (!string.IsNullOrEmpty(channelName) && channelName.ToLower().Contains("harmonic")) //translate  Voltage Ah Harmonic to harmonic 
                        {
                            // A name containing "harmonic" but not "hrm" gives HRMS without a
                            // harmonic order, so harmonicNum stays -1.
                            return Data.Measurements.Enums.Group.HRMS.ToString();
                        }
                        else
                            return Data.Measurements.Enums.Group.POWER_FACTOR_MIN_MAX.ToString();                    
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_FREQUENCY:
                    {
                        return Data.Measurements.Enums.Group.FREQUENCY.ToString();
                    }
                // Both the total THD tag and its RMS-based variant map to THD. The even and odd
                // pairs below follow the same pattern.
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_TOTAL_THD:
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_TOTAL_THD_RMS:
                    {
                        return Data.Measurements.Enums.Group.THD.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_EVEN_THD:
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_EVEN_THD_RMS:
                    {
                        return Data.Measurements.Enums.Group.THDEVEN.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_ODD_THD:
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_ODD_THD_RMS:
                    {
                        return Data.Measurements.Enums.Group.THDODD.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_CREST_FACTOR:
                    {
                        return Data.Measurements.Enums.Group.CRESTF.ToString();
                    }
                // The zero-to-positive sequence ratio maps to ZUNBAL. The negative-to-positive
                // ratio below maps to UNBAL.
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_S0S1:
                    {
                        return Data.Measurements.Enums.Group.ZUNBAL.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_S2S1:
                    {
                        return Data.Measurements.Enums.Group.UNBAL.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_SPOS:
                    {
                        return Data.Measurements.Enums.Group.PSEQ.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_SNEG:
                // This second tag lands on NSEQ just like ID_QC_SNEG. The paired zero-sequence tag
                // below works the same way for ZSEQ.
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_SNEG_FENROBEX_4_BUG:
                    {
                        return Data.Measurements.Enums.Group.NSEQ.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_SZERO:
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_SZERO_FENROBEX_4_BUG:
                    {
                        return Data.Measurements.Enums.Group.ZSEQ.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_IHRMS:
                    {
                        return Data.Measurements.Enums.Group.IHRMS.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_FLKR_PST:
                    {
                        return Data.Measurements.Enums.Group.PST.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_FLKR_PLT:
                    {
                        return Data.Measurements.Enums.Group.PLT.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_FLKR_PINST:
                    {
                        return Data.Measurements.Enums.Group.FLKR_PINST.ToString();
                    }
                // The group name is used exactly as the enum spells it.
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_TEMPERATURE:
                    {
                        return Data.Measurements.Enums.Group.MEASUERD_TEMPERATURE.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_P:
                    {
                        return Data.Measurements.Enums.Group.ACTPWR.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_Q:
                    {
                        return Data.Measurements.Enums.Group.REAPWR.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_S:
                    {
                        return Data.Measurements.Enums.Group.APPPWR.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_PF:
                    {
                        return Data.Measurements.Enums.Group.PowerFactor.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_P_HARMONIC:
                    {
                        return Data.Measurements.Enums.Group.ACTPWRH.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_Q_HARMONIC:
                    {
                        return Data.Measurements.Enums.Group.REAPWRH.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_TIF:
                    {
                        return Data.Measurements.Enums.Group.TIF.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_P_INTG:
                    {
                        return Data.Measurements.Enums.Group.ENERGY_P_INTG.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_Q_INTG:
                    {
                        return Data.Measurements.Enums.Group.ENERGY_Q_INTG.ToString();
                    }
                // The interval apparent-energy tag and ID_QC_S_INTG below both produce
                // ENERGY_S_INTG, so a reader of the group cannot tell them apart.
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_S_IVL_INTG:
                    {
                        return Data.Measurements.Enums.Group.ENERGY_S_INTG.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_S_INTG:
                    {
                        return Data.Measurements.Enums.Group.ENERGY_S_INTG.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_P_INTG_POS:
                    {
                        return Data.Measurements.Enums.Group.ENERGY_P_INTG_POS.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_P_INTG_NEG:
                    {
                        return Data.Measurements.Enums.Group.ENERGY_P_INTG_NEG.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_Q_INTG_POS:
                    {
                        return Data.Measurements.Enums.Group.ENERGY_Q_INTG_POS.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_Q_INTG_NEG:
                    {
                        return Data.Measurements.Enums.Group.ENERGY_Q_INTG_NEG.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_K_FACTOR:
                    {
                        return Data.Measurements.Enums.Group.KFactor.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_TOLERANCE:
                    {
                        return Data.Measurements.Enums.Group.NOMINAL_TOLERANCE.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_ANGLE_FUND:
                    {
                        return Data.Measurements.Enums.Group.ANGLE_N_POLORITY.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_Q_FUND:
                    {
                        return Data.Measurements.Enums.Group.REACTIVE_POWER_N_POLORITY.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_S_FUND:
                    {
                        return Data.Measurements.Enums.Group.S_APPARENT_POWER_N_POLORITY.ToString();
                    }
                // The arithmetic power factor gets the same group as ID_QC_PF. Likewise,
                // ID_QC_S_ARITH below shares APPPWR with ID_QC_S.
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_PF_ARITH:
                    {
                        return Data.Measurements.Enums.Group.PowerFactor.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_S_ARITH:
                    {
                        return Data.Measurements.Enums.Group.APPPWR.ToString();
                    }
                // The arithmetic fundamental apparent power shares its group with ID_QC_S_FUND.
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_S_ARITH_FUND:
                    {
                        return Data.Measurements.Enums.Group.S_APPARENT_POWER_N_POLORITY.ToString();
                    }
                // This tag gets the same group as ID_QC_ANGLE_FUND.
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_P_FUND:
                    {
                        return Data.Measurements.Enums.Group.ANGLE_N_POLORITY.ToString();
                    }
	            // The spectrum tag and the harmonic-group spectrum tag both become HRMS, but
	            // unlike the HRMS branch above they never set harmonicNum.
	            case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_SPECTRA: //To support PQNet  as format was changed between ver 3 and 4
                    {
                        return Data.Measurements.Enums.Group.HRMS.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_SPECTRA_HGROUP: //To support PQNet  as format was changed between ver 3 and 4
                    {
                        return Data.Measurements.Enums.Group.HRMS.ToString();
                    }
                // Only the interharmonic-group spectrum tag maps to INTER_HARMONIC. ID_QC_IHRMS
                // maps to IHRMS instead.
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_SPECTRA_IGROUP: //To support PQNet  as format was changed between ver 3 and 4
                    {
                        return Data.Measurements.Enums.Group.INTER_HARMONIC.ToString();
                    }
                //To support Panel
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_AVG_IMBAL:
                {
                    // The average imbalance tag shares UNBAL with ID_QC_S2S1.
                    return Data.Measurements.Enums.Group.UNBAL.ToString();
                    }
                case FENROBEX.PQDif.Common.ID.QuantityCharacteristicsTag.ID_QC_NONE:
                {
                    return null; //To enable using CHANNEL INSTEAD
                }
                default:
                        // Unlisted tags return null only when the unit is ID_QU_NONE; a null
                        // quantity does not match and goes to the string path. For example, a tag
                        // named ID_QC_ABC_DEF would become "ABC.DEF": the prefix is removed and
                        // the remaining underscores turn into dots.
                        if (quantity == FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_NONE)
                            return  null; //To enable using CHANNEL INSTEAD
                        else
                            return PQDIFGroup.ToString().Replace("ID_QC_", "").Replace("_", ".");                    
            }
	   }

       /// <summary>
       /// Maps a channel name to a group by exact, case-sensitive comparison, so "ZeroUnbalance"
       /// does not match. Unlike ConvertQuantityCharacteristicsTagToGroup, no match gives
       /// string.Empty rather than null, so callers test for an empty string.
       /// </summary>
       private string ConvertPQDIFStrCharacteristicsToGroup(string PQDIFChannelName)
       {
            // A null name matches no case label and goes to the default, returning string.Empty.
            switch (PQDIFChannelName)
            {
                case "ZEROUNBALANCE":
                   return Data.Measurements.Enums.Group.ZUNBAL.ToString();
                case "OVERDEVIATION":
                    return Data.Measurements.Enums.Group.OVERDEV.ToString();
                case "UNDERDEVIATION":
                    return Data.Measurements.Enums.Group.UNDERDEV.ToString();                               
                // Any other name, including lowercase forms of the three above, ends up here.
                default:
                    return string.Empty;
            }
       }

	   /// <summary>
	   /// Replaces the list with float values of the same length and order. Every item must be an
	   /// FENROBEXValue of the CLR type that matches physicalDataType, or the cast throws
	   /// InvalidCastException. When doConvertToBaseData is true, the new items are
	   /// BaseDataValue&lt;float&gt;, which this code assigns to FENROBEXValue&lt;float&gt;
	   /// variables.
	   /// </summary>
	   private void ValidateSeriesValuesIsFloatConvertable(FENROBEX.PQDif.Common.ID.PhysicalDataType physicalDataType, bool doConvertToBaseData, ref List<Data.Common.Values.BaseValue> values)
            {
                // Each branch fills this list in the same order as the input, so index i of the
                // result comes from index i of values.
                List<Data.Common.Values.BaseValue> newValues = new List<Data.Common.Values.BaseValue>(); //Copy original and convert to BaseData
                        
                // This single NaN object is added once for every item of an unsupported type, so
                // all those list entries point to the same instance.
                Data.Common.Values.FENROBEXValue<float> nanValue = new Data.Common.Values.FENROBEXValue<float>(float.NaN, Data.Configurations.Enums.FENROBEXType.REAL4);
                // This is the BaseDataValue counterpart of nanValue, and it is shared across
                // entries in the same way.
                Data.Common.Values.BaseDataValue<float> nanBaseDataValue = new Data.Common.Values.BaseDataValue<float>(float.NaN, Data.Configurations.Enums.FENROBEXType.REAL4);
                // The PQDIF physical type decides which CLR type each item is unboxed as. A
                // mismatch between the two throws InvalidCastException partway through the loop,
                // and values is left unchanged.
                switch (physicalDataType)
                {
                    case FENROBEX.PQDif.Common.ID.PhysicalDataType.ID_PHYS_TYPE_INTEGER1:
                        // An empty input list gives an empty result in this case and in every
                        // other case.
                        foreach (var item in values)
                        {
                            // The byte read here widens to float without loss, since any byte
                            // value has an exact float form.
                            var currentValue = ((Data.Common.Values.FENROBEXValue<byte>)item).Value;
                            if (doConvertToBaseData)
                            {
                                Data.Common.Values.FENROBEXValue<float> newValue = new Data.Common.Values.BaseDataValue<float>(currentValue, Data.Configurations.Enums.FENROBEXType.REAL4);
                                newValues.Add(newValue);
                            }
                            else
                            {
                                Data.Common.Values.FENROBEXValue<float> newValue = new Data.Common.Values.FENROBEXValue<float>(currentValue, Data.Configurations.Enums.FENROBEXType.REAL4);
                                newValues.Add(newValue);
                            }
                        }
                        break;
                    case FENROBEX.PQDif.Common.ID.PhysicalDataType.ID_PHYS_TYPE_INTEGER2:
                        foreach (var item in values)
                        {
                            // Every short has an exact float form, so the widening keeps the
                            // value.
                            var currentValue = ((Data.Common.Values.FENROBEXValue<short>)item).Value;
                            if (doConvertToBaseData)
                            {
                                Data.Common.Values.FENROBEXValue<float> newValue = new Data.Common.Values.BaseDataValue<float>(currentValue, Data.Configurations.Enums.FENROBEXType.REAL4);
                                newValues.Add(newValue);
                            }
                            else
                            {
                                Data.Common.Values.FENROBEXValue<float> newValue = new Data.Common.Values.FENROBEXValue<float>(currentValue, Data.Configurations.Enums.FENROBEXType.REAL4);
                                newValues.Add(newValue);
                            }
                        }
                        break;
                    case FENROBEX.PQDif.Common.ID.PhysicalDataType.ID_PHYS_TYPE_INTEGER4:
                        foreach (var item in values)
                        {
                            // Int32 to float keeps only 24 bits of precision. For example,
                            // 16777217 is stored as 16777216.
                            var currentValue = ((Data.Common.Values.FENROBEXValue<Int32>)item).Value;
                            if (doConvertToBaseData)
                            {
                                Data.Common.Values.FENROBEXValue<float> newValue = new Data.Common.Values.BaseDataValue<float>(currentValue, Data.Configurations.Enums.FENROBEXType.REAL4);
                                newValues.Add(newValue);
                            }
                            else
                            {
                                Data.Common.Values.FENROBEXValue<float> newValue = new Data.Common.Values.FENROBEXValue<float>(currentValue, Data.Configurations.Enums.FENROBEXType.REAL4);
                                newValues.Add(newValue);
                            }
                        }
                        break;
                    case FENROBEX.PQDif.Common.ID.PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER1:
                        foreach (var item in values)
                        {
                            // The unsigned 1-byte type is read as byte, just like the signed case
                            // above, and converted the same way.
                            var currentValue = ((Data.Common.Values.FENROBEXValue<byte>)item).Value;
                            if (doConvertToBaseData)
                            {
                                Data.Common.Values.FENROBEXValue<float> newValue = new Data.Common.Values.BaseDataValue<float>(currentValue, Data.Configurations.Enums.FENROBEXType.REAL4);
                                newValues.Add(newValue);
                            }
                            else
                            {
                                Data.Common.Values.FENROBEXValue<float> newValue = new Data.Common.Values.FENROBEXValue<float>(currentValue, Data.Configurations.Enums.FENROBEXType.REAL4);
                                newValues.Add(newValue);
                            }
                        }
                        break;
                    case FENROBEX.PQDif.Common.ID.PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER2:
                        foreach (var item in values)
                        {
                            // Every UInt16 value, up to 65535, has an exact float form.
                            var currentValue = ((Data.Common.Values.FENROBEXValue<UInt16>)item).Value;
                            if (doConvertToBaseData)
                            {
                                Data.Common.Values.FENROBEXValue<float> newValue = new Data.Common.Values.BaseDataValue<float>(currentValue, Data.Configurations.Enums.FENROBEXType.REAL4);
                                newValues.Add(newValue);
                            }
                            else
                            {
                                Data.Common.Values.FENROBEXValue<float> newValue = new Data.Common.Values.FENROBEXValue<float>(currentValue, Data.Configurations.Enums.FENROBEXType.REAL4);
                                newValues.Add(newValue);
                            }
                        }
                        break;
                    case FENROBEX.PQDif.Common.ID.PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4:
                        foreach (var item in values)
                        {
                            // UInt32 to float can round just like Int32: 4294967295 becomes
                            // 4294967296.
                            var currentValue = ((Data.Common.Values.FENROBEXValue<UInt32>)item).Value;
                            if (doConvertToBaseData)
                            {
                                Data.Common.Values.FENROBEXValue<float> newValue = new Data.Common.Values.BaseDataValue<float>(currentValue, Data.Configurations.Enums.FENROBEXType.REAL4);
                                newValues.Add(newValue);
                            }
                            else
                            {
                                Data.Common.Values.FENROBEXValue<float> newValue = new Data.Common.Values.FENROBEXValue<float>(currentValue, Data.Configurations.Enums.FENROBEXType.REAL4);
                                newValues.Add(newValue);
                            }
                        }
                        break;
                    case FENROBEX.PQDif.Common.ID.PhysicalDataType.ID_PHYS_TYPE_REAL4:
                        // REAL4 series are already float. They are wrapped again only when
                        // BaseDataValue items are requested.
                        if (doConvertToBaseData)
                        {
                            // Each item is rewrapped; the float value itself is not changed.
                            foreach (var item in values)
                            {
                                // A null item, or one that is not an FENROBEXValue<float>, makes
                                // the as-cast yield null and throws NullReferenceException on
                                // .Value.
                                Data.Common.Values.FENROBEXValue<float> newValue = new Data.Common.Values.BaseDataValue<float>((item as Data.Common.Values.FENROBEXValue<float>).Value, Data.Configurations.Enums.FENROBEXType.REAL4);
                                newValues.Add(newValue);
                            }
                        }
                        else
                        {
                            // No new list is built here. values ends up pointing at the same list
                            // object it started with, so the caller keeps its original items.
                            newValues = values;
                        }
                        break;
                    case FENROBEX.PQDif.Common.ID.PhysicalDataType.ID_PHYS_TYPE_REAL8:
                        foreach (var item in values)
                        {
                            // Narrowing double to float rounds to the nearest float. Magnitudes
                            // beyond float's range, about 3.4e38, become infinity, and NaN stays
                            // NaN.
                            var currentValue = ((Data.Common.Values.FENROBEXValue<double>)item).Value;
                            if (doConvertToBaseData)
                            {
                                Data.Common.Values.FENROBEXValue<float> newValue = new Data.Common.Values.BaseDataValue<float>((float)currentValue, Data.Configurations.Enums.FENROBEXType.REAL4);
                                newValues.Add(newValue);
                            }
                            else
                            {
                                Data.Common.Values.FENROBEXValue<float> newValue = new Data.Common.Values.FENROBEXValue<float>((float)currentValue, Data.Configurations.Enums.FENROBEXType.REAL4);
                                newValues.Add(newValue);
                            }
                        }
                        break;
                    // These non-numeric or unhandled types are not read at all. Each item is
                    // replaced by NaN, so the count stays the same and the series keeps its
                    // length.
                    case FENROBEX.PQDif.Common.ID.PhysicalDataType.ID_PHYS_TYPE_COMPLEX8:
                    case FENROBEX.PQDif.Common.ID.PhysicalDataType.ID_PHYS_TYPE_COMPLEX16:
                    case FENROBEX.PQDif.Common.ID.PhysicalDataType.ID_PHYS_TYPE_CHAR1:
                    case FENROBEX.PQDif.Common.ID.PhysicalDataType.ID_PHYS_TYPE_CHAR2:
                    case FENROBEX.PQDif.Common.ID.PhysicalDataType.ID_PHYS_TYPE_BOOLEAN1:
                    case FENROBEX.PQDif.Common.ID.PhysicalDataType.ID_PHYS_TYPE_BOOLEAN2:
                    case FENROBEX.PQDif.Common.ID.PhysicalDataType.ID_PHYS_TYPE_BOOLEAN4:
                    case FENROBEX.PQDif.Common.ID.PhysicalDataType.ID_PHYS_TYPE_GUID:
                    case FENROBEX.PQDif.Common.ID.PhysicalDataType.ID_PHYS_TYPE_TIMESTAMPPQDIF:
                    case FENROBEX.PQDif.Common.ID.PhysicalDataType.NONE:
                    case FENROBEX.PQDif.Common.ID.PhysicalDataType.ID_N_A:
                    default:
                        // The flag is checked once, outside the loop, so all replacements are of
                        // the same kind.
                        if (doConvertToBaseData)
                        {
                            foreach (var item in values)
                            {
                                newValues.Add(nanBaseDataValue);
                            }
                        }
                        else
                        {
                            foreach (var item in values)
                            {
                                newValues.Add(nanValue);
                            }
                        }
                        break;
                }
                // Assigning through ref swaps the caller's list for the new one; the old list
                // object is not modified.
                values = newValues;
            }

	    /// <summary>
	    /// Applies value * scale + offset to every item and replaces the list. For example, with
	    /// scale 0.5 and offset 2, a value of 100 becomes 52. The items must already be
	    /// FENROBEXValue&lt;float&gt;, so ValidateSeriesValuesIsFloatConvertable has to run first.
	    /// </summary>
	    private void EditValuesIfNeeded(double scale, double offset, bool doConvertToBaseData, ref List<Data.Common.Values.BaseValue> values)
            {
                // A new list is always built, even when scale is 1 and offset is 0, so the
                // caller's list is replaced every time.
                List<Data.Common.Values.BaseValue> newValues = new List<Data.Common.Values.BaseValue>();
                // The flag only picks the wrapper type; the arithmetic is the same in both
                // branches.
                if (doConvertToBaseData)
                {
                    foreach (var item in values)
                    {
                        // scale and offset are cast to float before the multiply and add, so the
                        // math runs in single precision. A NaN item stays NaN after the transform.
                        Data.Common.Values.BaseDataValue<float> newValue = new Data.Common.Values.BaseDataValue<float>((((Data.Common.Values.FENROBEXValue<float>)item).Value) * (float)scale + (float)offset,
                                                            FENROBEX.Data.Configurations.Enums.FENROBEXType.REAL4); 
                        newValues.Add(newValue);
                    } 
                }
                else
                {
                    foreach (var item in values)
                    {
                        // Items must be FENROBEXValue<float> or derive from it, as the
                        // BaseDataValue<float> items made by
                        // ValidateSeriesValuesIsFloatConvertable do. Any other item throws
                        // InvalidCastException here.
                        Data.Common.Values.FENROBEXValue<float> newValue = new Data.Common.Values.FENROBEXValue<float>((((Data.Common.Values.FENROBEXValue<float>)item).Value) * (float)scale + (float)offset,
                                                            FENROBEX.Data.Configurations.Enums.FENROBEXType.REAL4);            
                        newValues.Add(newValue);
                    } 
                }
                // The result keeps the input's count and order. An empty list gives an empty list.
                values = newValues;

            }
    }
}
