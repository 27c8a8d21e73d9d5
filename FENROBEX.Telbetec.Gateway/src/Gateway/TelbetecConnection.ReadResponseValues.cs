/*
 * Decodes a device read response into a container of configuration parameters and their values.
 * After checking the entry count and payload size in the header, a first pass walks a copy of the
 * requested list and hands composite parameters to dedicated parsers. The parsers defined here
 * read raw words at a shared running offset, store one derived value and remove their source
 * parameters from the list. A second pass then reads each remaining parameter found in
 * _deviceMapping, in list order, advancing the offset by the width of its type. Both passes share
 * that offset and the list, so the response must hold the composite structures first and the
 * simple values afterwards, in list order.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Telbetec.Gateway.Enums;
using FENROBEX.Telbetec.Gateway.Models;
using FENROBEX.Telbetec.Geteway.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Telbetec.Gateway
{
    public partial class TelbetecConnection
    {
        /// <summary>
        /// Returns every decoded parameter with its value. It throws before reading any value when
        /// the header disagrees with the request, and it mutates validatedConfigurations by
        /// removing the parameters that composite parsers consume.
        /// </summary>
        private ConfigurationParameterAndValueContainer CreateReadResponseValues(List<ConfigurationParameterBase> validatedConfigurations, Guid compID, byte[] response)
        {
            ConfigurationParameterAndValueContainer paramsWithValues = new ConfigurationParameterAndValueContainer();

            //the number of values expected to be read from the response
            var numOfEntriesExpected = CalcNumOfExpectedValues(validatedConfigurations);

            // Check the number of entries from the response
            if ((byte)(response[2] + 1) != numOfEntriesExpected)
            {
                // Reached when byte 2 plus one, cast to byte, differs from the expected count. For
                // example, six expected values need response[2] == 5, and 255 wraps to 0. Indexes
                // 2 and 3 must exist in the response.
                throw new Exception("There is an error in returning values in the response");
            }

            // Check the payload size in bytes
            if (response[3] % 2 == 1)
            {
                // Reached when byte 3, the payload size, is odd. Every value read below advances
                // the offset by an even number of bytes. Both header checks throw the same plain
                // Exception.
                throw new Exception("There is an error in returning values in the response");
            }

            // Values start after the four header bytes. This offset is passed into and returned
            // from every parser, so each consumes its bytes right after the previous one.
            var currentByteToRead = 4;
            // Iterates a copy because the parsers remove entries from validatedConfigurations, and
            // changing a List<T> while enumerating it throws InvalidOperationException. The copy
            // still holds removed entries, but only the codes tested below start a parser.
            foreach (var currentDevConfig in new List<ConfigurationParameterBase>(validatedConfigurations))
            {
                // Branches are tried in order and the first match wins. Equals tests need the
                // exact code, while StartsWith tests accept any code beginning with that text.
                if (currentDevConfig.ParameterCode.Equals("G3_GROUP_STATUS"))
                {
                    currentByteToRead = ParseGroupStatus(validatedConfigurations, response, paramsWithValues, currentByteToRead, currentDevConfig);
                }
                else if (currentDevConfig.ParameterCode.StartsWith("G3_TOTAL_SYSTEM_SIZE"))
                {
                    currentByteToRead = ParseTotalSystemSize(validatedConfigurations, response, paramsWithValues, currentByteToRead, currentDevConfig);
                }
                else if (currentDevConfig.ParameterCode.StartsWith("G3_Inverse_ISecond"))
                {
                    // Both polarity branches pass every parameter with the matching prefix, not
                    // only the current one, so the parser receives the whole family in one call.
                    currentByteToRead = ParseLinePolarity(validatedConfigurations, response, paramsWithValues, currentByteToRead, validatedConfigurations.Where(c => c.ParameterCode.StartsWith("G3_Inverse_ISecond")));

                }
                else if (currentDevConfig.ParameterCode.StartsWith("G3_Inverse_IMain"))
                {
                    currentByteToRead = ParseLinePolarity(validatedConfigurations, response, paramsWithValues, currentByteToRead, validatedConfigurations.Where(c => c.ParameterCode.StartsWith("G3_Inverse_IMain")));
                }
                else if (currentDevConfig.ParameterCode.StartsWith("G3_CONTROL_OPERATION_MODE"))
                {
                    currentByteToRead = ParseCompensationModeForVoltControl(validatedConfigurations, response, paramsWithValues, currentByteToRead, currentDevConfig);
                }
                else if (currentDevConfig.ParameterCode.Equals("G3_Sampling_Configuration"))
                {
                    currentByteToRead = ParseSamplingConfiguration(validatedConfigurations, response, paramsWithValues, currentByteToRead, currentDevConfig);
                }
                else if (currentDevConfig.ParameterCode.Equals("G3_CAPACITOR_CONNECTION_U_MODEL"))
                {
                    currentByteToRead = ParseCapacitorConnectionModelUConfiguration(validatedConfigurations, response, paramsWithValues, currentByteToRead, currentDevConfig);
                }
                else if (currentDevConfig.ParameterCode.Equals("G3_ACTIVE_PHASES"))
                {
                    currentByteToRead = ParseActivePhases(validatedConfigurations, response, paramsWithValues, currentByteToRead, currentDevConfig);
                }
                else if (currentDevConfig.ParameterCode.StartsWith("G3_COMPENSATION_LOAD_SHARING"))
                {
                    currentByteToRead = ParseCompensationLoadSharing(validatedConfigurations, response, paramsWithValues, currentByteToRead, currentDevConfig);
                }
                else if (currentDevConfig.ParameterCode.StartsWith("G3_CONTROL_MODE"))
                {
                    currentByteToRead = ParseControlMode(validatedConfigurations, response, paramsWithValues, currentByteToRead, currentDevConfig);
                }
                else if (currentDevConfig.ParameterCode.Equals("G3_TOTAL_CONNECTED_STEPS"))
                {
                    currentByteToRead = ParseTotalConnectedSteps(validatedConfigurations, response, paramsWithValues, currentByteToRead, currentDevConfig);
                }
                else if (currentDevConfig.ParameterCode.Equals("G3_TOTAL_CONNECTED_STEPS_MODEL_M"))
                {
                    currentByteToRead = ParseTotalConnectedStepsModelM(validatedConfigurations, response, paramsWithValues, currentByteToRead, currentDevConfig);
                }
                else if (currentDevConfig.ParameterCode.Equals("G3_MANUAL_CONNECTED_STEPS"))
                {
                    currentByteToRead = ParseManualConnectedSteps(validatedConfigurations, response, paramsWithValues, currentByteToRead, currentDevConfig);
                }
            }
            // Read the rest of the structures according to the order from the user
            foreach (var currentConfig in validatedConfigurations)
            {
                // Parameters absent from _deviceMapping are skipped without moving the offset, so
                // they must occupy no bytes in the response. The lookup key is the parameter's
                // ToString() text.
                if (_deviceMapping.TryGetValue(currentConfig.ToString(), out var channelInfo))
                {
                    switch (channelInfo.ParameterValueType)
                    {
                        case TelbetecParameterTypeEnum.DSP_FLOAT:
                            // A DSP float is built from two consecutive 2-byte halves, which
                            // CalculateDSPFloatValue combines together with the parameter itself.
                            // The value takes 4 bytes in total.
                            var val = CalculateDSPFloatValue(currentConfig, response.SubArray(currentByteToRead, 2), response.SubArray(currentByteToRead + 2, 2));
                            paramsWithValues.Add(currentConfig, val);
                            currentByteToRead += 4;
                            break;
                        case TelbetecParameterTypeEnum.WORD:
                            // Every WORD parameter first becomes a generic value from the 2 bytes
                            // at the offset. The code-specific cases below cast it to
                            // FENROBEXValue<ushort>; if that cast fails it yields null, and
                            // reading .Value then throws NullReferenceException.
                            var valByte = ParseByteTypeConfigValue(response, currentByteToRead);
                            switch (currentConfig.ParameterCode)
                            {
                                case "G3_FAULT_STATUS":
                                    var valByteFault = valByte as FENROBEXValue<ushort>;
                                    FENROBEXValue<ushort> valFaultStatus = null;
                                    // Only the exact raw values listed are translated, e.g. 32
                                    // becomes 5. Any other word, including a combination such as
                                    // 40, reports 0 just like no fault.
                                    switch (valByteFault.Value)
                                    {
                                        case 8://fuse
                                            valFaultStatus = new FENROBEXValue<ushort>(3, FENROBEXType.UINT2);
                                            break;
                                        case 32://Phase Fault
                                            valFaultStatus = new FENROBEXValue<ushort>(5, FENROBEXType.UINT2);
                                            break;
                                        case 64://switch fault
                                            valFaultStatus = new FENROBEXValue<ushort>(6, FENROBEXType.UINT2);
                                            break;
                                        case 128://Overvoltage
                                            valFaultStatus = new FENROBEXValue<ushort>(7, FENROBEXType.UINT2);
                                            break;
                                        case 1024://other
                                            valFaultStatus = new FENROBEXValue<ushort>(10, FENROBEXType.UINT2);
                                            break;
                                        case 0://no fault
                                        default:
                                            valFaultStatus = new FENROBEXValue<ushort>(0, FENROBEXType.UINT2);
                                            break;
                                    }
                                    paramsWithValues.Add(currentConfig, valFaultStatus);
                                    break;
                                case "G3_COMPENSATION_FACTOR":
                                    var valKcBf = valByte as FENROBEXValue<ushort>;
                                    // The raw word counts hundredths, e.g. 85 becomes 0.85f.
                                    FENROBEXValue<float> valCompensationFactor = new FENROBEXValue<float>(valKcBf.Value / 100f, FENROBEXType.REAL4);
                                    // The parameter's own type is switched to REAL4 so it matches
                                    // the float value now stored for it.
                                    currentConfig.ParameterType = FENROBEXType.REAL4;
                                    paramsWithValues.Add(currentConfig, valCompensationFactor);
                                    break;
                                case "G3_TargetUpdateFaultAction":
                                    var valByteTargetUpdateFaultAction = valByte as FENROBEXValue<ushort>;
                                    ushort targetUpdateFaultActionFlag = 0;
                                    // Collapses the word to a flag: 0 stays 0 and any other value
                                    // becomes 1.
                                    if (valByteTargetUpdateFaultAction.Value == 0)
                                    {
                                        targetUpdateFaultActionFlag = 0;
                                    }
                                    else
                                    {
                                        targetUpdateFaultActionFlag = 1;
                                    }
                                    paramsWithValues.Add(currentConfig, new FENROBEXValue<ushort>(targetUpdateFaultActionFlag, FENROBEXType.UINT2));
                                    break;
                                case "G3_SYSTEM_STATUS":
                                    // Keeps only bit 2 without shifting it, so the stored value is
                                    // 4 or 0; e.g. raw 6 gives 4. This case runs only when
                                    // G3_SYSTEM_STATUS is still in the list, since
                                    // ParseControlMode consumes and removes it.
                                    var systemStatus = (valByte as FENROBEXValue<ushort>).Value & 0b00000100;
                                    paramsWithValues.Add(currentConfig, new FENROBEXValue<ushort>((ushort)systemStatus, FENROBEXType.UINT2));
                                    break;
                                case "G3_Error6_status":
                                    var bStatus = valByte as FENROBEXValue<ushort>;
                                    // Yields 1 only when the whole word is exactly 64, so 64 with
                                    // any other bit also set gives 0.
                                    paramsWithValues.Add(currentConfig, new FENROBEXValue<ushort>((bStatus.Value == 64 ? (ushort)1 : (ushort)0), FENROBEXType.UINT2));
                                    break;
                                case "G3_NetworkNominalVoltage":
                                    // The word counts tenths of a volt, e.g. 2300 becomes 230.0,
                                    // which is stored as a REAL4 float.
                                    double rmsVolt = (valByte as FENROBEXValue<ushort>).Value / 10.0;
                                    paramsWithValues.Add(currentConfig, new FENROBEXValue<float>((float)rmsVolt, FENROBEXType.REAL4));
                                    break;
                                case "G3_TARGET_POWER_FACTOR":
                                case "G3_TARGET_POWER_FACTOR_DEVICE_CONFIGURATIONS":
                                case "G3_TARGET_POWER_FACTOR_DEVICE_CONFIGURATIONS_SITE_INSTALLATION":
                                    // The three target power factor codes share one conversion in
                                    // Converters.ConvertPFToFloat.
                                    var valPf = Converters.ConvertPFToFloat(valByte);
                                    paramsWithValues.Add(currentConfig, valPf);
                                    break;
                                default:
                                    // Codes without a special case keep the generic value
                                    // unchanged.
                                    paramsWithValues.Add(currentConfig, valByte);
                                    break;
                            }
                            // Every WORD case advances 2 bytes, whichever conversion was applied.
                            currentByteToRead += 2;
                            break;
                        case TelbetecParameterTypeEnum.G3_ALARM:
                            // Alarm words bypass ParseByteTypeConfigValue and are turned directly
                            // into a UINT2 value from their 2 bytes.
                            var valAlarm = new FENROBEXValue<ushort>(Converters.ConvertByteArrToUShort(response.SubArray(currentByteToRead, 2)), FENROBEXType.UINT2);
                            paramsWithValues.Add(currentConfig, valAlarm);
                            currentByteToRead += 2;
                            break;
                        case TelbetecParameterTypeEnum.G3_SERIAL:
                            //the serial code is read from the device in little endian format, the device uses a different serial format
                            var valSerial = new FENROBEXValue<string>(Converters.ConvertSerialNumber(Converters.ConvertByteArrToUInt(response.SubArray(currentByteToRead, 4))), FENROBEXType.STRING);
                            paramsWithValues.Add(currentConfig, valSerial);
                            // The serial slot is 8 bytes wide, yet only its first 4 are decoded,
                            // so the offset also skips the other 4.
                            currentByteToRead += 8;
                            break;
                        case TelbetecParameterTypeEnum.G3_VERSION:
                            // The firmware version is formatted by ConvertFwVersion from 4 raw
                            // bytes, with no integer conversion first.
                            var valVersion = new FENROBEXValue<string>(Converters.ConvertFwVersion(response.SubArray(currentByteToRead, 4)), FENROBEXType.STRING);
                            paramsWithValues.Add(currentConfig, valVersion);
                            currentByteToRead += 4;
                            break;
                        case TelbetecParameterTypeEnum.G3_MODEL:
                            //the model code is read from the device in little endian format, the device uses a different format
                            var valModelCode = new FENROBEXValue<string>(Converters.ConvertModelCode(Converters.ConvertByteArrToUInt(response.SubArray(currentByteToRead, 4))), FENROBEXType.STRING);
                            // The model code is first read as a 4-byte uint and then formatted by
                            // ConvertModelCode.
                            paramsWithValues.Add(currentConfig, valModelCode);
                            currentByteToRead += 4;
                            break;
                        case TelbetecParameterTypeEnum.G3_DATE_TIME:
                            // The conversion gets the first 4 bytes of the slot and the component
                            // ID. Like the serial, the slot then advances a full 8 bytes.
                            var valDateTime = ConvertDateTimeArrayToValue(response.SubArray(currentByteToRead, 4), compID);
                            paramsWithValues.Add(currentConfig, valDateTime);
                            currentByteToRead += 8;
                            break;
                        default:
                            // A mapped type without a case here aborts the whole parse and
                            // discards the values already read.
                            throw new NotImplementedException();
                    }
                }
            }
            // The container holds values from both passes, with composite parameters added before
            // the simple ones.
            return paramsWithValues;
        }

        /// <summary>
        /// Parse the response and add the G3_CONTROL_MODE parameter and value to the collection.
        /// </summary>
        /// <param name="validatedConfigurations">List of requested configurations</param>
        /// <param name="response">the data from the device</param>
        /// <param name="paramsWithValues">List of device configuration data, to store the return configurations</param>
        /// <param name="currentByteToRead">the current offset index in the response array</param>
        /// <param name="config">G3_CONTROL_MODE parameter</param>
        /// <returns>the next byte to read in the response</returns>

        private int ParseControlMode(List<ConfigurationParameterBase> validatedConfigurations, byte[] response, ConfigurationParameterAndValueContainer paramsWithValues, int currentByteToRead, ConfigurationParameterBase config)
        {
            if (config != null)
            {

                // First throws InvalidOperationException if no G3_SYSTEM_STATUS parameter was
                // requested, so control mode can only be read together with it.
                var g3_SYSTEM_STATUS = validatedConfigurations.First(c => c.ParameterCode.StartsWith("G3_SYSTEM_STATUS"));
                // The control mode is carried inside the system status word at the current offset.
                var valSysStatus = ParseByteTypeConfigValue(response, currentByteToRead) as FENROBEXValue<ushort>;
                currentByteToRead += 2;

                // get the config param from the response
                var rawVal = (ushort?)(valSysStatus)?.Value;

                // Removing the status parameter keeps the second pass from reading its word again,
                // which would shift every later value by 2 bytes. If the parsed value was not a
                // ushort, rawVal is null and reading .Value below throws
                // InvalidOperationException.
                validatedConfigurations.Remove(g3_SYSTEM_STATUS);

                // extract the control mode from the bitmap
                //   0b00000000=per-phase, 0b00000010=synchronized

                paramsWithValues.Add(config, new FENROBEXValue<ushort>((ushort)((rawVal & 0b00000010) >> 1).Value, FENROBEXType.UINT2));
                // The stored mode is bit 1 of the status word shifted down: raw 6 (0b110) gives 1,
                // synchronized, and raw 4 gives 0, per-phase. The control mode parameter is then
                // removed so the second pass does not read it too.
                validatedConfigurations.Remove(config);


            }
            // A null config consumes no bytes and returns the offset unchanged.
            return currentByteToRead;
        }

        /// <summary>
        /// Parses the response and add the g3_CONTROL_OPERATION_MODE parameter and value to the collection.
        /// </summary>
        /// <param name="validatedConfigurations">List of requested configurations</param>
        /// <param name="response">the data from the device</param>
        /// <param name="paramsWithValues">List of device configuration data, to store the return configurations</param>
        /// <param name="currentByteToRead">the current offset index in the response array</param>
        /// <param name="config">G3_CompensationMode and G3_VoltageControlEnable</param>
        /// <returns>the next byte to read in the response</returns>
        private int ParseCompensationModeForVoltControl(List<ConfigurationParameterBase> validatedConfigurations, byte[] response, ConfigurationParameterAndValueContainer paramsWithValues, int currentByteToRead, ConfigurationParameterBase config)
        {
            if (config != null)
            {
                // FirstOrDefault gives null when a source parameter was not requested, and
                // List.Remove then finds nothing to remove. Both words are still read below either
                // way.
                var g3_CompensationMode = validatedConfigurations.Where(c => c.ParameterCode.StartsWith("G3_CompensationMode")).FirstOrDefault();
                var g3_VoltageControlEnable = validatedConfigurations.Where(c => c.ParameterCode.StartsWith("G3_VOLTAGE_CONTROL_ENABLE")).FirstOrDefault();

                // The compensation mode word always precedes the voltage control enable word,
                // whatever their order in the list.
                var valCompensationMode = ParseByteTypeConfigValue(response, currentByteToRead) as FENROBEXValue<ushort>;
                currentByteToRead += 2;

                var valVoltageControlEnable = ParseByteTypeConfigValue(response, currentByteToRead) as FENROBEXValue<ushort>;
                currentByteToRead += 2;

                // Pairs not matched below, or a word that did not parse as ushort, leave the
                // combined mode at 0.
                ushort valOut = 0;
                // Pairs of (compensation, voltage enable) map as (0,0) to 0, (0,1) to 1, (1,0) to
                // 3, (1,1) to 4 and (1,2) to 2. For example, compensation 1 with enable 2 gives 2,
                // while compensation 0 with enable 2 falls through to 0.
                if ((int?)(valCompensationMode?.Value) == 0 && (int?)(valVoltageControlEnable?.Value) == 0)
                {//Compensation control mode - Auto Volt control mode - Disable
                    valOut = 0;//OC_AUTO_DISABLE
                }
                else if ((int?)(valCompensationMode?.Value) == 0 && (int?)(valVoltageControlEnable?.Value) == 1)
                {//Compensation control mode - Auto Volt control mode - Enable
                    valOut = 1;//OC_AUTO_ENABLE
                }
                else if ((int?)(valCompensationMode?.Value) == 1 && (int?)(valVoltageControlEnable?.Value) == 0)
                {//Compensation control mode - Manual Volt control mode - Disable
                    valOut = 3;//OC_MANUAL_DISABLE
                }
                else if ((int?)(valCompensationMode?.Value) == 1 && (int?)(valVoltageControlEnable?.Value) == 1)
                {//Compensation control mode - Manual Volt control mode - Enable
                    valOut = 4;//OC_MANUAL_ENABLE
                }
                else if ((int?)(valCompensationMode?.Value) == 1 && (int?)(valVoltageControlEnable?.Value) == 2)
                {//Compensation control mode - Volt control mode
                    valOut = 2;//OC_VOLT_CONTROL
                }


                // change to OPERATION_CONTROL_MODE
                validatedConfigurations.Remove(g3_CompensationMode);
                // change to OPERATION_CONTROL_MODE
                validatedConfigurations.Remove(g3_VoltageControlEnable);

                // Only the combined mode is stored; the two source parameters get no values of
                // their own.
                paramsWithValues.Add(config, new FENROBEXValue<ushort>(valOut, FENROBEXType.UINT2));
                validatedConfigurations.Remove(config);
            }
            return currentByteToRead;
        }


        /// <summary>
        /// Calculate the sample configuration parameter value by three sample configuration dev params (before transition values). 
        /// </summary>
        private int ParseSamplingConfiguration(List<ConfigurationParameterBase> validatedConfigurations, byte[] response, ConfigurationParameterAndValueContainer paramsWithValues, int currentByteToRead, ConfigurationParameterBase config)
        {
            if (config != null)
            {
                // Each source parameter may be null if not requested; the three words are read
                // regardless.
                var g3_Channel_Shift_Volt = validatedConfigurations.Where(c => c.ParameterCode.StartsWith("G3_Channel_Shift_Volt")).FirstOrDefault();
                var g3_Channel_Shift_Im = validatedConfigurations.Where(c => c.ParameterCode.StartsWith("G3_Channel_Shift_Im")).FirstOrDefault();
                var g3_Channel_Shift_Ic = validatedConfigurations.Where(c => c.ParameterCode.StartsWith("G3_Channel_Shift_Ic")).FirstOrDefault();

                // Three words are read in fixed order: voltage shift, then Im shift, then Ic
                // shift.
                var valSamplingConfigurationVolt = ParseByteTypeConfigValue(response, currentByteToRead) as FENROBEXValue<ushort>;
                currentByteToRead += 2;

                var valSamplingConfigurationIm = ParseByteTypeConfigValue(response, currentByteToRead) as FENROBEXValue<ushort>;
                currentByteToRead += 2;

                var valSamplingConfigurationIc = ParseByteTypeConfigValue(response, currentByteToRead) as FENROBEXValue<ushort>;
                currentByteToRead += 2;

                // The result is 0 only when all three words are zero, and 1 if any is non-zero;
                // e.g. 0, 0 and 3 give 1. If any word did not parse as ushort, the result stays 0.
                ushort samplingConfiguration = 0;
                if (valSamplingConfigurationIm != null && valSamplingConfigurationIc != null && valSamplingConfigurationVolt != null)
                    samplingConfiguration = (ushort)(valSamplingConfigurationIm.Value == 0 && valSamplingConfigurationIc.Value == 0 && valSamplingConfigurationVolt.Value == 0 ? 0 : 1);


                // change to s sampling configuration
                validatedConfigurations.Remove(g3_Channel_Shift_Volt);
                // Removing the source parameters keeps the second pass from reading their words
                // again and misaligning later values.
                validatedConfigurations.Remove(g3_Channel_Shift_Im);
                validatedConfigurations.Remove(g3_Channel_Shift_Ic);

                // The single combined flag stands in for the three shift parameters in the result.
                paramsWithValues.Add(config, new FENROBEXValue<ushort>(samplingConfiguration, FENROBEXType.UINT2));
                validatedConfigurations.Remove(config);
            }
            return currentByteToRead;
        }

        /// <summary>
        /// Combines the main feeder type word and the group size mode word, read in that order,
        /// into one Capacitor Connection Model U code. It then removes both source parameters and
        /// the parameter itself from the list, consuming 4 bytes.
        /// </summary>
        private int ParseCapacitorConnectionModelUConfiguration(List<ConfigurationParameterBase> validatedConfigurations, byte[] response, ConfigurationParameterAndValueContainer paramsWithValues, int currentByteToRead, ConfigurationParameterBase config)
        {
            if (config != null)
            {
                // Either source parameter may be null if it was not requested; both words are
                // still consumed.
                var g3_Main_Feeder_type = validatedConfigurations.Where(c => c.ParameterCode.StartsWith("G3_Main_Feeder_type")).FirstOrDefault();
                var g3_GroupSizeMode = validatedConfigurations.Where(c => c.ParameterCode.StartsWith("G3_GroupSizeMode")).FirstOrDefault();

                var valMainFeederType = ParseByteTypeConfigValue(response, currentByteToRead) as FENROBEXValue<ushort>;
                currentByteToRead += 2;

                var valGroupSizeMode = ParseByteTypeConfigValue(response, currentByteToRead) as FENROBEXValue<ushort>;
                currentByteToRead += 2;

                ushort res = 0;
                // Pairs of (feeder, group size) map as (0,0) to 2, (0,1) to 0, (1,0) to 3 and
                // (1,1) to 1; e.g. feeder 1 with group size 0 gives 3.
                if (valMainFeederType != null && valGroupSizeMode != null)
                {
                    if ((int?)(valMainFeederType?.Value) == 0 && (int?)(valGroupSizeMode?.Value) == 0)
                    {
                        res = 2;
                    }
                    else if ((int?)(valMainFeederType?.Value) == 0 && (int?)(valGroupSizeMode?.Value) == 1)
                    {
                        res = 0;
                    }
                    else if ((int?)(valMainFeederType?.Value) == 1 && (int?)(valGroupSizeMode?.Value) == 0)
                    {
                        res = 3;
                    }
                    else if ((int?)(valMainFeederType?.Value) == 1 && (int?)(valGroupSizeMode?.Value) == 1)
                    {
                        res = 1;
                    }
                    else
                    {
                        // Any other pair, such as a feeder type of 2, also yields 0, the same code
                        // as (0,1).
                        res = 0;
                    }
                }
                else
                {
                    // A word that did not parse as ushort also yields 0.
                    res = 0;
                }
                // change to Capacitor Connection Model U
                validatedConfigurations.Remove(g3_Main_Feeder_type);
                // Removed so the second pass does not read these words again and shift every later
                // value.
                validatedConfigurations.Remove(g3_GroupSizeMode);

                paramsWithValues.Add(config, new FENROBEXValue<ushort>(res, FENROBEXType.UINT2));
                // Removing the parameter itself keeps the second pass from treating it as a simple
                // value.
                validatedConfigurations.Remove(config);
            }
            // Returns the offset just past the two words this parser consumed.
            return currentByteToRead;
        }
    }
}
