/*
 * Reads measurement and configuration values from a device through an IModbusConnection, and
 * writes configuration values back to it. A high-level call opens the connection and works out how
 * many registers a parameter spans. It derives that from the parameter's byte size and the
 * register width set for its function code. It then builds and sends a read request, reads and
 * parses the reply into BaseValue items, and closes the connection in a finally block. Measurement
 * reads hand the parsed register list to the requested measurement parameters, choosing by
 * harmonic number, phasor group or first value. The lower-level public methods pass straight
 * through to the connection for callers that drive the build, send, read and parse steps
 * themselves, and they leave Disconnect to the caller.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using TelroLor;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;

using System.Text;
using System.Linq;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Modbus.Models;
using FENROBEX.Modbus.Contracts;
using FENROBEX.Modbus.Connections;

namespace FENROBEX.Modbus
{
    public class ModbusProxy
    {
        /// <summary>
        /// Transport that does the actual connect, request building, sending, reading and parsing;
        /// the proxy adds sizing, sequencing and mapping on top.
        /// </summary>
        private readonly IModbusConnection _modbusConnection;
        /// <summary>
        /// Elapsed time of the last successful GetParametersValues or single-argument SendRequest,
        /// measured with a Stopwatch; starts at zero.
        /// </summary>
        private TimeSpan _lastOperationTime;
        /// <summary>
        /// Handed to ModbusGatewayUtils.ParsePhasorAmplitudeValue when a phasor group parameter is
        /// built from its register values.
        /// </summary>
        private bool _isDegreesForAngleParam;

        /// <summary>
        /// Register widths in bits for function code 4 (input registers) and function code 3
        /// (holding registers); GetNumOfBytesInOneRegister divides them by 8.
        /// </summary>
        private int _numOfBitsInFc4;
        private int _numOfBitsInFc3;

        public ModbusProxy(IModbusConnection modbusConnection, bool isDegreesForAngleParam, int numOfBitsInFc4, int numOfBitsInFc3)
        {
            _modbusConnection = modbusConnection;
            _lastOperationTime = TimeSpan.Zero;
            _isDegreesForAngleParam = isDegreesForAngleParam;
            _numOfBitsInFc3 = numOfBitsInFc3;
            _numOfBitsInFc4 = numOfBitsInFc4;
        }

        public ModbusConnectionTypeEnum ModbusConnectionType 
        { 
            get
            {
                return _modbusConnection.ModbusConnectionType;
            }
        }

        /// <summary>
        /// Static probe that needs no proxy instance and always goes through ModbusTCP, whatever
        /// connection type a proxy was built with.
        /// </summary>
        public static bool CheckConnection(string ip, int port)
        {
            return ModbusTCP.CheckConnection(ip, port);
        }

        private readonly object _requestLocker = new object();
        /// <summary>
        /// Reads every requested address in one connect/disconnect cycle and merges the per-address
        /// results into one dictionary. A parameter listed under two addresses makes Add throw
        /// ArgumentException. That exception propagates after the finally block closes the
        /// connection, so no partial result is returned.
        /// </summary>
        public Dictionary<MeasurementParameterBase, BaseValue> GetParametersValues(Dictionary<ModbusParameter, HashSet<MeasurementParameterBase>> requestedParameters, bool isHighByteFirst, bool isHighWordFirst)
        {
            var sw = new Stopwatch();
            sw.Start();
            var allParamsValues = new Dictionary<MeasurementParameterBase, BaseValue>();
            try
            {
                {
                    // Connects once for the whole loop; GetValue only reconnects when IsConnected
                    // reports false.
                    _modbusConnection.Connect();
                    foreach (var requestedParameter in requestedParameters)
                    {
                        var readingAddress = requestedParameter.Key;
                        var partialDictionary = GetValue(readingAddress, requestedParameter.Value, isHighByteFirst, isHighWordFirst);

                        foreach (var parameterValue in partialDictionary)
                        {
                            allParamsValues.Add(parameterValue.Key, parameterValue.Value);
                        }
                    }
                    // Set only when every address was read; on an exception the previous timing is
                    // kept.
                    _lastOperationTime = sw.Elapsed;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success and on failure, so the connection is closed when this call
                // returns or throws.
                _modbusConnection.Disconnect();
            }
            return allParamsValues;
        }

        /// <summary>
        /// Opens the connection before calling GetConfiguValue, which throws on a closed
        /// connection, and closes it afterwards. Returns null when no values were parsed or when
        /// ConvertConfigValue yields null.
        /// </summary>
        public BaseValue GetConfigurationValue(ModbusParameter configurationModbus, FENROBEXType parameterType, bool isHighByteFirst, bool isHighWordFirst)
        {
            BaseValue configurationValue = null;
            try
            {
                _modbusConnection.Connect();
                configurationValue = GetConfiguValue(configurationModbus, parameterType, isHighByteFirst, isHighWordFirst);
            }
            catch
            {
                throw;
            }
            finally
            {
                _modbusConnection.Disconnect();
            }
            return configurationValue;
        }
        /// <summary>
        /// Encodes value by parameterType through GetValueBytes and writes it at the parameter's
        /// write address within its own connect/disconnect cycle. Any failure is rethrown as a new
        /// Exception with the original as inner exception.
        /// </summary>
        public void SetConfigurationValue(ModbusParameter configurationModbus, BaseValue value, FENROBEXType parameterType)
        {
            try
            {
                _modbusConnection.Connect();
                SetValue(configurationModbus, value, parameterType);
            }
            catch (Exception ex)
            {
                throw new Exception("Fail to get parameters values in modbus tcp", ex);
            }
            finally
            {
                _modbusConnection.Disconnect();
            }
        }
        public byte[] BuidRequestParameters(int startAddress, int numOfRegisters,int functionCode)
        {
            return _modbusConnection.BuildRequest(startAddress, numOfRegisters, functionCode);
        }

        /// <summary>
        /// Parses writeValue as hex and writes the bytes at writeAddress. The connection is left
        /// open, so a following read can run without reconnecting; Disconnect closes it.
        /// </summary>
        public void WriteValueBeforeRead(int writeAddress, string writeValue)
        {
            byte[] writeBytes = ModbusGatewayUtils.ConvertHexToByteArray(writeValue);
            _modbusConnection.Connect();
            _modbusConnection.WriteValue(writeAddress, writeBytes);
        }

        public int CalcResponseBufferSize(int sumNumOfByteForAllParameters)
        {
            return _modbusConnection.CalcResponseBufferSize(sumNumOfByteForAllParameters);
        }

        public byte[] ReadResponse(int resBufferSize, out PQZDateTime currentTime)
        {
            return _modbusConnection.ReadResponse(resBufferSize, out currentTime);
        }

        /// <summary>
        /// Passes the caller's byte and word order, factor and SCADA type to the connection
        /// unchanged; all decoding happens there.
        /// </summary>
        public BaseValue[] ParseResponse(byte[] responseBuffer, int numOfRegistersToRead, int numberOfBytesInOneParamAnswer, FENROBEXType parameterValueType, int functionCode, float factor, bool isHighByteFirst, bool isHighWordFirst, FENROBEXType parameterValueTypeInScada)
        {
            return _modbusConnection.ParseResponse(responseBuffer, numOfRegistersToRead, numberOfBytesInOneParamAnswer, parameterValueType, functionCode, factor, isHighByteFirst, isHighWordFirst, parameterValueTypeInScada);
        }
        /// <summary>
        /// Takes one byte count, type, factor and SCADA type per parameter as arrays and passes
        /// them to the connection unchanged.
        /// </summary>
        public BaseValue[] ParseResponseMultipleParametersType(byte[] responseBuffer, int[] numberOfBytesInOneParamAnswer, FENROBEXType[] parameterValueType, int functionCode, float[] factor, bool isHighByteFirst, bool isHighWordFirst, FENROBEXType[] parameterTypeInScada)
        {
            return _modbusConnection.ParseResponseMultipleParametersTypes(responseBuffer, numberOfBytesInOneParamAnswer, parameterValueType, functionCode, factor, isHighByteFirst, isHighWordFirst, parameterTypeInScada);
        }

        /// <summary>
        /// Calls Connect and sends, but does not disconnect. Leaving the connection open is what
        /// lets GetParameterBaseValues read the reply on the same connection right after this
        /// returns.
        /// </summary>
        public void SendRequest(byte[] request)
        {
            var sw = new Stopwatch();
            sw.Start();

            try
            {
                {
                    _modbusConnection.Connect();
                    _modbusConnection.SendRequest(request);
                    // The timing covers only connect plus send, not the reply.
                    _lastOperationTime = sw.Elapsed;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Sends and receives in one call on the connection, with no Connect, timing or disconnect
        /// here.
        /// </summary>
        public byte[] SendRequest(byte[] request, int responseBufferSize) => _modbusConnection.SendRequest(request, responseBufferSize);

        /// <summary>
        /// One full read cycle. The connection first computes the data length, response buffer size
        /// and bytes per answer for this register count and function code. The request is then
        /// built, sent, and its reply read and parsed. Sizing comes first because the reply is read
        /// using those sizes.
        /// </summary>
        private BaseValue[] GetParameterBaseValues(int startAddress, int numberOfRegistersToRead, int numOfBytesInOneRegister, int functionCode, FENROBEXType parameterValueType, float factor, bool isHighByteFirst, bool isHighWordFirst, FENROBEXType parameterValueTypeInScada)
        {
            BaseValue[] listParamRes;
           
            _modbusConnection.CalcNumOfBytesToReadInResponse(numberOfRegistersToRead, numOfBytesInOneRegister, functionCode, parameterValueType, out int datalength, out int resBufferSize, out int numberOfBytesInOneRegAnswer);
            var request = _modbusConnection.BuildRequest(startAddress, numberOfRegistersToRead, functionCode);
            
            SendRequest(request);

            listParamRes = ReadResponse(resBufferSize, datalength, numberOfBytesInOneRegAnswer, parameterValueType, functionCode, factor, isHighByteFirst, isHighWordFirst, parameterValueTypeInScada);

            return listParamRes;
        }
        /// <summary>
        /// Reads the reply and parses it. On any failure it closes the connection, writes a console
        /// message and rethrows the same exception, so the callers' handlers still see it.
        /// </summary>
        private BaseValue[] ReadResponse(int numOfRegistersToRead, int numberOfBytesInOneParamAnswer, int resBufferSize, FENROBEXType parameterValueType, int functionCode, float factor, bool isHighByteFirst, bool isHighWordFirst, FENROBEXType parameterValueTypeInScada)
        {
            try
            {
                var response = ReadResponse(resBufferSize, out var currentTime);

                return ParseResponse(response, numOfRegistersToRead, numberOfBytesInOneParamAnswer, parameterValueType, functionCode, factor, isHighByteFirst, isHighWordFirst, parameterValueTypeInScada);
            }
            catch
            {
                Disconnect();
                Console.WriteLine("Can't Read ");
                throw;
            }
        }
        
        /// <summary>
        /// Reads the registers for one Modbus address and fans the parsed values out to every
        /// measurement parameter mapped to it. A harmonic parameter takes values[harmonic − 1], so
        /// HarmonicNum 3 takes values[2]. Phasor group parameters are built from the whole list,
        /// and every other parameter takes values[0]. A list too short for an index, or a duplicate
        /// key, is rethrown wrapped with the parameter's description.
        /// </summary>
        private Dictionary<MeasurementParameterBase, BaseValue> GetValue(ModbusParameter modbusParam, HashSet<MeasurementParameterBase> pqzParams, bool isHighByteFirst, bool isHighWordFirst)
        {
            // Reuses the connection opened by GetParametersValues and connects only when it is
            // closed.
            if (!_modbusConnection.IsConnected)
                _modbusConnection.Connect();
            
            var parametersValuesDictionary = new Dictionary<MeasurementParameterBase, BaseValue>();

            // For a flagged parameter, its WriteValue text is parsed as hex and written to
            // WriteAdress before the read. This write sits outside the try, so its errors are not
            // wrapped with the parameter description.
            if (modbusParam.IsNeedToWriteBeforeRead)
            {
                var writeBytes = ModbusGatewayUtils.ConvertHexToByteArray(modbusParam.WriteValue.ToString());
                _modbusConnection.WriteValue(modbusParam.WriteAdress, writeBytes);
            }

            try
            {
                var numberOfRegistersToRead = GetNumberOfRegisters(modbusParam);
                var numOfBytesInOneRegister = GetNumOfBytesInOneRegister(modbusParam.FunctionCode);

                var sw = new Stopwatch();
                sw.Start();
                var values = GetParameterBaseValues(modbusParam.ReadAddress, numberOfRegistersToRead, numOfBytesInOneRegister, modbusParam.FunctionCode, modbusParam.ParameterValueType, modbusParam.Factor, isHighByteFirst, isHighWordFirst, modbusParam.ParameterValueTypeInScada).ToList();
                sw.Stop();

                foreach (var pqzParam in pqzParams)
                {
                    if (pqzParam.IsHarmonicParameter)
                    {
                        if (pqzParam.HarmonicNum.HasValue)
                            parametersValuesDictionary.Add(pqzParam, values[pqzParam.HarmonicNum.Value - 1]);
                        else if (pqzParam.MinimumHarmonicNum.HasValue)
                        {
                            // Bounds are inclusive: a range 2..5 adds four entries using values[1]
                            // to values[4]. MaximumHarmonicNum is read with .Value, so it must be
                            // set whenever MinimumHarmonicNum is.
                            for (int i = pqzParam.MinimumHarmonicNum.Value; i <= pqzParam.MaximumHarmonicNum.Value; i++)
                            {
                                // Each harmonic gets its own clone so every key is distinct; the
                                // range parameter itself is not added to the result.
                                var temp = pqzParam.CloneWithDiffrentHarmonic(i) as MeasurementParameterBase;
                                parametersValuesDictionary.Add(temp, values[i - 1]);
                            }
                        }
                    }
                    else if (pqzParam.GetGroupName() == Group.PHASORAMPANG.ToString())
                    {
                        parametersValuesDictionary.Add(pqzParam, ModbusGatewayUtils.ParsePhasorAmplitudeValue(pqzParam, values, _isDegreesForAngleParam));
                    }
                    else
                    {
                        parametersValuesDictionary.Add(pqzParam, values[0]);
                    }
                }
                
            }
            catch (Exception ex)
            {
                throw new Exception("Fail to get parameter value " + modbusParam.ToString(), ex);
            }
            return parametersValuesDictionary;
        }
        /// <summary>
        /// Same read path as GetValue, but it never connects itself. In the code shown it is called
        /// only from GetConfigurationValue after Connect. The not-connected exception is thrown
        /// before the try, so it is not wrapped.
        /// </summary>
        private BaseValue GetConfiguValue(ModbusParameter modbusParam, FENROBEXType parameterType, bool isHighByteFirst, bool isHighWordFirst)
        {
            if (!_modbusConnection.IsConnected)
                throw new Exception("Modbus connection must be open.");

            try
            {
                var numberOfRegistersToRead = GetNumberOfRegisters(modbusParam);
                var numOfBytesInOneRegister = GetNumOfBytesInOneRegister(modbusParam.FunctionCode);
                var values = GetParameterBaseValues(modbusParam.ReadAddress, numberOfRegistersToRead, numOfBytesInOneRegister, modbusParam.FunctionCode, modbusParam.ParameterValueType, modbusParam.Factor, isHighByteFirst, isHighWordFirst, modbusParam.ParameterValueTypeInScada).ToList();
                if (values is null ||
                    values.Count == 0)
                    return null;

                BaseValue value = ConvertConfigValue(modbusParam, parameterType, values);
                return value;
            }
            catch (Exception ex)
            {
                throw new Exception("Fail to get parameter value " + modbusParam.ToString(), ex);
            }
        }


        /// <summary>
        /// Converts the parsed values according to the register type in the map and the requested
        /// parameterType; value stays null for any combination without a branch below.
        /// </summary>
        private static BaseValue ConvertConfigValue(ModbusParameter modbusParam, FENROBEXType parameterType, List<BaseValue> values)
        {

            BaseValue value = null;
            switch (modbusParam.ParameterValueType)
            {
                case FENROBEXType.STRING:
                    break;

                case FENROBEXType.INT1:
                    break;

                case FENROBEXType.UINT1:
                    break;

                case FENROBEXType.INT2:
                    break;

                case FENROBEXType.UINT2:
                    break;

                case FENROBEXType.INT4:
                    break;

                case FENROBEXType.UINT4:
                    break;

                case FENROBEXType.INT8:
                    break;

                case FENROBEXType.UINT8:
                    break;

                case FENROBEXType.REAL4:
                    {
                        // Uses only the first register value and assumes it holds an
                        // FENROBEXValue<float>.
                        var toatlValue = values.First();

                        // For a REAL4 register requested as REAL8, a parsed 1.5f becomes a
                        // FENROBEXValue<double> of 1.5 tagged REAL8. Any other parameterType
                        // leaves value null.
                        switch (parameterType)
                        {
                            case FENROBEXType.REAL4:
                                value = toatlValue;  //already FENROBEXValue<float>
                                break;
                            case FENROBEXType.REAL8:
                                value = new FENROBEXValue<double>((double)((FENROBEXValue<float>)toatlValue).Value, FENROBEXType.REAL8);
                                break;
                        }                        
                                              
                    }
                    break;

                case FENROBEXType.REAL8:       
                    break;

                case FENROBEXType.PQZTIME:
                    break;

                case FENROBEXType.Bitset:
                    break;

                case FENROBEXType.VINT1:
                    break;

                case FENROBEXType.ListByte:
                    {
                        // Concatenates the byte lists of all parsed values in read order, so [1,2]
                        // and [3,4] give one ListByte value [1,2,3,4].
                        var SumValues = new List<byte>();
                        foreach (var val in values)
                        {
                            var valOfVal = (val as FENROBEXValue<ListValuesContainer<byte>>);
                            SumValues.AddRange(valOfVal.Value.ToList());
                        }
                        var sumRes = new ListValuesContainer<byte>(SumValues);
                        value = new FENROBEXValue<ListValuesContainer<byte>>(sumRes, FENROBEXType.ListByte);
                    }         
                    break;

                case FENROBEXType.ListInt16:
                    break;

                case FENROBEXType.VUINT2:
                    break;

                case FENROBEXType.VINT4:
                    break;

                case FENROBEXType.VUINT4:
                    break;

                case FENROBEXType.VINT8:
                    break;

                case FENROBEXType.ListUInt64:
                    break;

                case FENROBEXType.VREAL4:
                    break;
            }
            return value;
        }
        /// <summary>
        /// The bytes are written exactly as GetValueBytes returns them, without the high-byte or
        /// high-word options that reads take.
        /// </summary>
        private void SetValue(ModbusParameter modbusParam, BaseValue value, FENROBEXType parameterType)
        {
            byte[] element = GetValueBytes(modbusParam, value, parameterType);
            _modbusConnection.WriteValue(modbusParam.WriteAdress, element);
        }
        /// <summary>
        /// Serialises value by parameterType with BitConverter, which uses the platform byte order
        /// (BitConverter.IsLittleEndian). Each cast throws InvalidCastException if value's runtime
        /// type differs, for example an int value passed with UINT4. Types without a branch return
        /// null.
        /// </summary>
        private static byte[] GetValueBytes(ModbusParameter modbusParam, BaseValue value, FENROBEXType parameterType)
        {
            byte[] element = null;
            switch (parameterType)
            {
                case FENROBEXType.INT1:
                    break;

                case FENROBEXType.UINT1:
                    break;

                case FENROBEXType.INT2:
                    break;

                case FENROBEXType.UINT2:
                    break;

                case FENROBEXType.INT4:
                    element = BitConverter.GetBytes(((FENROBEXValue<int>)value).Value);
                    break;
                case FENROBEXType.UINT4:
                    element = BitConverter.GetBytes(((FENROBEXValue<uint>)value).Value);
                    break;
                case FENROBEXType.INT8:
                    element = BitConverter.GetBytes(((FENROBEXValue<long>)value).Value);
                    break;
                case FENROBEXType.UINT8:
                    element = BitConverter.GetBytes(((FENROBEXValue<ulong>)value).Value);
                    break;
                case FENROBEXType.REAL4:
                    element = BitConverter.GetBytes(((FENROBEXValue<float>)value).Value);
                    break;
                case FENROBEXType.REAL8:
                    {
                        var val = ((FENROBEXValue<double>)value).Value;
                        // A double is written at the register's own width. A REAL8 register gets 8
                        // bytes, and a REAL4 register gets the value narrowed to a 4-byte float,
                        // so 0.1 loses precision. Any other register type leaves element null.
                        if (modbusParam.ParameterValueType == FENROBEXType.REAL8)
                            element = BitConverter.GetBytes(val);
                        else if (modbusParam.ParameterValueType == FENROBEXType.REAL4)
                            element = BitConverter.GetBytes((float)val);
                    }
                    break;

                case FENROBEXType.PQZTIME:
                    break;

                case FENROBEXType.Bitset:
                    break;

                case FENROBEXType.VINT1:
                    break;

                case FENROBEXType.ListByte:
                    break;

                case FENROBEXType.ListInt16:
                    break;

                case FENROBEXType.VUINT2:
                    break;

                case FENROBEXType.VINT4:
                    break;

                case FENROBEXType.VUINT4:
                    break;

                case FENROBEXType.VINT8:
                    break;

                case FENROBEXType.ListUInt64:
                    break;

                case FENROBEXType.VREAL4:
                    break;
            }

            return element;
        }

        /// <summary>
        /// Register count is the parameter's value size divided by the register width of its
        /// function code.
        /// </summary>
        public int GetNumberOfRegisters(ModbusParameter modbusParam)
        {
            return GetNumberOfRegisters(modbusParam.ParameterValueSizeInBytes, modbusParam.FunctionCode);
        }

        public int GetNumberOfRegisters(int parameterValueSizeInBytes, int functionCode)
        {
            var numOfBytesInOneRegister = GetNumOfBytesInOneRegister(functionCode);
            // Integer division: a 4-byte value with 16-bit registers (2 bytes) gives 2 registers,
            // and a 3-byte value gives 1 because the remainder is dropped. A configured width
            // under 8 bits makes the divisor 0 and throws DivideByZeroException.
            var numberOfRegisters = parameterValueSizeInBytes / numOfBytesInOneRegister;

            return numberOfRegisters;
        }

        /// <summary>
        /// Accepts only function codes 3 and 4 and throws ArgumentException for any other. The
        /// width comes from the constructor's bit counts, so 16 bits gives 2 bytes, and a count
        /// that is not a multiple of 8 is truncated.
        /// </summary>
        public int GetNumOfBytesInOneRegister(int functionCode)
        {
            int numOfBits = 0;
            switch (functionCode)
            {
                case 3:
                    numOfBits = _numOfBitsInFc3;
                    break;
                case 4:
                    numOfBits = _numOfBitsInFc4;
                    break;
                default:
                    throw new ArgumentException("Not SUpported Function Code");
            }

            var numOfBytesInOneRegister = numOfBits / 8;
            return numOfBytesInOneRegister;
        }

        public void Disconnect()
        {
            // The null check lets the read error path call this to drop a failed connection.
            if (_modbusConnection != null)
                _modbusConnection.Disconnect();
        }
    }
}
