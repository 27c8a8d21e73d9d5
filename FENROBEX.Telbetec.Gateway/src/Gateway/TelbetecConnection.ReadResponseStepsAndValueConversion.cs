/*
 * Decodes a device response byte array into configuration values and builds write payloads for the
 * same device. Each Parse method takes the response, a running byte offset and the parameter it
 * fills. It reads consecutive 2-byte words from the offset, folds several raw device parameters
 * into one derived value in paramsWithValues, drops the consumed parameters from
 * validatedConfigurations, and returns the advanced offset. Because the offset is passed from call
 * to call, these methods must be called in the same order as the fields appear in the response.
 * CalcNumOfExpectedValues sizes that layout in words, and the DSP float and date-time helpers
 * convert packed fields in both directions.
 */
using System;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.AddOn.Views;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Telbetec.Geteway.Configurations;
using FENROBEX.Telbetec.Gateway.Enums;
using FENROBEX.Telbetec.Gateway.Models;
using FENROBEX.Telbetec.Geteway.Utilities;
using TelroLor;

namespace FENROBEX.Telbetec.Gateway
{
    public partial class TelbetecConnection
    {
        /// <summary>
        /// Reads two words, main feeder then bank feeder, and stores one UINT2 value for config.
        /// The value is the bank feeder unchanged when the main feeder is 0, otherwise the bank
        /// feeder plus 7, so main 1 and bank 3 give 10. With a null config nothing is read or
        /// removed, and the offset comes back unchanged.
        /// </summary>
        private int ParseActivePhases(List<ConfigurationParameterBase> validatedConfigurations, byte[] response, ConfigurationParameterAndValueContainer paramsWithValues, int currentByteToRead, ConfigurationParameterBase config)
        {
            if (config != null)
            {

                // The helper parameters are looked up before anything is removed. If either is
                // absent, FirstOrDefault gives null and the later Remove just returns false.
                var configsToRemove1 = validatedConfigurations.FirstOrDefault(c => c.ParameterCode.Equals("G3_Main_Feeder_type"));
                var configsToRemove2 = validatedConfigurations.FirstOrDefault(c => c.ParameterCode.Equals("G3_ACTIVE_PHASES"));

                //calc current values
                var mainFeeder = ((Data.Common.Values.FENROBEXValue<ushort>)ParseByteTypeConfigValue(response, currentByteToRead)).Value;
                currentByteToRead += 2;
                var bankFeeder = ((Data.Common.Values.FENROBEXValue<ushort>)ParseByteTypeConfigValue(response, currentByteToRead)).Value;
                currentByteToRead += 2;

                // The raw feeder parameters are only consumed, not stored, so callers see just the
                // combined value under config.
                validatedConfigurations.Remove(configsToRemove1);
                validatedConfigurations.Remove(configsToRemove2);

                paramsWithValues.Add(config, new FENROBEXValue<ushort>((ushort)(mainFeeder == 0 ? bankFeeder : bankFeeder + 7), FENROBEXType.UINT2));
                validatedConfigurations.Remove(config);
            }

            return currentByteToRead;
        }
        /// <summary>
        /// Reads cascade part then control loop and maps them to a three-state UINT2 value. Control
        /// loop 0 with cascade part exactly 100 gives 0, control loop 0 with cascade part below 100
        /// gives 1, and control loop 1 gives 2. Any other pair, such as cascade part 120 with
        /// control loop 0, or control loop 3, matches no branch and keeps the initial 0.
        /// </summary>
        private int ParseCompensationLoadSharing(List<ConfigurationParameterBase> validatedConfigurations, byte[] response, ConfigurationParameterAndValueContainer paramsWithValues, int currentByteToRead, ConfigurationParameterBase config)
        {
            if (config != null)
            {

                var configsToRemove1 = validatedConfigurations.FirstOrDefault(c => c.ParameterCode.Equals("G3_Cascade_Part"));
                var configsToRemove2 = validatedConfigurations.FirstOrDefault(c => c.ParameterCode.Equals("G3_Control_Loop"));

                //calc current values
                var cascadePart = ((Data.Common.Values.FENROBEXValue<ushort>)ParseByteTypeConfigValue(response, currentByteToRead)).Value;
                currentByteToRead += 2;
                var controlLoop = ((Data.Common.Values.FENROBEXValue<ushort>)ParseByteTypeConfigValue(response, currentByteToRead)).Value;
                currentByteToRead += 2;

                validatedConfigurations.Remove(configsToRemove1);
                validatedConfigurations.Remove(configsToRemove2);

                ushort sharingActivationValue = 0;
                if (controlLoop == 0 && cascadePart == 100)
                {
                    sharingActivationValue = 0;
                }
                else if (controlLoop == 0 && cascadePart < 100)
                {
                    sharingActivationValue = 1;
                }
                else if (controlLoop == 1)
                {
                    sharingActivationValue = 2;
                }
                // Only config receives a value; the cascade and control-loop parameters are
                // removed without being stored.
                paramsWithValues.Add(config, new FENROBEXValue<ushort>(sharingActivationValue, FENROBEXType.UINT2));
                validatedConfigurations.Remove(config);
            }

            return currentByteToRead;
        }
        /// <summary>
        /// Handles one parameter per phase, and each one takes its own word at the advancing
        /// offset. The phase number is the last character of the parameter code, so codes must end
        /// in a digit or int.Parse throws. The value stored is bit (phase - 1) of that word, under
        /// a G3_Im or G3_Ic entry from the shared DeviceConfigurations dictionary; the dictionary
        /// lookup throws if that name is missing.
        /// </summary>
        private int ParseLinePolarity(List<ConfigurationParameterBase> validatedConfigurations, byte[] response, ConfigurationParameterAndValueContainer paramsWithValues, int currentByteToRead, IEnumerable<ConfigurationParameterBase> configs)
        {
            foreach (var config in configs)
            {
                var lpReverse = ((Data.Common.Values.FENROBEXValue<ushort>)ParseByteTypeConfigValue(response, currentByteToRead)).Value;
                var isIMain = config.ParameterCode.StartsWith("G3_Inverse_IMain");
                var strPnum = config.ParameterCode.Last();
                // Only one character is parsed, so phase numbers run from 1 to 9.
                var pNum = int.Parse(strPnum.ToString());
                var configName = isIMain ? $"G3_Im{pNum}" : $"G3_Ic{pNum}";
                // Example: a code ending in 3 with word 0x0005 gives mask 4, and (5 & 4) >> 2 = 1.
                // The same word with phase 2 gives (5 & 2) >> 1 = 0.
                var bitOffset = 1 << (pNum - 1);
                var conf = DeviceConfigurations.Instance.ConfigsDictionary[configName];
                // The dictionary entry itself receives the incoming parameter's Details, so the
                // change is visible to later users of that entry. The value is keyed by that entry
                // rather than by config.
                conf.Details = config.Details;
                paramsWithValues.Add(conf, new FENROBEXValue<ushort>((ushort)((lpReverse & bitOffset) >> pNum - 1), FENROBEXType.UINT2));
                currentByteToRead += 2;
            }
            // The original per-phase parameters, not the G3_Im or G3_Ic entries, are removed here,
            // and configs is enumerated a second time for this.
            validatedConfigurations.RemoveAll(c => configs.Contains(c));
            return currentByteToRead;
        }
        /// <summary>
        /// Consumes six bytes: a step count word, then a step size as a signed mantissa and a
        /// signed exponent. The product of the two is stored as REAL4. Example: 6 steps with
        /// mantissa 16384 and exponent 3 give 16384 / 32768 * 8 = 4, so 24 is stored.
        /// </summary>
        private int ParseTotalSystemSize(List<ConfigurationParameterBase> validatedConfigurations, byte[] response, ConfigurationParameterAndValueContainer paramsWithValues, int currentByteToRead, ConfigurationParameterBase config)
        {
            if (config != null)
            {

                var configsToRemove1 = validatedConfigurations.FirstOrDefault(c => c.ParameterCode.Equals("G3_StepSize"));
                var configsToRemove2 = validatedConfigurations.FirstOrDefault(c => c.ParameterCode.Equals("G3_NUM_OF_STEPS"));

                //calc current values
                var numSteps = ((Data.Common.Values.FENROBEXValue<ushort>)ParseByteTypeConfigValue(response, currentByteToRead));
                currentByteToRead += 2;
                // The step size is a DSP float built from a two-byte mantissa and a two-byte
                // exponent, and is decoded as a float before it is multiplied.
                var stepSize = new FENROBEXValue<float>((float)(Converters.ConvertSignedByteArrToShort(response.SubArray(currentByteToRead, 2)) / Math.Pow(2, 15) * Math.Pow(2, Converters.ConvertSignedByteArrToShort(response.SubArray(currentByteToRead + 2, 2)))), FENROBEXType.REAL4);
                currentByteToRead += 4;
                validatedConfigurations.Remove(configsToRemove1);
                validatedConfigurations.Remove(configsToRemove2);

                paramsWithValues.Add(config, new FENROBEXValue<float>(numSteps.Value * stepSize.Value, FENROBEXType.REAL4));
                validatedConfigurations.Remove(config);
            }

            return currentByteToRead;
        }
        /// <summary>
        /// Consumes eight bytes in a fixed layout: an operation mode word, a 4-byte DSP float
        /// total, then a manual step word. The offset always moves past the DSP float even when it
        /// is not decoded, so the last word is read from the same place in every mode.
        /// </summary>
        private int ParseManualConnectedSteps(List<ConfigurationParameterBase> validatedConfigurations, byte[] response, ConfigurationParameterAndValueContainer paramsWithValues, int currentByteToRead, ConfigurationParameterBase config)
        {
            if (config != null)
            {

                var configToRemove1 = validatedConfigurations.FirstOrDefault(c => c.ParameterCode.Equals("G3_OperationMode"));
                var configToRemove2 = validatedConfigurations.FirstOrDefault(c => c.ParameterCode.Equals("G3_TOTAL_CONNECTED_CAPS"));

                //calc current values
                var opMode = ((Data.Common.Values.FENROBEXValue<ushort>)ParseByteTypeConfigValue(response, currentByteToRead))?.Value;

                float totalConnectedCaps = -1;
                currentByteToRead += 2;

                // In mode 0 the total is decoded with G3_TOTAL_CONNECTED_CAPS's own type, and the
                // result is cast to a float value. That parameter must therefore be present, since
                // null throws inside CalculateDSPFloatValue, and typed REAL4, since any other type
                // makes the cast throw.
                if (opMode == 0)
                {
                    totalConnectedCaps = ((Data.Common.Values.FENROBEXValue<float>)CalculateDSPFloatValue(configToRemove2, response.SubArray(currentByteToRead, 2), response.SubArray(currentByteToRead + 2, 2))).Value;
                }
                currentByteToRead += 4;

                //calc current values
                var manualConnectedSteps = ((Data.Common.Values.FENROBEXValue<ushort>)ParseByteTypeConfigValue(response, currentByteToRead)).Value;
                currentByteToRead += 2;

                // Mode 0 stores the float truncated toward zero, so 12.7 becomes 12. Any other
                // mode stores the manual step word as read.
                ushort valueToReturn = opMode == 0 ? (ushort)totalConnectedCaps : manualConnectedSteps;

                paramsWithValues.Add(config, new FENROBEXValue<ushort>(valueToReturn, FENROBEXType.UINT2));
                validatedConfigurations.Remove(configToRemove2);
                validatedConfigurations.Remove(configToRemove1);
                validatedConfigurations.Remove(config);
            }

            return currentByteToRead;
        }
        /// <summary>
        /// Reads step size then connected step count as words and stores their product as REAL4.
        /// Both are whole numbers, so 25 and 4 give 100.
        /// </summary>
        private int ParseTotalConnectedSteps(List<ConfigurationParameterBase> validatedConfigurations, byte[] response, ConfigurationParameterAndValueContainer paramsWithValues, int currentByteToRead, ConfigurationParameterBase config)
        {
            if (config != null)
            {

                var configsToRemove1 = validatedConfigurations.FirstOrDefault(c => c.ParameterCode.Equals("G3_StepSize"));
                var configsToRemove2 = validatedConfigurations.FirstOrDefault(c => c.ParameterCode.Equals("G3_CURRENT_CONNECTED_STEPS"));
                //calc current values
                var stepSize = ((Data.Common.Values.FENROBEXValue<ushort>)ParseByteTypeConfigValue(response, currentByteToRead));
                currentByteToRead += 2;
                var currentConnectedSteps = ((Data.Common.Values.FENROBEXValue<ushort>)ParseByteTypeConfigValue(response, currentByteToRead));
                currentByteToRead += 2;

                validatedConfigurations.Remove(configsToRemove1);
                validatedConfigurations.Remove(configsToRemove2);

                paramsWithValues.Add(config, new FENROBEXValue<float>(stepSize.Value * currentConnectedSteps.Value, FENROBEXType.REAL4));
                validatedConfigurations.Remove(config);
            }

            return currentByteToRead;
        }
        /// <summary>
        /// Uses the same four-byte layout as ParseTotalConnectedSteps, but the step size word is in
        /// tenths. A step size of 25 becomes 2.5, and with 4 connected steps the stored value is
        /// 10.
        /// </summary>
        private int ParseTotalConnectedStepsModelM(List<ConfigurationParameterBase> validatedConfigurations, byte[] response, ConfigurationParameterAndValueContainer paramsWithValues, int currentByteToRead, ConfigurationParameterBase config)
        {
            if (config != null)
            {

                var configsToRemove1 = validatedConfigurations.FirstOrDefault(c => c.ParameterCode.Equals("G3_StepSize"));
                var configsToRemove2 = validatedConfigurations.FirstOrDefault(c => c.ParameterCode.Equals("G3_CURRENT_CONNECTED_STEPS"));
                //calc current values
                var stepSize = ((Data.Common.Values.FENROBEXValue<ushort>)ParseByteTypeConfigValue(response, currentByteToRead));
                currentByteToRead += 2;
                var currentConnectedSteps = ((Data.Common.Values.FENROBEXValue<ushort>)ParseByteTypeConfigValue(response, currentByteToRead));
                currentByteToRead += 2;

                validatedConfigurations.Remove(configsToRemove1);
                validatedConfigurations.Remove(configsToRemove2);

                var singleStepSizeVar = (float)(stepSize.Value / 10.0);
                paramsWithValues.Add(config, new FENROBEXValue<float>(singleStepSizeVar * currentConnectedSteps.Value, FENROBEXType.REAL4));
                validatedConfigurations.Remove(config);
            }

            return currentByteToRead;
        }
        /// <summary>
        /// Reads one word for each parameter whose code ends with _TEST_REPORT_ERROR, in list
        /// order. It stores 1 when every word is 0 and 0 when any word is non-zero. All the words
        /// are still read, so the offset always moves past every report. With no such parameters
        /// nothing is read and 1 is stored.
        /// </summary>
        private int ParseGroupStatus(List<ConfigurationParameterBase> validatedConfigurations, byte[] response, ConfigurationParameterAndValueContainer paramsWithValues, int currentByteToRead, ConfigurationParameterBase config)
        {
            if (config != null)
            {
                bool status = true;
                // reports is a deferred query over validatedConfigurations, so both the foreach
                // and the RemoveAll below run it again.
                var reports = validatedConfigurations.Where(c => c.ParameterCode.EndsWith("_TEST_REPORT_ERROR"));
                foreach (var report in reports)
                {
                    var testReportError = ((Data.Common.Values.FENROBEXValue<ushort>)ParseByteTypeConfigValue(response, currentByteToRead));
                    currentByteToRead += 2;
                    if (testReportError.Value != 0 && status)
                    {
                        status = false;
                    }
                }
                validatedConfigurations.RemoveAll(c => reports.Contains(c));
                paramsWithValues.Add(config, new FENROBEXValue<ushort>((ushort)(status ? 1 : 0), FENROBEXType.UINT2));
                validatedConfigurations.Remove(config);

            }

            return currentByteToRead;
        }
        /// <summary>
        /// Every word in these parse methods is read here: the two bytes at the offset become one
        /// UINT2 value, in the byte order set by Converters.ConvertByteArrToUShort. Callers advance
        /// the offset themselves.
        /// </summary>
        private BaseValue ParseByteTypeConfigValue(byte[] response, int currentByteToRead)
        {
            return new FENROBEXValue<ushort>(Converters.ConvertByteArrToUShort(response.SubArray(currentByteToRead, 2)), FENROBEXType.UINT2);
        }
        /// <summary>
        /// Ignores any running offset and always reads the word that starts at byte 4 of the
        /// response.
        /// </summary>
        private ushort ParseSingleByteTypeToUshort(byte[] response)
        {
            var currentValue = (FENROBEXValue<ushort>)ParseByteTypeConfigValue(response, 4);
            return currentValue.Value;
        }
        /// <summary>
        /// Counts the 2-byte words expected for the given parameters, matching the parse methods. A
        /// DSP float counts 2 words (4 bytes), a WORD or G3_ALARM counts 1, a version counts 2, and
        /// date-time, serial and model count 4 each. Codes starting with G3_Inverse_I lose their
        /// final character before lookup, so G3_Inverse_IMain2 and G3_Inverse_IMain3 share one
        /// mapping entry. Parameters missing from _deviceMapping add nothing, and a mapped type not
        /// listed throws NotSupportedException.
        /// </summary>
        private int CalcNumOfExpectedValues<T>(List<T> validatedConfigurations) where T : ConfigurationParameterBase
        {
            int numOfValues = 0;
            foreach (var conf in validatedConfigurations)
            {
                var confCode = (conf.ParameterCode.StartsWith("G3_Inverse_I")) ? conf.ParameterCode.Substring(0, conf.ParameterCode.Length - 1) : conf.ParameterCode;
                TelbetecParameter parameter;
                if (_deviceMapping.TryGetValue(confCode, out parameter))
                {
                    switch (parameter.ParameterValueType)
                    {
                        case TelbetecParameterTypeEnum.DSP_FLOAT:
                            numOfValues += 2;
                            break;
                        case TelbetecParameterTypeEnum.G3_VERSION:
                            numOfValues += 2;
                            break;
                        case TelbetecParameterTypeEnum.G3_DATE_TIME:
                            numOfValues += 4;
                            break;
                        case TelbetecParameterTypeEnum.G3_SERIAL:
                            numOfValues += 4;
                            break;
                        case TelbetecParameterTypeEnum.G3_MODEL:
                            numOfValues += 4;
                            break;
                        case TelbetecParameterTypeEnum.WORD:
                            numOfValues += 1;
                            break;
                        case TelbetecParameterTypeEnum.G3_ALARM:
                            numOfValues += 1;
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                }
            }
            return numOfValues;
        }
        /// <summary>
        /// Unpacks a 32-bit value into fields from the low bits up: day in bits 0-4, month in 5-8,
        /// year offset from 2000 in 9-15, second in 16-20, minute in 21-26 and hour in 27-31.
        /// Example: 0x63CA30CF gives day 15, month 6, year 2024, second 10, minute 30 and hour 12.
        /// The result is then shifted by subtracting the ticks that GetComponentUTCOffset returns
        /// for this component at that time.
        /// </summary>
        private BaseValue ConvertDateTimeArrayToValue(byte[] paramValueByte, Guid compID)
        {
            uint paramValueInt32 = Converters.ConvertByteArrayToUInt32(paramValueByte);
            //Day & 31
            uint Day = paramValueInt32 & 31;
            //Month & 480
            uint Month = paramValueInt32 & 480;
            //month shift right
            Month = Month >> 5;
            //year & 65024
            uint Year = paramValueInt32 & 65024;
            //shift right
            Year = Year >> 9;
            // The year field has 7 bits, so years 2000 through 2127 can be represented.
            Year += 2000;
            //second & 2031616
            uint Second = paramValueInt32 & 2031616;
            //second shift right
            Second = Second >> 16;
            //minute & 132120576
            uint Minute = paramValueInt32 & 132120576;
            //shift right
            Minute = Minute >> 21;
            //hour & 4160749568
            uint Hour = paramValueInt32 & 4160749568;
            //shift right
            Hour = Hour >> 27;

            var dateTime = new PQZDateTime((int)Year, (int)Month, (int)Day, (int)Hour, (int)Minute, (int)Second);

            var offSetFromUTC = GetComponentUTCOffset(compID, dateTime.TicksTelroLor);
            dateTime = dateTime.AddPQZDateTimeTicks(-offSetFromUTC);

            return new FENROBEXValue<PQZDateTime>(dateTime, FENROBEXType.PQZTIME);
        }
        /// <summary>
        /// Decodes a DSP float. The signed mantissa is scaled by 2^-15 into [-1, 1) and then
        /// multiplied by 2 to the signed exponent, so mantissa -16384 with exponent 4 gives -0.5 *
        /// 16 = -8. The result is then cast to the type of conf, and integer types truncate toward
        /// zero.
        /// </summary>
        private BaseValue CalculateDSPFloatValue(ConfigurationParameterBase conf, byte[] paramValueByte, byte[] exponentInByte)
        {

            float dspValue = Converters.ConvertSignedByteArrToShort(paramValueByte);
            var exp = Converters.ConvertSignedByteArrToShort(exponentInByte);
            dspValue = (float)(dspValue / Math.Pow(2, 15));
            dspValue = (float)(dspValue * Math.Pow(2, exp));

            switch (conf.ParameterType)
            {
                case FENROBEXType.UINT8:
                    return new FENROBEXValue<byte>((byte)dspValue, FENROBEXType.UINT8);
                case FENROBEXType.CHAR:
                    return new FENROBEXValue<char>((char)dspValue, FENROBEXType.CHAR);
                case FENROBEXType.INT2:
                    return new FENROBEXValue<short>((short)dspValue, FENROBEXType.INT2);
                case FENROBEXType.UINT2:
                    return new FENROBEXValue<ushort>((ushort)dspValue, FENROBEXType.UINT2);
                case FENROBEXType.INT4:
                    return new FENROBEXValue<int>((int)dspValue, FENROBEXType.INT4);
                case FENROBEXType.UINT4:
                    return new FENROBEXValue<uint>((uint)dspValue, FENROBEXType.UINT4);
                case FENROBEXType.INT8:
                    return new FENROBEXValue<long>((long)dspValue, FENROBEXType.INT8);
                case FENROBEXType.UINT64:
                    return new FENROBEXValue<ulong>((ulong)dspValue, FENROBEXType.UINT64);
                case FENROBEXType.REAL4:
                    return new FENROBEXValue<float>(dspValue, FENROBEXType.REAL4);
                case FENROBEXType.REAL8:
                    return new FENROBEXValue<double>(dspValue, FENROBEXType.REAL8);
                case FENROBEXType.STRING:
                    return new FENROBEXValue<string>($"{dspValue}", FENROBEXType.STRING);
                case FENROBEXType.PQZTIME:
                    // A PQZTIME parameter ignores the decoded number and gets the current time.
                    return new FENROBEXValue<PQZDateTime>(PQZDateTime.NowTelroLor, FENROBEXType.PQZTIME);
                // UNKNOWN and any type not listed throw NotSupportedException.
                case FENROBEXType.UNKNOWN:
                default:
                    throw new NotSupportedException("Not supported");
            }
        }
        /// <summary>
        /// Builds the write payload for a DSP float as the mantissa bytes followed by the exponent
        /// bytes, the same order the read side decodes. It passes the payload to CreateWriteRequest
        /// with 1 as the final argument.
        /// </summary>
        private void CreateWriteDSPFloatRequestFromConfiguration(byte[] boxCode, ushort addressToWrite, ConfigurationParameterAndValue configAndVal, out byte[] dspFloatRequest)
        {
            float mantissa;
            ushort exponent;
            CalculateMantissaAndExponentToWrite(configAndVal, out mantissa, out exponent);
            // The float mantissa is truncated to a 16-bit word here, so any fraction is dropped.
            byte[] mantissaBytes = Converters.ConvertUint16ToByteArray((ushort)mantissa);
            byte[] exponentBytes = Converters.ConvertUint16ToByteArray(exponent);
            List<byte> paramValueInBytes = new List<byte>();
            paramValueInBytes.AddRange(mantissaBytes);
            paramValueInBytes.AddRange(exponentBytes);
            CreateWriteRequest(boxCode, addressToWrite, paramValueInBytes, out dspFloatRequest, (byte)1);
        }
        /// <summary>
        /// Builds a three-word date-time write payload in the order date, time, then a constant
        /// word of 1. It passes the payload to CreateWriteRequest with 2 as the final argument. The
        /// helper call returns time before date, so the payload order is set by the AddRange calls,
        /// not by that call.
        /// </summary>
        private void CreateWriteDateTimeRequestFromConf(byte[] boxCode, ushort addressToWrite, ConfigurationParameterAndValue configAndVal, Guid cpompID, out byte[] dateTimeWritingRequest)
        {
            ushort timeInByte;
            ushort dateInByte;
            CalculateDateAndTimeValueParameters(configAndVal, cpompID, out timeInByte, out dateInByte);
            byte[] timeInBytes = Converters.ConvertUint16ToByteArray(timeInByte);
            byte[] dateInBytes = Converters.ConvertUint16ToByteArray(dateInByte);
            byte[] day = Converters.ConvertUint16ToByteArray(1);
            List<byte> paramValueInBytes = new List<byte>();
            paramValueInBytes.AddRange(dateInBytes);
            paramValueInBytes.AddRange(timeInBytes);
            paramValueInBytes.AddRange(day);
            CreateWriteRequest(boxCode, addressToWrite, paramValueInBytes, out dateTimeWritingRequest, (byte)2);
        }
    }
}
