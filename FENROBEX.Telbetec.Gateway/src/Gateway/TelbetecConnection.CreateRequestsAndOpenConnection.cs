/*
 * Builds the byte frames sent over a serial port to a measurement box, decodes the values the box
 * sends back, and opens or syncs that serial link. Every frame has the same layout: the box code,
 * a length byte, a function byte, a run of 16-bit words, and a 16-bit checksum from CalculateCRC.
 * Read requests get their addresses from _deviceMapping. GetParamValues and
 * GetParamValuesForRealTimeData decode the replies, walking the parameters in the order they were
 * requested and reading each value as a mantissa word followed by an exponent word. Date and time
 * writes first apply a UTC offset that GetComponentUTCOffset asks the host for through an XML
 * request, and RunSystemTests allows at most one run a minute through a lock and a shared
 * timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO.Ports;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Device.G3;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using TelroLor;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Telbetec.Geteway.Utilities;
using FENROBEX.Telbetec.Gateway.Models;
using FENROBEX.PQZxml;

namespace FENROBEX.Telbetec.Gateway
{
    public partial class TelbetecConnection
    {
        /// <summary>
        /// Builds a write frame for a configuration whose value must be a
        /// FENROBEXValue&lt;ushort&gt;; any other value type makes the hard cast throw
        /// InvalidCastException. The caller supplies the target address, usually from
        /// GetAddressFromConf.
        /// </summary>
        private void CreateWriteByteRequestFromConf(byte[] boxCode, ushort addressToWrite, ConfigurationParameterAndValue configAndVal, out byte[] writeRequest)
        {
            var configValue = ((FENROBEX.Data.Common.Values.FENROBEXValue<ushort>)configAndVal.ConfigurationValue).Value;
            // Passes an explicit length byte of 0 rather than the default that CreateWriteRequest
            // would derive from the value byte count.
            CreateWriteByteRequest(boxCode, addressToWrite, configValue, out writeRequest, 0);
        }

        /// <summary>
        /// Turns one 16-bit value into its byte form and hands it to CreateWriteRequest. A null
        /// length lets the frame builder derive the length byte itself.
        /// </summary>
        private void CreateWriteByteRequest(byte[] boxCode, ushort address, ushort value, out byte[] writeRequest, byte? length = null)
        {
            var numList = new List<byte>(Converters.ConvertUint16ToByteArray(value));
            CreateWriteRequest(boxCode, address, numList, out writeRequest, length);
        }

        /// <summary>
        /// Assembles a write frame as boxCode, length byte, function byte 64, the two address
        /// bytes, the value bytes and then a two-byte CRC. The result goes back through the out
        /// parameter.
        /// </summary>
        private void CreateWriteRequest(byte[] boxCode, ushort address, List<byte> values, out byte[] writeRequest, byte? length = null)
        {
            var byteList = new List<byte>();
            // Without an explicit length, the byte is the number of value bytes minus one, so a
            // two-byte value gives 1. This follows the same count-minus-one rule the read builders
            // use for their address words.
            var dataBytesLength = length ?? (byte)(values.Count - 1);
            byte[] crc;
   
            byteList.AddRange(boxCode);
            byteList.Add(dataBytesLength);
            byteList.Add(64);
            byteList.AddRange(Converters.ConvertUint16ToByteArray(address));
            byteList.AddRange(values);

            // The CRC is computed over a copy of the frame with two zero bytes appended, which
            // pushes 16 extra bits through the register. Those zeros are never sent; the computed
            // CRC takes their place at the end of byteList.
            var createReadRequestForCrcCalcu = new List<byte>(byteList);
            createReadRequestForCrcCalcu.AddRange(new byte[] {0, 0});
            crc = Converters.ConvertUint16ToByteArray(CalculateCRC(createReadRequestForCrcCalcu));

            byteList.AddRange(crc);

            writeRequest = byteList.ToArray();
        }

        /// <summary>
        /// Looks up the device address for a configuration by the string form of its parameter. An
        /// unmapped parameter throws NotSupportedException instead of returning a default address.
        /// </summary>
        private ushort GetAddressFromConf(ConfigurationParameterAndValue configAndVal)
        {
            if (_deviceMapping.TryGetValue(configAndVal.ConfigurationParameter.ToString(), out TelbetecParameter telbetecParam))
            {
                return telbetecParam.Address;
            }

            throw new NotSupportedException("Configuration not found in mapping");
        }

        /// <summary>
        /// Converts a numeric configuration value into the box's mantissa and exponent form, the
        /// inverse of GetValueDSPFloat. Each supported FENROBEXType is first widened or narrowed to
        /// float.
        /// </summary>
        private void CalculateMantissaAndExponentToWrite(ConfigurationParameterAndValue configAndVal, out float confValueAsFloat, out ushort exponent)
        {

            FENROBEXType confValueType = configAndVal.ConfigurationValue.Type;
            FENROBEXValue<byte> castVal; FENROBEXValue<char> castChar; FENROBEXValue<short> castShort; FENROBEXValue<ushort> castUShort;
            FENROBEXValue<int> castInt; FENROBEXValue<uint> castUInt; FENROBEXValue<long> castLong; FENROBEXValue<ulong> castULong;
            FENROBEXValue<float> castFloat; FENROBEXValue<double> castDouble;

            switch (confValueType)
            {
                case FENROBEXType.UINT1:
                    // These casts use 'as', so a value whose declared Type does not match its
                    // generic type yields null and the next line throws NullReferenceException.
                    castVal = configAndVal.ConfigurationValue as FENROBEXValue<byte>;
                    confValueAsFloat = castVal.Value;
                    break;
                case FENROBEXType.Char:
                    castChar = configAndVal.ConfigurationValue as FENROBEXValue<char>;
                    confValueAsFloat = castChar.Value;
                    break;
                case FENROBEXType.Int16:
                    castShort = configAndVal.ConfigurationValue as FENROBEXValue<short>;
                    confValueAsFloat = castShort.Value;
                    break;
                case FENROBEXType.UINT2:
                    castUShort = configAndVal.ConfigurationValue as FENROBEXValue<ushort>;
                    confValueAsFloat = castUShort.Value;
                    break;
                case FENROBEXType.INT4:
                    castInt = configAndVal.ConfigurationValue as FENROBEXValue<int>;
                    confValueAsFloat = castInt.Value;
                    break;
                case FENROBEXType.UINT4:
                    castUInt = configAndVal.ConfigurationValue as FENROBEXValue<uint>;
                    confValueAsFloat = castUInt.Value;
                    break;
                case FENROBEXType.INT8:
                    castLong = configAndVal.ConfigurationValue as FENROBEXValue<long>;
                    confValueAsFloat = castLong.Value;
                    break;
                case FENROBEXType.UINT8:
                    castULong = configAndVal.ConfigurationValue as FENROBEXValue<ulong>;
                    confValueAsFloat = castULong.Value;
                    break;
                case FENROBEXType.REAL4:
                    castFloat = configAndVal.ConfigurationValue as FENROBEXValue<float>;
                    confValueAsFloat = castFloat.Value;
                    break;
                case FENROBEXType.REAL8:
                    castDouble = configAndVal.ConfigurationValue as FENROBEXValue<double>;
                    // A double is narrowed to float here, so precision beyond float is lost before
                    // the encoding starts.
                    confValueAsFloat = (float)castDouble.Value;
                    break;
                default:
                    throw new NotSupportedException("Value type not supported");
            }

            // The loop halves the value until it falls in [0.5, 1), counting one exponent step per
            // halving. Example: 6 becomes 3, then 1.5, then 0.75, giving exponent 3. Values below
            // 1, including zero and negatives, skip the loop and keep exponent 0.
            exponent = 0;

            while (confValueAsFloat / 2 >= 0.5)
            {
                confValueAsFloat = confValueAsFloat / 2;
                if (confValueAsFloat >= 0.5)
                {
                    exponent++;
                }
            }

            // The mantissa is scaled by 2^15, so 0.75 becomes 24576. Decoding 24576 / 32768 * 2^3
            // gives back 6. For inputs of 1 or more the mantissa lands in [16384, 32768).
            confValueAsFloat = confValueAsFloat * 32768;
        }

        /// <summary>
        /// Reads the write reply's status from the low four bits of byte 3; zero means success. The
        /// response must have at least four bytes.
        /// </summary>
        private bool GetWritingStatus(byte[] response)
        {
            return (byte)(response[3] & 15) == 0;
        }

        /// <summary>
        /// Computes the 16-bit frame checksum by shifting the message through the register bit by
        /// bit, using the constant 32773 as the feedback value. An empty list returns 0.
        /// </summary>
        private ushort CalculateCRC(List<byte> requestByteList)
        {
            ushort CRC = 0;
            // Takes the bytes two at a time, so the count must be even; an odd count makes
            // requestByteList[i + 1] throw ArgumentOutOfRangeException. The builders here add the
            // length and function bytes, the words and the two zero bytes in pairs, so parity
            // depends on boxCode and on any write value bytes.
            for (int i = 0; i < requestByteList.Count; i +=2)
            {
                byte[] arrByte = new byte[]
                {
                    requestByteList[i],
                    requestByteList[i + 1]
                };
                
                // Forms a word with the first byte as its high half, so bits go into the register
                // in the order they appear in the frame.
                var word = (ushort)arrByte[0];
                word <<= 8;
                word |= arrByte[1];

                bool flag;
                // Feeds the 16 bits of the word in, most significant first. The register's top bit
                // is sampled before the shift; when it was set, the register is XORed with 32773
                // after the new bit has entered at the bottom.
                for (var index = 15; index >= 0; --index)
                {
                    if ((CRC & 32768) != 0)
                        flag = true;
                    else
                        flag = false;
                    // Masking with 65535 drops the bit shifted out of the top, keeping the
                    // register at 16 bits.
                    CRC = (ushort)((CRC << 1) & 65535);
                    CRC += (ushort)((word >> index) & 1);
                    if (flag)
                        CRC ^= 32773;
                }
            }
            return CRC;
        }

        /// <summary>
        /// Builds a read frame (function 0x10) for the 40 consecutive addresses 0 through 39.
        /// </summary>
        private byte[] CreateReadRequestForSync(byte[] boxCode)
        {
            List<ushort> paramToReadList = new List<ushort>();
            ushort paramAddress = 0;

            // Each of the 20 passes adds two consecutive addresses, so the list ends with 40
            // entries and the length byte becomes 39.
            for (int i = 0; i < 20; i++)
            {
                paramToReadList.Add(paramAddress);
                paramAddress += 1;
                paramToReadList.Add(paramAddress);
                paramAddress += 1;
            }
            
            byte dataBytesLength = (byte)(paramToReadList.Count - 1);
            byte address = 0x10;

            byte[] crc;
            var bytesFromCrc = new byte[2];

            List<byte> readRequestList = new List<byte>();
            readRequestList.AddRange(boxCode);
            readRequestList.Add(dataBytesLength);
            readRequestList.Add(address);
            foreach (var add in paramToReadList)
            {
                var paramAddressToByteArray = Converters.ConvertUint16ToByteArray(add);
                readRequestList.AddRange(paramAddressToByteArray);
            }

            // The same zero-padded CRC step as CreateWriteRequest: compute over a copy with two
            // zero bytes added, then append the real CRC.
            var createReadRequestForCrcCalcu = new List<byte>(readRequestList);
            createReadRequestForCrcCalcu.AddRange(bytesFromCrc);
            crc = Converters.ConvertUint16ToByteArray(CalculateCRC(createReadRequestForCrcCalcu));

            readRequestList.AddRange(crc);

            return readRequestList.ToArray();
        }

        /// <summary>
        /// Builds a function-48 request with the fixed length byte 0xFF and the two given address
        /// bytes. The address array must hold at least two bytes, and only those two are used.
        /// </summary>
        private byte[] CreateReadRequestForLCDGraphicData(byte[] boxCode, byte[] address)
        {
            byte dataBytesLength = 0xFF;
            byte func = 48;

            byte[] crc;
            var bytesFromCrc = new byte[2];

            List<byte>readRequestList = new List<byte>();
            readRequestList.AddRange(boxCode);
            readRequestList.Add(dataBytesLength);
            readRequestList.Add(func);
            readRequestList.Add(address[0]);
            readRequestList.Add(address[1]);

            var createReadRequestForCrcCalcu = new List<byte>(readRequestList);
            createReadRequestForCrcCalcu.AddRange(bytesFromCrc);
            crc = Converters.ConvertUint16ToByteArray(CalculateCRC(createReadRequestForCrcCalcu));

            readRequestList.AddRange(crc);

            return readRequestList.ToArray();
        }

        /// <summary>
        /// Builds a function-0x00 read request from only the first requested parameter; any others
        /// are ignored. An empty sequence makes First throw InvalidOperationException.
        /// </summary>
        private byte[] CreateReadRequestFromParametersInArrayMode(byte[] boxCode, IEnumerable<MeasurementParameterBase> requestedParams)
        {
            List<ushort> paramToReadList = new List<ushort>();
            var firstParam = requestedParams.First();
            string code;
            // Harmonic parameters are looked up under the code of a clone with harmonic -1, so
            // every harmonic of one quantity shares one mapping entry.
            if (firstParam is StandardMeasurementParameter param && param.IsHarmonicParameter)
                code = (firstParam.CloneWithDiffrentHarmonic(-1) as MeasurementParameterBase).BuidCodeFromParameter();
            else
                code = firstParam.BuidCodeFromParameter();
            if (_deviceMapping.TryGetValue(code, out TelbetecParameter telbetecParam))
            {
                switch (telbetecParam.ParameterValueType)
                {
                    case Enums.TelbetecParameterTypeEnum.DSP_FLOAT:
                        // Unlike CreateReadRequestFromParameters, only the base address goes in
                        // here, not the address after it.
                        paramToReadList.Add(telbetecParam.Address);
                        
                        break;
                    default:
                        throw new NotImplementedException();
                }
            }

            // The word 6 is always appended after the parameter address. If the code is not in the
            // mapping, it is the only word and the length byte becomes 0.
            paramToReadList.Add(6);

            const byte address = 0x00;
            byte dataBytesLength = (byte)(paramToReadList.Count - 1);

            byte[] crc;
            var bytesFromCrc = new byte[2];

            List<byte> readRequestList = new List<byte>();
            readRequestList.AddRange(boxCode);
            readRequestList.Add(dataBytesLength);
            readRequestList.Add(address);
            foreach (var add in paramToReadList)
            {
                var paramAddressToByteArray = Converters.ConvertUint16ToByteArray(add);
                readRequestList.AddRange(paramAddressToByteArray);
            }

            var createReadRequestForCrcCalcu = new List<byte>(readRequestList);
            createReadRequestForCrcCalcu.AddRange(bytesFromCrc);
            crc = Converters.ConvertUint16ToByteArray(CalculateCRC(createReadRequestForCrcCalcu));

            readRequestList.AddRange(crc);

            return readRequestList.ToArray();
        }

        /// <summary>
        /// Builds a function-0x10 read request listing the addresses of all mapped parameters, in
        /// the order they were requested. Unmapped parameters are skipped without error, and
        /// non-DSP_FLOAT types throw NotImplementedException.
        /// </summary>
        private byte[] CreateReadRequestFromParameters(byte[] boxCode, IEnumerable<MeasurementParameterBase> requestedParams)
        {
            List<ushort> paramToReadList = new List<ushort>();
            foreach (MeasurementParameterBase reqParam in requestedParams)
            {
                string code;
                if (reqParam is StandardMeasurementParameter param && param.IsHarmonicParameter)
                    code = (reqParam.CloneWithDiffrentHarmonic(-1) as MeasurementParameterBase).BuidCodeFromParameter();
                else
                    code = reqParam.BuidCodeFromParameter();

                if (_deviceMapping.TryGetValue(code, out TelbetecParameter telbetecParam))
                {
                    switch (telbetecParam.ParameterValueType)
                    {
                        case Enums.TelbetecParameterTypeEnum.DSP_FLOAT:
                            // A DSP_FLOAT value takes two consecutive words, its mantissa and its
                            // exponent, so both addresses are requested.
                            paramToReadList.Add(telbetecParam.Address);
                            paramToReadList.Add((ushort)(telbetecParam.Address + 1));
                            break;
                        default:
                            throw new NotImplementedException();
                    }
                }
            }

            // Example: three DSP_FLOAT parameters give six addresses and a length byte of 5.
            byte dataBytesLength = (byte)(paramToReadList.Count - 1);
            byte address = 0x10;

            byte[] crc;
            var bytesFromCrc = new byte[2];

            List<byte> readRequestList = new List<byte>();
            readRequestList.AddRange(boxCode);
            readRequestList.Add(dataBytesLength);
            readRequestList.Add(address);
            foreach (var add in paramToReadList)
            {
                var paramAddressToByteArray = Converters.ConvertUint16ToByteArray(add);
                readRequestList.AddRange(paramAddressToByteArray);
            }

            var createReadRequestForCrcCalcu = new List<byte>(readRequestList);
            createReadRequestForCrcCalcu.AddRange(bytesFromCrc);
            crc = Converters.ConvertUint16ToByteArray(CalculateCRC(createReadRequestForCrcCalcu));

            readRequestList.AddRange(crc);

            return readRequestList.ToArray();
        }

        /// <summary>
        /// Requests the two fixed words 8468 and 8469 with function 0x10; the length byte 1 matches
        /// the two-address count minus one.
        /// </summary>
        private byte[] CreateReadLastStoredEventRequest(byte[] boxCode)
        {
            byte dataBytesLength = 0x01;
            byte address = 0x10;

            byte[] crc;
            var bytesFromCrc = new byte[2];

            List<byte> readRequestList = new List<byte>();
            readRequestList.AddRange(boxCode);
            readRequestList.Add(dataBytesLength);
            readRequestList.Add(address);

            // The variable names mark 8468 as the trigger counter and 8469 as the last hit.
            var triggerCounterlAddress = Converters.ConvertUint16ToByteArray(8468);
            readRequestList.AddRange(triggerCounterlAddress);

            var lastHitAddress = Converters.ConvertUint16ToByteArray(8469);
            readRequestList.AddRange(lastHitAddress);
            

            var createReadRequestForCrcCalcu = new List<byte>(readRequestList);
            createReadRequestForCrcCalcu.AddRange(bytesFromCrc);
            crc = Converters.ConvertUint16ToByteArray(CalculateCRC(createReadRequestForCrcCalcu));

            readRequestList.AddRange(crc);

            return readRequestList.ToArray();
        }

        /// <summary>
        /// Requests the single fixed word 8470 with function 0x10 and a length byte of 1.
        /// </summary>
        private byte[] CreateReadDeviceTimeStampe(byte[] boxCode)
        {
            byte dataBytesLength = 0x01;
            byte address = 0x10;

            byte[] crc;
            var bytesFromCrc = new byte[2];

            List<byte> readRequestList = new List<byte>();
            readRequestList.AddRange(boxCode);
            readRequestList.Add(dataBytesLength);
            readRequestList.Add(address);

            var timeStampAddress = Converters.ConvertUint16ToByteArray(8470);
            readRequestList.AddRange(timeStampAddress);

            var createReadRequestForCrcCalcu = new List<byte>(readRequestList);
            createReadRequestForCrcCalcu.AddRange(bytesFromCrc);
            crc = Converters.ConvertUint16ToByteArray(CalculateCRC(createReadRequestForCrcCalcu));

            readRequestList.AddRange(crc);

            return readRequestList.ToArray();
        }

        /// <summary>
        /// Returns the number of 16-bit words expected back for the parameters, despite the
        /// variable name speaking of bytes. Unmapped parameters add nothing, and types outside the
        /// four listed throw NotSupportedException.
        /// </summary>
        private int CalcNumOfExpectedValuesParams(IEnumerable<MeasurementParameterBase> requestedParams)
        {
            int desireBytesToRead = 0;
            foreach (MeasurementParameterBase reqParam in requestedParams)
            {
                string code;
                if (reqParam is StandardMeasurementParameter param && param.IsHarmonicParameter)
                    code = (reqParam.CloneWithDiffrentHarmonic(-1) as MeasurementParameterBase).BuidCodeFromParameter();
                else
                    code = reqParam.BuidCodeFromParameter();

                if (_deviceMapping.TryGetValue(code, out TelbetecParameter telbetecParam))
                {
                    switch (telbetecParam.ParameterValueType)
                    {
                        case Enums.TelbetecParameterTypeEnum.DSP_FLOAT:
                            // Example: two DSP_FLOAT parameters and one G3_SERIAL give 2 + 2 + 4 =
                            // 8.
                            desireBytesToRead += 2;
                            break;
                        case Enums.TelbetecParameterTypeEnum.G3_VERSION:
                            desireBytesToRead += 2;
                            break;
                        case Enums.TelbetecParameterTypeEnum.G3_SERIAL:
                            desireBytesToRead += 4;
                            break;
                        case Enums.TelbetecParameterTypeEnum.G3_DATE_TIME:
                            desireBytesToRead += 4;
                            break;
                        default:
                            throw new NotSupportedException("");
                    }
                }
            }
            return desireBytesToRead;
        }

        /// <summary>
        /// Decodes a real-time reply, writing each DSP_FLOAT value into the combined dictionary and
        /// into the cycle dictionary or the one-second dictionary. The list's order must match the
        /// order the addresses were requested in.
        /// </summary>
        private void GetParamValuesForRealTimeData(byte[] response, List<MeasurementParameterBase> parametersInResponse, ref Dictionary<MeasurementParameterBase, float> paramsAndValuesCycle, ref Dictionary<MeasurementParameterBase, float> paramsAndValues1Sec, ref Dictionary<MeasurementParameterBase, float> paramsAndValues1SecAndCycle)
        {
            var numOfParams = CalcNumOfExpectedValuesParams(parametersInResponse);

            // Byte 2 holds the returned word count minus one, so two DSP_FLOAT parameters need
            // byte 2 to be 3. The addition is cast to byte, so it wraps at 256.
            if ((byte)(response[2] + 1) != numOfParams)
                throw new Exception("There is an error in returning values in the response");
            // An odd byte 3 is treated as an error reply, just as an odd low bit of that byte also
            // fails GetWritingStatus.
            if (response[3] % 2 == 1)
                throw new Exception("There is an error in returning values in the response");

            int valOffset = 4; //the first 4 bytes are address and length

            var parameters = new List<MeasurementParameterBase>(parametersInResponse);

            foreach (MeasurementParameterBase param in parameters)
            {
                string paramCode;
                if (param is StandardMeasurementParameter && (param as StandardMeasurementParameter).IsHarmonicParameter)
                    paramCode = (param.CloneWithDiffrentHarmonic(-1) as MeasurementParameterBase).BuidCodeFromParameter();
                else
                    paramCode = param.BuidCodeFromParameter();

                if (_deviceMapping.TryGetValue(paramCode, out TelbetecParameter telbetecParam))
                {
                    switch (telbetecParam.ParameterValueType)
                    {
                        case Enums.TelbetecParameterTypeEnum.DSP_FLOAT:
                            // The mantissa is in bytes valOffset and valOffset+1 and the exponent
                            // in the next two. With two parameters the values sit at bytes 4-7 and
                            // 8-11.
                            var dspFloatValue = CalculateDSPFloatValueParametersForRealTimeData(response.SubArray(valOffset, 2), response.SubArray(valOffset + 2, 2));
                            paramsAndValues1SecAndCycle[param] = dspFloatValue;
                            // A parameter whose CalcultionBase is Cycle goes into the cycle
                            // dictionary; every other base goes into the one-second dictionary.
                            if (param.CalcultionBase == CalculationBase.Cycle)
                                paramsAndValuesCycle[param] = dspFloatValue;
                            else paramsAndValues1Sec[param] = dspFloatValue;
                            break;
                        default:
                            throw new NotImplementedException();
                    }
                }

                // The offset moves four bytes for every parameter, mapped or not, because the
                // reply is read as one fixed-size slot per parameter.
                valOffset += 4;
            }
        }

        /// <summary>
        /// Decodes a reply into the values of the dictionary's own keys, with the same count and
        /// status checks as the real-time variant. It relies on the key enumeration order matching
        /// the order the addresses were requested in.
        /// </summary>
        private void GetParamValues(byte[] response, ref Dictionary<MeasurementParameterBase, BaseValue> paramsAndValues)
        {
            var numOfParams = CalcNumOfExpectedValuesParams(paramsAndValues.Keys);

            if ((byte)(response[2] + 1) != numOfParams)
                throw new Exception("There is an error in returning values in the response");
            if (response[3] % 2 == 1)
                throw new Exception("There is an error in returning values in the response");

            int valOffset = 4; //the first 4 bytes are address and length

            // The keys are copied first, so the loop can assign into paramsAndValues without
            // enumerating the collection it is changing.
            var parameters = new List<MeasurementParameterBase>(paramsAndValues.Keys);

            foreach (MeasurementParameterBase param in parameters)
            {
                string paramCode;
                if (param is StandardMeasurementParameter && (param as StandardMeasurementParameter).IsHarmonicParameter)
                    paramCode = (param.CloneWithDiffrentHarmonic(-1) as MeasurementParameterBase).BuidCodeFromParameter();
                else
                    paramCode = param.BuidCodeFromParameter();

                if (_deviceMapping.TryGetValue(paramCode, out TelbetecParameter telbetecParam))
                {
                    switch (telbetecParam.ParameterValueType)
                    {
                        case Enums.TelbetecParameterTypeEnum.DSP_FLOAT:
                            // Each decoded value replaces the key's existing entry as a REAL4
                            // FENROBEXValue.
                            var dspFloatValue = CalculateDSPFloatValueParameters(response.SubArray(valOffset, 2), response.SubArray(valOffset + 2, 2));
                            paramsAndValues[param] = dspFloatValue;
                            break;
                        default:
                            throw new NotImplementedException();
                    }
                }

                valOffset += 4;
            }
        }

        /// <summary>
        /// Asks the box to run its system test by writing 1 to address 8454. The result is an
        /// OperationResponseRecord once a reply with a valid CRC arrives; otherwise it is an
        /// ErrorRecord with TestFail.
        /// </summary>
        public FENROBEXRecordBase RunSystemTests(TelbetecBox telbetecBox, Guid? compID)
        {
            FENROBEXRecordBase testRecord = new ErrorRecord(compID, PQZStatus.TestFail);
            bool doTest = false;
            // Checking and updating LastPerformSystemTest inside _groupTestLock lets only one
            // caller per minute get through. The timestamp is set before the request is sent, so a
            // failed run still blocks others for a minute.
            lock (_groupTestLock)
            {
                if (PQZDateTime.UtcNowTelroLor - this.LastPerformSystemTest > PQZTimeSpan.FromMinutes(1)) 
                {
                    doTest = true;
                    this.LastPerformSystemTest = PQZDateTime.UtcNowTelroLor;
                }
                    
            }
            if(doTest)
            {
                // With i running from 1 to 3, this makes three attempts, not four.
                const int retry = 4;
                for (int i = 1; i < retry; i++)
                {
                    CreateWriteByteRequest(telbetecBox.Code, 8454, 1, out var writeRequest);
                    var response = SendAndWaitResponse(telbetecBox.Serial, writeRequest, true, 6);
                    // Success is judged only by the reply's CRC; the status bits that
                    // GetWritingStatus reads are not checked here.
                    if (!ValidateCRC(response))
                    {
                        testRecord = new ErrorRecord(compID, PQZStatus.TestFail);
                    }
                    else
                    {
                        testRecord = new OperationResponseRecord(compID, OperationType.SystemTest, null);
                        break;
                    }

                    // The wait also follows the third failed attempt, so a fully failed run takes
                    // at least 150 seconds of sleep before it returns.
                    Thread.Sleep(i * 25 * 1000);            //25, 50 and 75 seconds
                }

                return testRecord;
            }
           
            // Reached when the last test was under a minute ago, returning the initial TestFail
            // ErrorRecord without sending anything.
            return testRecord;
        }

        /// <summary>
        /// Wraps a decoded mantissa and exponent as a REAL4 FENROBEXValue for the dictionary-based
        /// decoder.
        /// </summary>
        private BaseValue CalculateDSPFloatValueParameters(byte[] paramValueByte, byte[] exponentInByte)
        {
            var paramValue = GetValueDSPFloat(paramValueByte, exponentInByte);

            return new FENROBEXValue<float>((float)paramValue, FENROBEXType.REAL4);
        }

        /// <summary>
        /// Returns the same decoded value as a bare float for the real-time decoder.
        /// </summary>
        private float CalculateDSPFloatValueParametersForRealTimeData(byte[] paramValueByte, byte[] exponentInByte)
        {
            var paramValue = GetValueDSPFloat(paramValueByte, exponentInByte);
            return (float)paramValue;
        }

        /// <summary>
        /// Decodes a value as mantissa / 2^15 * 2^exponent, both read from two-byte arrays with the
        /// first byte high. Example: mantissa 24576 with exponent 3 gives 0.75 * 8 = 6.
        /// </summary>
        private static double GetValueDSPFloat(byte[] paramValueByte, byte[] exponentInByte)
        {
            var mantissa = (ushort)paramValueByte[0];
            mantissa <<= 8;
            mantissa += paramValueByte[1];

            var exp = (ushort)(exponentInByte[0] << 8) + exponentInByte[1];

            // The mantissa is unsigned, so decoded values are never negative.
            double power10x = (float)mantissa;
            double power2x = (float)exp;

            // An exponent of 0, or one above MAX_EXP_ALLOWED, forces the result to 0 whatever the
            // mantissa holds.
            if (power2x == 0 || power2x > MAX_EXP_ALLOWED)
            {
                power2x = 0.0;
                power10x = 0.0;
            }
            var paramValue = (power10x / Math.Pow(2, 15)) * Math.Pow(2, power2x);
            return paramValue;
        }

        /// <summary>
        /// Packs a date and time configuration value into two 16-bit words after shifting it by the
        /// component's UTC offset. A value that is not a FENROBEXValue&lt;PQZDateTime&gt; throws
        /// ArgumentNullException.
        /// </summary>
        private void CalculateDateAndTimeValueParameters(ConfigurationParameterAndValue configAndVal, Guid compID, out ushort date, out ushort time)
        {
            date = 0;
            time = 0;

            var castDateAndTime = configAndVal.ConfigurationValue as FENROBEXValue<PQZDateTime>;

            if (castDateAndTime == null)
                throw new ArgumentNullException("date and time cannot be null");

            var timeVal = castDateAndTime.Value;
            // Asks the host for the offset that applies at this exact time, then adds it in the
            // same tick units.
            var utcOffset = GetComponentUTCOffset(compID, timeVal.TicksTelroLor);
            timeVal = timeVal.AddPQZDateTimeTicks(utcOffset);

            // The time word carries the hour in bits 11-15, the minute in bits 5-10 and the second
            // in bits 0-4. Example: hour 14, minute 30, second 20 gives 14*2048 + 30*32 + 20 =
            // 29652.
            time = (ushort)timeVal.Hour;
            time = (ushort)(time << (5+1));
            time = (ushort)(time + (ushort)timeVal.Minute);
            time = (ushort)(time << 5);
            time = (ushort)(time + (ushort)timeVal.Second);

            // The date word carries the year minus 2000 in bits 9-15, the month in bits 5-8 and
            // the day in bits 0-4. Example: year field 23, month 6, day 15 gives 23*512 + 6*32 +
            // 15 = 11983.
            date = (ushort)(timeVal.Year - 2000);
            date = (ushort)(date << 4);
            date = (ushort)(date + (ushort)timeVal.Month);
            date = (ushort)(date << 5);
            date = (ushort)(date + (ushort)timeVal.Day);
        }


        /// <summary>
        /// Gets a component's UTC offset by sending an XML GetUTCOffset request through
        /// _hostXmlRequest and parsing the reply. The reply's first record must be an
        /// OperationResponseRecord that carries STD_UTC_OFFSET.
        /// </summary>
        public long GetComponentUTCOffset(Guid componentID, long? time)
        {
            string xmlRequest = BuildUTCOffsetRequest(componentID, time);
            // A reply that does not parse to a FENROBEXResponse makes the cast throw
            // InvalidCastException.
            FENROBEXRecordsContainer record = (FENROBEXResponse)PQZxmlReader.ReadMessage(this._hostXmlRequest(xmlRequest), null, false);

            return ((record as FENROBEXResponse).GetRecord(0) as OperationResponseRecord).OperationConfigurationResult.GetConfigurationValue<long>(StandardConfigurationEnum.STD_UTC_OFFSET);
        }

        /// <summary>
        /// Builds the GetUTCOffset request XML. When a time is given it goes in as the UTCTime
        /// configuration; when it is null the record carries no configuration.
        /// </summary>
        private static string BuildUTCOffsetRequest(Guid componentID ,long? time)
        {
            ConfigurationParameterAndValueContainer conf = null;
            if (time != null)
            {
                conf = new ConfigurationParameterAndValueContainer();
                conf.AddParamWithValue(StandardConfigurationEnum.UTCTime, time.Value);
            }
            
            OperationRequestRecord opRecord = new OperationRequestRecord(componentID, OperationType.GetUTCOffset, conf);
            // Each request gets a fresh Guid as its first argument, with Guid.Empty as the second.
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            request.AddRecord(opRecord);
            return PQZxmlWriter.WriteMessage(request, true, null, false);
        }

        #region Ctor Dtor Open Connection methods

        /// <summary>
        /// Opens the serial link, first replacing the port with a new one on the same name and baud
        /// rate if it was marked as closing. _serialPort must already be set, since the IsOpen
        /// check below runs even when it is null.
        /// </summary>
        private void OpenConnection(string serial, bool checkIsSync)
        {
            // InOpenConnection stays true for the whole call. If Open throws, it stays true and
            // _isConnectionLost is not cleared.
            InOpenConnection = true;
            if (_serialPort != null)
            {
                var serialPortPort = _serialPort.PortName;
                var serialPortBaudRate = _serialPort.BaudRate;

                // A closing port is disposed of rather than reopened, and _isPortClosing is
                // cleared only after the new instance exists.
                if (_isPortClosing)
                {
                    _serialPort.Dispose();
                    Thread.Sleep(500); //Settle down serial before manually create a new connection
                    _serialPort = GetNewSerialPort(serialPortPort, serialPortBaudRate);
                    _isPortClosing = false;
                }
            }

            // A port that is already open, including a reused one, is left as it is.
            if (!_serialPort.IsOpen)
            {
                _serialPort.Open();
            }

            Thread.Sleep(250);//Settle down serial before attempts to read data from device
            _isConnectionLost = false;
            InOpenConnection = false;
        }

        /// <summary>
        /// Scans the current port for devices and, on the first whose serial number equals serial,
        /// marks that serial as synced, sets IsExistsSyncDevice and starts _checkSyncOfDevice with
        /// it.
        /// </summary>
        private bool SyncDevice(string serial)
        {
            // After any device has synced, IsExistsSyncDevice makes every later call return false
            // without scanning.
            if (!IsExistsSyncDevice)
            {
                var serialPort = _serialPort.PortName;
                HashSet<G3DeviceInfo> devicesInPort = ScanSpecificPort(serialPort);
                if (devicesInPort.Count > 0)
                {
                    foreach (var scannedDevice in devicesInPort)
                    {
                        if(scannedDevice.SerialNumber.Equals(serial))
                        {
                            _serialToIsConnectionSync[serial] = true;
                            IsExistsSyncDevice = true;
                            _checkSyncOfDevice.Start(serial);
                            return true;
                        }
                    }
                }
            }
            // Returns false when the port holds no device with the given serial, as well as when a
            // sync device already exists.
            return false;
        }
        #endregion
    }
}
