/*
 * Connects measurement and configuration parameters to a Modbus device. Each parameter is looked
 * up in a mapping to find its register definition, and adjacent register spans are grouped into as
 * few read requests as the register cap and allowed address ranges permit. The requests are sent
 * through a proxy under one shared lock, and the answers are parsed back into values. One-off
 * reads run synchronously, while continuous reads use a producer task that polls the device and a
 * consumer task that parses the responses, joined by a bounded dataflow buffer. Parsed values and
 * error statuses are serialized into record containers and passed to the host delegate for every
 * registered component.
 */
using FENROBEX.Data.GatewayUtilities;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.MathProcessor;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Modbus;
using FENROBEX.Modbus.Contracts;
using FENROBEX.Modbus.Enums;
using FENROBEX.Modbus.Models;
using FENROBEX.PQZBinary;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Polly;
using FENROBEX.AddOn.Views;
using TelroLor;
using System.Threading.Tasks.Dataflow;

namespace FENROBEX.ModbusGateway
{
  /// <summary>
  /// Keeps the register layout, byte and word order, and time-zone settings of one device. A single
  /// proxy carries every exchange with that device.
  /// </summary>
  public class ModbusConnection
  {
    private const int MAX_ALLOWED_REGINSTER_IN_REQUEST = 126;
    private const int MAX_NUM_OF_SUPPARATE_HARMONICS_IN_REQUEST = 10;
    /// <summary>
    /// Device type name compared with the mapping's device type in the constructor to switch on the
    /// legacy harmonic layout handled by ParseOneParameterValue and MergeParameters.
    /// </summary>
    private const string BMR_MAP_NAME = "BMR";

    #region members

    /// <summary>
    /// Owns the device link; every read, write and request build below goes through it.
    /// </summary>
    private ModbusProxy _proxy;
    private ModbusMapping _mapping;
    private bool _isDegreesForAngleParam;
    private bool _isHighByteFirst;
    private bool _isHighWordFirst;
    private TimeZoneInfo _timeZoneInfo;
    /// <summary>
    /// Upper bound used by CheckIfMergeOfReuqestIsValid: the sum of existing, new and gap registers
    /// must stay strictly below it.
    /// </summary>
    private int _maxRegistersInRequest;
    private bool _isNeedToChangePFRangeTo2minus2;
    /// <summary>
    /// Allowed address spans as (start, exclusive end) pairs. A gap between two requests may be
    /// read as filler only if these spans cover all of it; an empty list allows any gap.
    /// </summary>
    private List<Tuple<int, int>> _rangesAddresses;
    private bool _isNeedMultFactorForEnergy;
    private string _unitType;
    private bool _isPhasorPhasesAreDiffrentioal;

    /// <summary>
    /// Component ids that receive flashed data and error statuses; each id gets its own record per
    /// message.
    /// </summary>
    private HashSet<Guid> _componentList;
    /// <summary>
    /// Receives serialized record containers; its returned bytes are not used here.
    /// </summary>
    private Func<byte[], byte[]> _HostBinaryRequestDelegate;
    public Action<Guid, Guid, byte[], IOperationStatus, Exception> BinaryCallback;
    public Action<Guid, Guid, string, IOperationStatus, Exception> XmlCallback;
    public Action<Guid, byte[], IOperationStatus, Exception> BinaryBurstCallback;
    public Action<Guid, string, IOperationStatus, Exception> XmlBurstCallback;
    public static Action<List<Guid>, List<Guid>, string, PQZDateTime> AbortCallback;

    /// <summary>
    /// Set to true at declaration. When false, GetParameterValuesMinimumRequests sends the
    /// address-merged runs as they are, without joining them across gaps.
    /// </summary>
    private bool _isAllowToAddGapParamToMergeRequests = true;

    #endregion//members

    #region real time params

    private bool _isGetRealTimeData;
    /// <summary>
    /// Merged requests polled by the real-time loop; the int in each buffered tuple is an index
    /// into this array, so it must not be reordered while polling runs.
    /// </summary>
    private RealTimeRequestInfo[] _requetsInfoRealTime;
    private ConcurrentQueue<Tuple<long, byte[], int>> _responseRealTimeQueue;
    /// <summary>
    /// One power-factor collector per PF parameter for real-time reads; collectors are cleared
    /// whenever a new poll cycle timestamp arrives or after their PF value is emitted.
    /// </summary>
    private Dictionary<MeasurementParameterBase, PowerFactorDataValue> _powerFactorParametersToValuesForRealTime;
    /// <summary>
    /// Maps the active, reactive and PF clone parameters to the PF parameter whose collector they
    /// fill.
    /// </summary>
    private Dictionary<MeasurementParameterBase, MeasurementParameterBase> _activeReaticePFToPFForRealTime;
    /// <summary>
    /// Held as writer while CreateRequestForRealTimeParameters replaces the real-time request array
    /// and collections.
    /// </summary>
    private ReaderWriterLockSlim _realTimeLock;
    private CancellationTokenSource _rtTokenSource;
    private InstantDataSummaryBuilder _realTimeDataSummaryBuilder;
    /// <summary>
    /// Prevents starting a second pair of polling tasks; StopRealTimeData resets it so a later init
    /// starts new ones.
    /// </summary>
    private bool _isInit;
    private bool _isBMRType; //This flag purpose is to parsing harmonic data in legacy map(BMR devices)
    /// <summary>
    /// Serializes device exchanges between one-off reads, configuration reads and writes, and the
    /// real-time polling task, so a write-before-read pair is never split by another thread.
    /// </summary>
    private object _requestResponseLock;
    /// <summary>
    /// Selects how the device timestamp bytes are decoded in GetParameterValuesMinimumRequests.
    /// </summary>
    private TimeParseTypeEnum _timeParseEnum;

    #endregion //real time params

    #region properties

    /// <summary>
    /// Returns a new set, so callers can change it without touching the mapping.
    /// </summary>
    public HashSet<CalculationBase> OptionalCalcBase
    {
      get
      {
        return new HashSet<CalculationBase>(_mapping.OptionalCalcBase);
      }
    }

    /// <summary>
    /// Any connection type other than TCP counts as serial.
    /// </summary>
    public bool IsSerialConnection
    {
      get
      {
        return !(_proxy.ModbusConnectionType == ModbusConnectionTypeEnum.TCP);
      }
    }

    #endregion //properties

    #region constractor

    /// <summary>
    /// The FC4 and FC3 bit counts go only to the proxy. An empty time-zone id leaves device
    /// timestamps unshifted, and a max register count of 0 selects 100. FindSystemTimeZoneById
    /// throws if the id is not a known zone.
    /// </summary>
    public ModbusConnection(IModbusConnection modbusConnection, ModbusMapping map,
      Func<byte[], byte[]> hostBinaryRequestDelegete, bool isDegreesForAngleParam, int numBitsFC4, int numBitsFC3, bool isHighByteFirst, bool isHighWordFirst,
      string timeZoneID, int maxRegistersInRequest, List<Tuple<int, int>> ranges, bool isNeedMultFactorForEnergy, TimeParseTypeEnum timePrase, bool isNeedToChangePFRangeTo2minus2,
      bool isPhasorPhasesAreDiffrentioal)
    {
      _proxy = new ModbusProxy(modbusConnection, isDegreesForAngleParam, numBitsFC4, numBitsFC3);
      _mapping = map;
      _isDegreesForAngleParam = isDegreesForAngleParam;
      _isHighByteFirst = isHighByteFirst;
      _isHighWordFirst = isHighWordFirst;
      _responseRealTimeQueue = new ConcurrentQueue<Tuple<long, byte[], int>>();
      _powerFactorParametersToValuesForRealTime = new Dictionary<MeasurementParameterBase, PowerFactorDataValue>();
      _activeReaticePFToPFForRealTime = new Dictionary<MeasurementParameterBase, MeasurementParameterBase>();
      _realTimeDataSummaryBuilder = new InstantDataSummaryBuilder();
      _realTimeLock = new ReaderWriterLockSlim();

      _HostBinaryRequestDelegate = hostBinaryRequestDelegete;
      _componentList = new HashSet<Guid>();
      _requestResponseLock = new object();
      _unitType = map._deviceType;
      _timeParseEnum = timePrase;
      // Turns on the legacy harmonic handling when the mapping's device type is "BMR".
      _isBMRType = map._deviceType == BMR_MAP_NAME ? true : false;
      if (!timeZoneID.Equals(""))
      {
        _timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(timeZoneID);
      }
      else
      {
        _timeZoneInfo = null;
      }
      // Zero is treated as not configured and replaced by a cap of 100 registers per request.
      if (maxRegistersInRequest == 0)
      {
        _maxRegistersInRequest = 100;
      }
      else
      {
        _maxRegistersInRequest = maxRegistersInRequest;
      }
      _rangesAddresses = ranges;
      _isNeedMultFactorForEnergy = isNeedMultFactorForEnergy;
      _isNeedToChangePFRangeTo2minus2 = isNeedToChangePFRangeTo2minus2;
      _isPhasorPhasesAreDiffrentioal = isPhasorPhasesAreDiffrentioal;
    }

    #endregion //constractor 

    #region connection

    /// <summary>
    /// Valiedates the connection.
    /// </summary>
    /// <param name="connection">The connection.</param>
    /// <returns></returns>
    public static bool ValidateConnection(IModbusConnection connection)
    {
      return connection.ValidateConnection();
    }

    /// <summary>
    /// Closes the connection.
    /// </summary>
    public void CloseConnection()
    {
      // Disconnects and clears the flag, but does not cancel the real-time token; StopRealTimeData
      // does that.
      if (_proxy != null)
      {
        _proxy.Disconnect();
      }
      _isGetRealTimeData = false;

    }

    /// <summary>
    /// Adds the component.
    /// </summary>
    /// <param name="compID">The comp identifier.</param>
    public void AddComponent(Guid compID)
    {
      // Set semantics make repeated ids harmless; each distinct id later gets its own record.
      _componentList.Add(compID);
    }

    #endregion//connection

    #region configuration

    /// <summary>
    /// Gets the parameters values.
    /// </summary>
    /// <param name="parameters">The parameters.</param>
    /// <returns></returns>
    public Dictionary<MeasurementParameterBase, BaseValue> GetParametersValues(IEnumerable<MeasurementParameterBase> parameters)
    {
      // Parameters that resolve to the same mapping entry are collected under one key so the proxy
      // reads that entry once; parameters with no mapping are left out without error.
      Dictionary<ModbusParameter, HashSet<MeasurementParameterBase>> modbusAndFENROBEXParams = new Dictionary<ModbusParameter, HashSet<MeasurementParameterBase>>();
      Dictionary<MeasurementParameterBase, BaseValue> response;
      foreach (MeasurementParameterBase param in parameters)
      {
        GetModbusParameterFromMapping(ref modbusAndFENROBEXParams, param);
      }
      // The whole batch is read under the shared lock so real-time polling cannot interleave with
      // it.
      lock (_requestResponseLock)
      {
        response = _proxy.GetParametersValues(modbusAndFENROBEXParams, _isHighByteFirst, _isHighWordFirst);
      }
      return response;
    }

    /// <summary>
    /// Gets the parameters values.
    /// </summary>
    /// <param name="parameters">The parameters.</param>
    /// <returns></returns>
    public Dictionary<MeasurementParameterBase, BaseValue> GetParameterValuesMinimumRequests(IEnumerable<MeasurementParameterBase> parameters, bool isNeedTimeStamp,
      out long? timestamp)
    {
      // Stays null unless a timestamp is asked for, and also stays null when the device time
      // configuration is not returned.
      timestamp = null;
      Dictionary<MeasurementParameterBase, BaseValue> paramtersToValues = new Dictionary<MeasurementParameterBase, BaseValue>();
      Dictionary<ModbusParameter, HashSet<MeasurementParameterBase>> pqzParamAndModbus =
         new Dictionary<ModbusParameter, HashSet<MeasurementParameterBase>>();
      bool isEnergyParamExist = false;
      // A factor of 1 leaves energy values unchanged unless the device factor is read below.
      float multiplyData = 1f;
      Dictionary<MeasurementParameterBase, PowerFactorDataValue> powerFactorParametersToValues = new Dictionary<MeasurementParameterBase, PowerFactorDataValue>();
      Dictionary<MeasurementParameterBase, MeasurementParameterBase> activeReaticePFToPF = new Dictionary<MeasurementParameterBase, MeasurementParameterBase>();
      foreach (MeasurementParameterBase param in parameters)
      {
        GetModbusParameterFromMapping(ref pqzParamAndModbus, param);
        if (IsGroupTypeUtil.IsEnergyParameter(param))
        {
          isEnergyParamExist = true;
        }
        else if (IsGroupTypeUtil.IsPowerFactorParameter(param) && _isNeedToChangePFRangeTo2minus2)//pf case
        {
          StandardMeasurementParameter activeParam;
          StandardMeasurementParameter reaticeParam;
          bool isImpedFactor;
          PowerFactorDataValue.InitActiveAndReactiveParamsForPFCase(param as StandardMeasurementParameter, out activeParam, out reaticeParam, out isImpedFactor);
          GetModbusParameterFromMapping(ref pqzParamAndModbus, activeParam);
          GetModbusParameterFromMapping(ref pqzParamAndModbus, reaticeParam);
          powerFactorParametersToValues[param] = new PowerFactorDataValue(isImpedFactor);
          activeReaticePFToPF[activeParam] = param;
          activeReaticePFToPF[reaticeParam] = param;
          activeReaticePFToPF[param] = param;
        }
      }

      //get muliply factor when there is energy param
      if (isEnergyParamExist && _isNeedMultFactorForEnergy)
      {
        // Reads the unit factor before the request lock is taken; GetConfigurationsValues takes
        // that lock itself for each configuration.
        ConfigurationParameterBase configMultiplyFactor = new StandardConfiguration(StandardConfigurationEnum.MDD_UNIT_FACTOR, FENROBEXType.REAL4);
        List<ConfigurationParameterBase> currrentParam = new List<ConfigurationParameterBase> { configMultiplyFactor };
        ConfigurationParameterAndValueContainer resultByConfig = GetConfigurationsValues(currrentParam);
        multiplyData = resultByConfig.GetConfigurationValue<float>(configMultiplyFactor);
      }

      // First pass: MergeParameters turns each mapped span [ReadAddress, end) into contiguous
      // runs. For example, spans 100–102 and 102–104 with the same function code become one run
      // 100–104.
      List<RealTimeRequestInfo> unoinAddressesOfRequest = new List<RealTimeRequestInfo>();
      //merge adderess to unoined map
      foreach (KeyValuePair<ModbusParameter, HashSet<MeasurementParameterBase>> pair in pqzParamAndModbus)
      {
        int endAddress = GetEndAddres(pair.Key);

        foreach (MeasurementParameterBase param in pair.Value)
        {
          MergeParameters(param, pair.Key, endAddress, ref unoinAddressesOfRequest);
        }
      }


      // Second pass: MergeRequests joins runs separated by gaps, reading the gap registers as
      // filler, when the function code matches, the cap allows it and the gap lies inside the
      // allowed ranges.
      List<RealTimeRequestInfo> mergedRequests = new List<RealTimeRequestInfo>();
      if (_isAllowToAddGapParamToMergeRequests)
      {
        for (int index = 0; index < unoinAddressesOfRequest.Count; index++)
        {
          MergeRequests(unoinAddressesOfRequest[index], ref mergedRequests);
        }
      }
      else
      {
        mergedRequests = unoinAddressesOfRequest;
      }


      // Finalizes each request. Registers to read are the total value bytes divided by the bytes
      // in one register; for example, 3 values of 4 bytes with 2 bytes per register gives 12 bytes
      // and 6 registers.
      foreach (RealTimeRequestInfo merge in mergedRequests)
      {
        byte[] requestBytes = _proxy.BuidRequestParameters((int)merge.StartTime, merge.NumOfRegisters, merge.FunctionCode);
        merge.RequestBytes = requestBytes;
        int sumOflengthInBytesForAllParameters = merge.SumNumOfValueBytesForAllParameters;
        int responseBuffetSize = _proxy.CalcResponseBufferSize(sumOflengthInBytesForAllParameters);
        merge.ResponseBufferSize = responseBuffetSize;
        int numOfBytesInRegister = _proxy.GetNumOfBytesInOneRegister(merge.FunctionCode);
        merge.NumberOfRegistersToReadInResponse = merge.SumNumOfValueBytesForAllParameters / numOfBytesInRegister;
        merge.InitFinalCollections();
      }

      // All requests of this call run under one lock hold, so each write-before-read stays
      // directly in front of its read.
      lock (_requestResponseLock)
      {
        for (int index = 0; index < mergedRequests.Count; index++)
        {
          RealTimeRequestInfo mergedInfo = mergedRequests[index];
          if (mergedInfo.IsWriteBeforeRead)
          {
            _proxy.WriteValueBeforeRead(mergedInfo.WriteAddress, mergedInfo.WriteValue);
          }
          // The parsed array holds one value per sorted parameter entry, filler entries included;
          // ParseResponseValues walks it by the same index.
          byte[] response = _proxy.SendRequest(mergedInfo.RequestBytes, mergedInfo.ResponseBufferSize);
          BaseValue[] responseAfterParsing = _proxy.ParseResponseMultipleParametersType(response, mergedInfo.NumberOfBytesInOneParamAnswer, mergedInfo.TypeForParameter,
            mergedInfo.FunctionCode, mergedInfo.Factor, _isHighByteFirst, _isHighWordFirst, mergedInfo.ParameterTypeInScada);

          ParseResponseValues(paramtersToValues, mergedInfo, responseAfterParsing, multiplyData, powerFactorParametersToValues, activeReaticePFToPF);
        }

        // PF values are computed only after every request is parsed, because the active and
        // reactive inputs may arrive in different requests.
        foreach (KeyValuePair<MeasurementParameterBase, PowerFactorDataValue> pair in
          powerFactorParametersToValues)
        {
          float calcPfValue = pair.Value.GetPFValue2Minos2();
          paramtersToValues[pair.Key] = new FENROBEXValue<float>(calcPfValue, FENROBEXType.REAL4);
        }
      }

      if (isNeedTimeStamp)
      {
        // Any failure while reading or decoding the device time falls to the catch below and uses
        // the host's current UTC time.
        try
        {
          PQZDateTime timestampNow = PQZDateTime.UtcNowTelroLor;
          long timestampNowInTicks = timestampNow.TicksTelroLor; ;
          switch (_timeParseEnum)
          {
            // Reads the TIME_STAMP configuration as a byte list. The sub-second field is built
            // from bytes 1 and 0, which on a little-endian host makes byte 0 the high byte.
            // Seconds come from byte 3, minutes from byte 2, hours from byte 5 and day from byte
            // 4.
            case TimeParseTypeEnum.OptimStandard:
              {
                StandardConfiguration sc;
                ConfigurationParameterAndValueContainer cpavc;
                GetTimeConfigVal(out sc, out cpavc);
                ListValuesContainer<byte> bytesForTimeStampInLong = null;
                if (cpavc.TryGetConfigurationValue(sc, out bytesForTimeStampInLong))
                {
                  byte[] byteArray = bytesForTimeStampInLong.ToArray();
                  ushort mSecondsFromSecond = BitConverter.ToUInt16(new byte[2] { byteArray[1], byteArray[0] }, 0);
                  int secondsFromMinute = byteArray[3];
                  int minutesFromHour = byteArray[2];
                  int hoursFromDay = byteArray[5];
                  int dayFromMonth = byteArray[4];
                  int monthFromYear = byteArray[7];
                  int year = (byteArray[6] << 8) + byteArray[7];
                  // Only the remainder below 1000 goes to the constructor as milliseconds; for
                  // example 1250 gives 1 here and 250 below.
                  int mSecondsFromSeconds = (int)mSecondsFromSecond / 1000;
                  int secondFromMillis = (int)mSecondsFromSecond - (mSecondsFromSeconds * 1000);

                  PQZDateTime dateTime = new PQZDateTime(year, monthFromYear, dayFromMonth, hoursFromDay, minutesFromHour, secondsFromMinute, secondFromMillis);
                  timestamp = dateTime.TicksTelroLor;

                  //get timezone offset and reduce from timestamp
                  if (_timeZoneInfo != null)
                  {
                    TimeSpan timeZoneOffset = _timeZoneInfo.GetUtcOffset(new DateTime(dateTime.TicksDateTimeFormat));
                    timestamp -= PQZTimeSpan.FromDateTimeTicks(timeZoneOffset.Ticks).TicksTelroLor;
                  }
                }
              }
              break;
            // Reverse layout: day is byte 0, month byte 1, year byte 2 plus 2000, hours byte 3,
            // minutes byte 4 and seconds byte 5. Bytes 6 and 7 are the milliseconds, and byte 7 is
            // the high byte on a little-endian host.
            case TimeParseTypeEnum.OptimStandardReverse:
              {
                StandardConfiguration sc;
                ConfigurationParameterAndValueContainer cpavc;
                GetTimeConfigVal(out sc, out cpavc);
                ListValuesContainer<byte> vals = null;
                if (cpavc.TryGetConfigurationValue(sc, out vals))
                {
                  byte[] byteArray = vals.ToArray();
                  ushort mSecondsFromSeconds = BitConverter.ToUInt16(new byte[2] { byteArray[6], byteArray[7] }, 0);
                  int secondsFromMinute = byteArray[5];
                  int minutesFromHour = byteArray[4];
                  int hoursFromDay = byteArray[3];
                  int dayFromMonth = byteArray[0];
                  int monthFromYear = byteArray[1];
                  int year = byteArray[2] + 2000;

                  PQZDateTime dateTime = new PQZDateTime(year, monthFromYear, dayFromMonth, hoursFromDay, minutesFromHour, secondsFromMinute, mSecondsFromSeconds);
                  timestamp = dateTime.TicksTelroLor;

                  //get timezone offset and reduce from timestamp
                  if (_timeZoneInfo != null)
                  {
                    TimeSpan timeZoneOffset = _timeZoneInfo.GetUtcOffset(new DateTime(dateTime.TicksDateTimeFormat));
                    timestamp -= PQZTimeSpan.FromDateTimeTicks(timeZoneOffset.Ticks).TicksTelroLor;
                  }
                }
              }
              break;
            // No device time decoding: the timestamp is the host UTC time taken when the switch
            // began.
            case TimeParseTypeEnum.None:
              timestamp = timestampNowInTicks;
              break;
            default:
              timestamp = timestampNowInTicks;
              break;
          }
        }
        catch (Exception)
        {
          PQZDateTime timestampNow = PQZDateTime.UtcNowTelroLor;
          timestamp = timestampNow.TicksTelroLor;
        }

      }

      return paramtersToValues;
    }

    /// <summary>
    /// Builds a TIME_STAMP configuration of byte-list type and reads it. The configuration object
    /// is passed out because it is the key needed to fetch the value from the container.
    /// </summary>
    private void GetTimeConfigVal(out StandardConfiguration timeConfig, out ConfigurationParameterAndValueContainer container)
    {
      List<ConfigurationParameterBase> configs = new List<ConfigurationParameterBase>();
      timeConfig = new StandardConfiguration(StandardConfigurationEnum.TIME_STAMP, FENROBEXType.ListByte);
      configs.Add(timeConfig);
      container = GetConfigurationsValues(configs);
    }


    /// <summary>
    /// Gets the parameter address.
    /// </summary>
    /// <param name="modbusAndPQZParams">The modbus and pqz parameters.</param>
    /// <param name="param">The parameter.</param>
    /// <returns></returns>
    public bool GetModbusParameterFromMapping(ref Dictionary<ModbusParameter, HashSet<MeasurementParameterBase>> modbusAndPQZParams, MeasurementParameterBase param)
    {
      ModbusParameter modbusParam;
      if (GetModbusParameterFromMapping(param, out modbusParam))
      {
        HashSet<MeasurementParameterBase> paramsPQZ;
        if (!modbusAndPQZParams.TryGetValue(modbusParam, out paramsPQZ))
        {
          paramsPQZ = new HashSet<MeasurementParameterBase>();
          modbusAndPQZParams.Add(modbusParam, paramsPQZ);
        }
        paramsPQZ.Add(param);
        return true;
      }

      return false;
    }



    /// <summary>
    /// Gets the modbus parameter from mapping.
    /// </summary>
    /// <param name="parameter">The parameter.</param>
    /// <param name="modbusParam">The modbus parameter.</param>
    /// <returns></returns>
    public bool GetModbusParameterFromMapping(MeasurementParameterBase parameter, out ModbusParameter modbusParam)
    {
      string code = parameter.BuidCodeFromParameter();
      if (!_mapping.TryGetValue(code, out modbusParam))
      {
        if (parameter is StandardMeasurementParameter && ((StandardMeasurementParameter)parameter).IsHarmonicParameter)
        {
          code = (parameter.CloneWithDiffrentHarmonic(-1) as MeasurementParameterBase).BuidCodeFromParameter();
          return _mapping.TryGetValue(code, out modbusParam);
        }

        return false;
      }

      return true;
    }

    /// <summary>
    /// Gets the configurations values.
    /// </summary>
    /// <param name="configurations">The configurations.</param>
    /// <returns></returns>
    public ConfigurationParameterAndValueContainer GetConfigurationsValues(IEnumerable<ConfigurationParameterBase> configurations)
    {
      ConfigurationParameterAndValueContainer response = new ConfigurationParameterAndValueContainer();
      foreach (ConfigurationParameterBase conf in configurations)
      {
        ModbusParameter modbusParam;
        if (_mapping.TryGetValue(conf.ToString(), out modbusParam))
        {
          BaseValue val;
          // Single read per configuration under the shared lock.
          lock (_requestResponseLock)
          {
            val = _proxy.GetConfigurationValue(modbusParam, conf.ParameterType, _isHighByteFirst, _isHighWordFirst);
          }
          if (val != null)
          {
            response.Add(conf, val);
          }
        }
      }
      return response;
    }

    /// <summary>
    /// Sets the configurations values.
    /// </summary>
    /// <param name="configurations">The configurations.</param>
    /// <returns></returns>
    public ConfigurationParameterAndValueContainer SetConfigurationsValues(ConfigurationParameterAndValueContainer configurations)
    {
      ConfigurationParameterAndValueContainer response = new ConfigurationParameterAndValueContainer();
      foreach (ConfigurationParameterAndValue conf in configurations.GetAllConfigurationsParameterAndValues())
      {
        ModbusParameter modbusParam;
        if (_mapping.TryGetValue(conf.ConfigurationParameter.ToString(), out modbusParam))
        {
          try
          {
            lock (_requestResponseLock)
            {
              _proxy.SetConfigurationValue(modbusParam, conf.ConfigurationValue, conf.ConfigurationParameter.ParameterType);
            }
            response.Add(conf);
          }
          catch
          {
          }
        }
      }
      return response;
    }

    #endregion //configuration


    /// <summary>
    /// Merge parameter into unoin requests addresses
    /// </summary>
    /// <param name="param"></param>
    /// <param name="newParam"></param>
    /// <param name="endAddress"></param>
    /// <param name="unionAddressList"></param>
    private void MergeParameters(MeasurementParameterBase param, ModbusParameter newParam, int endAddress, ref List<RealTimeRequestInfo> unionAddressList)
    {
      int numOfRegisters = _proxy.GetNumberOfRegisters(newParam);
      int index = 0;
      // If the span ends before the first run starts, the scan is skipped and a new run is made.
      // For example, a first run at 100 and a span 90–95 gives a new run 90–95.
      if (unionAddressList.Count != 0 && endAddress >= unionAddressList[index].StartTime)
      {
        while (index < unionAddressList.Count)
        {
          //equal new param end address to old param first address
          if (endAddress == unionAddressList[index].StartTime)
          {
            if (CheckIfMergeOfReuqestIsValid(newParam.FunctionCode, numOfRegisters, unionAddressList, index, 0))
            {
              unionAddressList[index].AddParam(newParam.ReadAddress, param, numOfRegisters, newParam.ParameterValueType, newParam.ParameterValueSizeInBytes,
                newParam.Factor, newParam.ParameterValueTypeInScada);
              unionAddressList[index].StartTime = newParam.ReadAddress;
              unionAddressList.Sort();
            }
            else
            {
              // Merging is refused when the function code differs, the cap would be reached, or
              // the run needs a write before its read; the span then becomes a run of its own.
              RealTimeRequestInfo merge = new RealTimeRequestInfo(newParam.ReadAddress, endAddress, param, newParam.ParameterValueType, numOfRegisters,
              newParam.FunctionCode, newParam.ParameterValueSizeInBytes, newParam.Factor, newParam.IsNeedToWriteBeforeRead, newParam.WriteAdress, newParam.WriteValue,
              newParam.ParameterValueTypeInScada);
              unionAddressList.Add(merge);
              unionAddressList.Sort();
            }
            return;
          }
          //equal  new param start address to and old param end address
          else if (unionAddressList[index].EndTime == newParam.ReadAddress)
          {
            if (CheckIfMergeOfReuqestIsValid(newParam.FunctionCode, numOfRegisters, unionAddressList, index, 0))
            {
              unionAddressList[index].AddParam(newParam.ReadAddress, param, numOfRegisters, newParam.ParameterValueType, newParam.ParameterValueSizeInBytes,
                newParam.Factor, newParam.ParameterValueTypeInScada);
              unionAddressList[index].EndTime = endAddress;
              // The fusion check passes the next run's function code and register count against
              // the current run, so both runs are tested against the cap together.
              if (index + 1 < unionAddressList.Count && unionAddressList[index].EndTime == unionAddressList[index + 1].StartTime && !unionAddressList[index + 1].IsWriteBeforeRead &&
                CheckIfMergeOfReuqestIsValid(unionAddressList[index + 1].FunctionCode, unionAddressList[index + 1].NumOfRegisters, unionAddressList, index, 0))
              {
                foreach (ParamRequest param1 in unionAddressList[index + 1].SortedParamters)
                {
                  unionAddressList[index].AddParam(param1);
                }
                unionAddressList[index].EndTime = unionAddressList[index + 1].EndTime;
                unionAddressList.RemoveAt(index + 1);
              }

              unionAddressList.Sort();
            }
            else if (index + 1 < unionAddressList.Count && endAddress == unionAddressList[index + 1].StartTime && CheckIfMergeOfReuqestIsValid(newParam.FunctionCode,
              numOfRegisters, unionAddressList, index + 1, 0))
            {
              unionAddressList[index + 1].AddParam(newParam.ReadAddress, param, numOfRegisters, newParam.ParameterValueType, newParam.ParameterValueSizeInBytes,
                newParam.Factor, newParam.ParameterValueTypeInScada);
              unionAddressList[index + 1].StartTime = newParam.ReadAddress;
              unionAddressList.Sort();
            }
            else
            {
              RealTimeRequestInfo merge = new RealTimeRequestInfo(newParam.ReadAddress, endAddress, param, newParam.ParameterValueType, numOfRegisters, newParam.FunctionCode,
                newParam.ParameterValueSizeInBytes, newParam.Factor, newParam.IsNeedToWriteBeforeRead, newParam.WriteAdress, newParam.WriteValue,
                newParam.ParameterValueTypeInScada);
              unionAddressList.Add(merge);
              unionAddressList.Sort();
            }
            return;
          }
          //new param is between old param address to old param end address
          else if (newParam.ReadAddress >= unionAddressList[index].StartTime && endAddress <= unionAddressList[index].EndTime)
          {
            if (param.GetGroupName().Equals(Group.Phasors.ToString()))
            {
              unionAddressList[index].AddParamInSameAddressRange(newParam.ReadAddress, param);
            }
            else if (param.IsHarmonicParameter)
            {
              ParamRequest pr = unionAddressList[index].SortedParamters.Find(m => m.StartAddress == newParam.ReadAddress);
              if (_isBMRType)
              {
                // A contained BMR harmonic with no entry at its address leaves the loop and gets a
                // new run below.
                if (pr == null)
                {
                  break;
                }
                NetworkFeederMeasurementParameter newParamSMP = param as NetworkFeederMeasurementParameter;
                NetworkFeederMeasurementParameter oldParamSP = pr.Parameters.First() as NetworkFeederMeasurementParameter;
                if (newParamSMP != null && oldParamSP != null)
                {
                  // For BMR devices, a harmonic shares an entry only when group, calculation base,
                  // sync interval, quantity, feeder and network all match the entry's first
                  // parameter.
                  if (newParamSMP.Group == oldParamSP.Group && newParamSMP.CalcultionBase == oldParamSP.CalcultionBase &&
                    newParamSMP.SyncInterval.Equals(oldParamSP.SyncInterval) && newParamSMP.Quantity == oldParamSP.Quantity &&
                    newParamSMP.FeederNumber == oldParamSP.FeederNumber && newParamSMP.NetworkNumber == oldParamSP.NetworkNumber)
                  {
                    unionAddressList[index].AddParamInSameAddressRange(newParam.ReadAddress, param);
                  }
                }
              }
              else if (pr != null && param.BuidCodeWithoutHarmonicFromParameter().Equals(pr.Parameters.First().BuidCodeWithoutHarmonicFromParameter()))
              {
                unionAddressList[index].AddParamInSameAddressRange(newParam.ReadAddress, param);
              }
              else
              {
                break;
              }
            }
            return;
          }
          else
          {
            index++;
          }
        }
      }
      // Reached when no run touches or contains the span, or after a break out of the contained
      // case.
      RealTimeRequestInfo newMerge = new RealTimeRequestInfo(newParam.ReadAddress, endAddress, param, newParam.ParameterValueType, numOfRegisters, newParam.FunctionCode,
        newParam.ParameterValueSizeInBytes, newParam.Factor, newParam.IsNeedToWriteBeforeRead, newParam.WriteAdress, newParam.WriteValue,
        newParam.ParameterValueTypeInScada);
      unionAddressList.Add(newMerge);
      unionAddressList.Sort();
    }

    /// <summary>
    /// Places one run into the sorted merged list. It covers four cases: the run lies before the
    /// first request, after the last one, between two requests, or inside an existing request.
    /// Joining across a gap adds filler registers; when joining fails, the run is added on its own
    /// and the list is re-sorted.
    /// </summary>
    private void MergeRequests(RealTimeRequestInfo requetsInfo, ref List<RealTimeRequestInfo> mergedRequests)
    {
      long newReuqestEndAddress = requetsInfo.EndTime;
      if (mergedRequests.Count == 0)
      {
        mergedRequests.Add(requetsInfo);
        return;
      }
      for (int i = 0; i < mergedRequests.Count; i++)
      {
        //the new request ends before the union request list
        if (i == 0 && newReuqestEndAddress <= mergedRequests[i].StartTime)
        {
          long startGap = newReuqestEndAddress;
          int numOfGapRegisters = (int)(mergedRequests[i].StartTime - startGap);
          bool isSuccessToMerge = MergeTheRequestBeforeExistingRequest(requetsInfo, mergedRequests, i, startGap, numOfGapRegisters);
          if (!isSuccessToMerge)
          {
            mergedRequests.Add(requetsInfo);
            mergedRequests.Sort();
          }
          return;
        }
        //the  new request start after the union request list
        else if (i == mergedRequests.Count - 1)
        {
          // When the merge succeeds, the method exits through the return after this if block
          // without adding the run again.
          if (mergedRequests[i].EndTime <= requetsInfo.StartTime)
          {
            long startGap = mergedRequests[i].EndTime;
            int numOfGapRegisters = (int)(requetsInfo.StartTime - startGap);
            bool isSuccessToMerge = MergeTheRequestAfterExistingRequest(requetsInfo, mergedRequests, newReuqestEndAddress, i, startGap, numOfGapRegisters);
            if (!isSuccessToMerge)
            {
              mergedRequests.Add(requetsInfo);
              mergedRequests.Sort();
              return;
            }
          }
          //write before read request
          else if (requetsInfo.IsWriteBeforeRead && requetsInfo.StartTime >= mergedRequests[i].StartTime && newReuqestEndAddress <= mergedRequests[i].EndTime)
          {
            mergedRequests.Add(requetsInfo);
          }

          return;
        }
        //the request is inner between two requests
        else if (mergedRequests[i].EndTime <= requetsInfo.StartTime && requetsInfo.EndTime <= mergedRequests[i + 1].StartTime)
        {
          Tuple<int, bool> firstChoiceIndexAndIsTimeBefore;
          Tuple<int, bool> secondChoiceIndexAndIsTimeBefore;
          CheckWhichRequestToMerge(requetsInfo, mergedRequests, i, out firstChoiceIndexAndIsTimeBefore, out secondChoiceIndexAndIsTimeBefore);

          // A second choice of -1 means only one neighbour was found worth trying.
          if (secondChoiceIndexAndIsTimeBefore.Item1 == -1)
          {
            bool isSuccessToMerge = MergeRequest(requetsInfo, mergedRequests, newReuqestEndAddress, i, firstChoiceIndexAndIsTimeBefore);
            if (!isSuccessToMerge)
            {
              mergedRequests.Add(requetsInfo);
              mergedRequests.Sort();
              return;
            }
          }
          else
          {
            bool isSuccessToMerge = MergeRequest(requetsInfo, mergedRequests, newReuqestEndAddress, i, firstChoiceIndexAndIsTimeBefore);
            if (!isSuccessToMerge)
            {
              isSuccessToMerge = MergeRequest(requetsInfo, mergedRequests, newReuqestEndAddress, i, secondChoiceIndexAndIsTimeBefore);
              if (!isSuccessToMerge)
              {
                mergedRequests.Add(requetsInfo);
                mergedRequests.Sort();
              }
            }
          }
          return;
        }
        //the request allready inclued in the union list
        else if (requetsInfo.StartTime >= mergedRequests[i].StartTime && newReuqestEndAddress <= mergedRequests[i].EndTime)
        {
          if (requetsInfo.IsWriteBeforeRead)
          {
            mergedRequests.Add(requetsInfo);
          }
          return;
        }
      }
    }

    /// <summary>
    /// When Item2 is true, the run is appended after the candidate, and the gap runs from the
    /// candidate's end to the run's start. Otherwise it is prepended, and the gap runs from the
    /// run's end to the candidate's start. Every true tuple built by CheckWhichRequestToMerge has
    /// Item1 equal to unionListIndex.
    /// </summary>
    private bool MergeRequest(RealTimeRequestInfo requetsInfo, List<RealTimeRequestInfo> mergedRequests, long endAddress, int unionListIndex,
      Tuple<int, bool> choiseIndexToMergeAndIsTimeAfterRequest)
    {
      if (choiseIndexToMergeAndIsTimeAfterRequest.Item2)
      {
        long startGap = mergedRequests[choiseIndexToMergeAndIsTimeAfterRequest.Item1].EndTime;
        int numOfGapRegisters = (int)(requetsInfo.StartTime - startGap);
        return MergeTheRequestAfterExistingRequest(requetsInfo, mergedRequests, endAddress, unionListIndex, startGap, numOfGapRegisters);
      }
      else
      {
        long startGap = requetsInfo.EndTime;
        int numOfGapRegisters = (int)(mergedRequests[choiseIndexToMergeAndIsTimeAfterRequest.Item1].StartTime - startGap);
        return MergeTheRequestBeforeExistingRequest(requetsInfo, mergedRequests, choiseIndexToMergeAndIsTimeAfterRequest.Item1, startGap, numOfGapRegisters);
      }
    }

    /// <summary>
    /// Prepends the run to an existing request. The gap is checked against the allowed ranges and
    /// the combined size against the cap; the parameters are moved over, and the start is lowered.
    /// </summary>
    private bool MergeTheRequestBeforeExistingRequest(RealTimeRequestInfo requetsInfo, List<RealTimeRequestInfo> mergedRequests, int unionListIndex, long startGap, int numOfGapRegisters)
    {
      if (!CheckGapWithValidAddressRanges(startGap, numOfGapRegisters))
      {
        return false;
      }
      if (CheckIfMergeOfReuqestIsValid(requetsInfo.FunctionCode, requetsInfo.NumOfRegisters, mergedRequests, unionListIndex, numOfGapRegisters))
      {
        for (int j = 0; j < requetsInfo.SortedParamters.Count; j++)
        {
          mergedRequests[unionListIndex].AddParam(requetsInfo.SortedParamters[j]);
        }
        mergedRequests[unionListIndex].StartTime = requetsInfo.StartTime;
        // The gap is filled by a NoValue dummy parameter so the response layout still lines up;
        // parsing skips NoValue entries. For example, 10 gap registers at 2 bytes each add 20
        // bytes.
        if (numOfGapRegisters > 0)
        {
          MeasurementParameterBase dummyparam = new ChannelMeasurementParameter(1, Group.None, new SyncInterval(IntervalSynchronized.ISN), CalculationBase.SkipInterval,
            QuantityEnum.FirstOrder, AvgCalculationType.AvgOfAvg, null);
          int numOfBytesToCompleteRequest = _proxy.GetNumOfBytesInOneRegister(requetsInfo.FunctionCode) * numOfGapRegisters;
          mergedRequests[unionListIndex].AddParam((int)startGap, dummyparam, numOfGapRegisters, FENROBEXType.NoValue, numOfBytesToCompleteRequest, 1, FENROBEXType.NoValue);
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Adds up how much of the gap [startGap, startGap + n) overlaps each allowed span [Item1,
    /// Item2), and accepts the gap only when the overlap equals n. For example, spans (0,100) and
    /// (200,300) with gap 95–105 give 5 ≠ 10, so the gap is rejected. A gap of 0 registers passes.
    /// </summary>
    private bool CheckGapWithValidAddressRanges(long startGap, int numOfGapRegisters)
    {
      if (_rangesAddresses.Count == 0)
      {
        return true;
      }

      long gabEndAddress = startGap + numOfGapRegisters;
      long numOfValidGapRegisters = 0;

      foreach (Tuple<int, int> addresses in _rangesAddresses)
      {
        if (startGap < addresses.Item2 && gabEndAddress > addresses.Item1)
        {
          long start = startGap;
          if (startGap < addresses.Item1)
          {
            start = addresses.Item1;
          }
          long end = gabEndAddress;
          if (gabEndAddress > addresses.Item2)
          {
            end = addresses.Item2;
          }
          numOfValidGapRegisters = numOfValidGapRegisters + end - start;
        }
      }
      if (numOfValidGapRegisters != numOfGapRegisters)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Mirror of the prepend case: moves the parameters, raises EndTime to the run's end, and fills
    /// the gap with a NoValue dummy.
    /// </summary>
    private bool MergeTheRequestAfterExistingRequest(RealTimeRequestInfo requetsInfo, List<RealTimeRequestInfo> mergedRequests, long endAddress, int unionListIndex
      , long startGap, int numOfGapRegisters)
    {
      if (!CheckGapWithValidAddressRanges(startGap, numOfGapRegisters))
      {
        return false;
      }
      if (CheckIfMergeOfReuqestIsValid(requetsInfo.FunctionCode, requetsInfo.NumOfRegisters, mergedRequests, unionListIndex, numOfGapRegisters))
      {
        for (int j = 0; j < requetsInfo.SortedParamters.Count; j++)
        {
          mergedRequests[unionListIndex].AddParam(requetsInfo.SortedParamters[j]);
        }
        mergedRequests[unionListIndex].EndTime = endAddress;
        if (numOfGapRegisters > 0)
        {
          MeasurementParameterBase dummyparam = new ChannelMeasurementParameter(1, Group.None, new SyncInterval(IntervalSynchronized.ISN), CalculationBase.SkipInterval,
            QuantityEnum.FirstOrder, AvgCalculationType.AvgOfAvg, null);
          int sumOflengthInBytesForGap = _proxy.GetNumOfBytesInOneRegister(requetsInfo.FunctionCode) * numOfGapRegisters;
          mergedRequests[unionListIndex].AddParam((int)startGap, dummyparam, numOfGapRegisters, FENROBEXType.NoValue, sumOflengthInBytesForGap, 1, FENROBEXType.NoValue);
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// When both neighbours share the function code, the nearer one is tried first and a tie
    /// favours the preceding one. For example, previous ends at 100, new run is 105–110 and next
    /// starts at 112, giving gaps of 5 and 2, so the next request is tried first. Otherwise only a
    /// single candidate is returned.
    /// </summary>
    private static void CheckWhichRequestToMerge(RealTimeRequestInfo requetsInfo, List<RealTimeRequestInfo> mergedRequests,
      int unionListIndex, out Tuple<int, bool> firstChoiceIndexAndIsTimeBefore, out Tuple<int, bool> secondChoiceIndexAndIsTimeBefore)
    {
      if (requetsInfo.FunctionCode == mergedRequests[unionListIndex].FunctionCode && requetsInfo.FunctionCode == mergedRequests[unionListIndex + 1].FunctionCode)
      {
        long firstGap = requetsInfo.StartTime - mergedRequests[unionListIndex].EndTime;
        long secondGap = mergedRequests[unionListIndex + 1].StartTime - requetsInfo.EndTime;
        if (firstGap <= secondGap)
        {
          firstChoiceIndexAndIsTimeBefore = new Tuple<int, bool>(unionListIndex, true);
          secondChoiceIndexAndIsTimeBefore = new Tuple<int, bool>(unionListIndex + 1, false);
        }
        else
        {
          firstChoiceIndexAndIsTimeBefore = new Tuple<int, bool>(unionListIndex + 1, false);
          secondChoiceIndexAndIsTimeBefore = new Tuple<int, bool>(unionListIndex, true);
        }
      }
      else if (requetsInfo.FunctionCode == mergedRequests[unionListIndex].FunctionCode)
      {
        firstChoiceIndexAndIsTimeBefore = new Tuple<int, bool>(unionListIndex, true);
        secondChoiceIndexAndIsTimeBefore = new Tuple<int, bool>(-1, false);
      }
      else
      {
        firstChoiceIndexAndIsTimeBefore = new Tuple<int, bool>(unionListIndex + 1, false);
        secondChoiceIndexAndIsTimeBefore = new Tuple<int, bool>(-1, false);
      }
    }

    /// <summary>
    /// Example with a cap of 100: existing 60, new 30 and gap 9 total 99, which is accepted; gap 10
    /// totals 100, which is rejected.
    /// </summary>
    private bool CheckIfMergeOfReuqestIsValid(int newReuqestFunctinoCode, int newRequestNumOfRegisters, List<RealTimeRequestInfo> mergedRequests, int unionListIndex, int numOfGapRegisters)
    {
      return mergedRequests[unionListIndex].FunctionCode == newReuqestFunctinoCode && numOfGapRegisters + mergedRequests[unionListIndex].NumOfRegisters + newRequestNumOfRegisters < _maxRegistersInRequest && !mergedRequests[unionListIndex].IsWriteBeforeRead;
    }

    /// <summary>
    /// Routes a real-time value by its sync type. NoneSync drops it. AlwaysSend feeds the summary
    /// sample. OnlyWithSync goes to the instant record. SendInstantAndWithSyncInterval does both. A
    /// parameter with no entry feeds the sample.
    /// </summary>
    private void InitParamCollectionSyncAndNotSync(MeasurementParameterBase param, RealTimeRequestInfo reqInfo, float newVal,
      ref Dictionary<MeasurementParameterBase, float> currResult, ref Dictionary<MeasurementParameterBase, BaseValue> paramToValueMap)
    {
      BaseValue val = new BaseDataValue<float>(newVal, FENROBEXType.REAL4);

      ParamSyncType pst;
      if (reqInfo.ParamSyncTypeCollection.TryGetValue(param, out pst))
      {
        switch (pst)
        {
          case ParamSyncType.NoneSync:
            return;
          case ParamSyncType.AlwaysSend:
            currResult[param] = newVal;
            break;
          case ParamSyncType.OnlyWithSync:
            UpdateValOfNotSyncParam(paramToValueMap, val, param);
            break;
          case ParamSyncType.SendInstantAndWithSyncInterval:
            UpdateValOfNotSyncParam(paramToValueMap, val, param);
            currResult[param] = newVal;
            break;

        }
      }
      else
      {
        currResult[param] = newVal;
      }
    }

    /// <summary>
    /// The clone keeps the original key unchanged while the value is stored as an instant,
    /// first-order reading. Dictionary.Add throws on an equal key, which the consumer loop's catch
    /// reports as ModbusException.
    /// </summary>
    private static void UpdateValOfNotSyncParam(Dictionary<MeasurementParameterBase, BaseValue> paramToValueMap, BaseValue value, MeasurementParameterBase param)
    {
      MeasurementParameterBase cloneParam = param.Clone() as MeasurementParameterBase;
      cloneParam.CalcultionBase = CalculationBase.Instant;
      cloneParam.SyncInterval = new SyncInterval(IntervalSynchronized.Instant);
      cloneParam.Quantity = FENROBEX.Data.Measurements.Enums.QuantityEnum.FirstOrder;
      paramToValueMap.Add(cloneParam, value);
    }

    /// <summary>
    /// Sends one SetConfigValue operation per component that overrides its status with the error
    /// name. With no components registered, nothing is sent.
    /// </summary>
    private void FlashErrorData(PQZStatus errorStatus)
    {
      foreach (Guid component in _componentList)
      {
        ConfigurationParameterAndValueContainer containerComponentFlash = new ConfigurationParameterAndValueContainer();
        containerComponentFlash.Add(StandardConfigurationEnum.OVERRIDE_DMTF_STATUSES, new FENROBEXValue<bool>(true, FENROBEXType.Bool));
        containerComponentFlash.Add(StandardConfigurationEnum.OVERRIDE_StatusDMTF, new FENROBEXValue<string>(errorStatus.ToString(), FENROBEXType.STRING));
        FENROBEXRequest recordsContainer = new FENROBEXRequest(component, Guid.Empty);
        OperationRequestRecord operationRequestFlagDataRecord = new OperationRequestRecord(component, OperationType.SetConfigValue, containerComponentFlash);
        recordsContainer.AddRecord(operationRequestFlagDataRecord);
        byte[] recordsContainerBytes = PQZBinaryWriter.WriteMessage(recordsContainer);
        _HostBinaryRequestDelegate(recordsContainerBytes);
      }
    }

    /// <summary>
    /// Builds one message for all components. Each record's timestamps come from Item1 of the
    /// matching start/end pair. Zero or one dictionary becomes a single record per component; more
    /// are grouped into one record per sync interval.
    /// </summary>
    private void FlashData(List<Dictionary<MeasurementParameterBase, BaseValue>> paramToValueList, List<Tuple<long, long>> startEndTimeList)
    {
      FENROBEXRequest recordsContainer = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
      if (paramToValueList.Count <= 1)
      {
        MeasurementParameterAndValuesContainer pAndVs = new MeasurementParameterAndValuesContainer();

        List<PQZDateTime> timestamps = new List<PQZDateTime>();
        for (int i = 0; i < paramToValueList.Count; i++)
        {
          PQZDateTime time = new PQZDateTime(startEndTimeList[i].Item1);
          timestamps.Add(time);
          foreach (KeyValuePair<MeasurementParameterBase, BaseValue> item in paramToValueList[i])
          {
            List<BaseValue> values = new List<BaseValue>();
            values.Add(item.Value);
            pAndVs.Add(item.Key, values, PQZStatus.OK);
          }
        }

        foreach (Guid compID in _componentList)
        {
          SetBaseDataRecord sbd = new SetBaseDataRecord(compID, PQZDateTime.MinValue, PQZDateTime.MinValue, timestamps, pAndVs);
          recordsContainer.AddRecord(sbd);
        }
      }
      else
      {
        //sbd collection
        Dictionary<SyncInterval, Tuple<List<PQZDateTime>, Dictionary<MeasurementParameterBase, List<BaseValue>>>> syncIntervalToSbdCollection =
        new Dictionary<SyncInterval, Tuple<List<PQZDateTime>, Dictionary<MeasurementParameterBase, List<BaseValue>>>>();

        for (int i = 0; i < paramToValueList.Count; i++)
        {
          Tuple<List<PQZDateTime>, Dictionary<MeasurementParameterBase, List<BaseValue>>> currDataCollection;
          // Each dictionary is grouped by the sync interval of its first key only.
          if (!syncIntervalToSbdCollection.TryGetValue(paramToValueList[i].Keys.First().SyncInterval, out currDataCollection))
          {
            currDataCollection = new Tuple<List<PQZDateTime>, Dictionary<MeasurementParameterBase, List<BaseValue>>>(new List<PQZDateTime>(),
              new Dictionary<MeasurementParameterBase, List<BaseValue>>());
            syncIntervalToSbdCollection.Add(paramToValueList[i].Keys.First().SyncInterval, currDataCollection);
          }

          PQZDateTime time = new PQZDateTime(startEndTimeList[i].Item1);
          currDataCollection.Item1.Add(time);
          foreach (KeyValuePair<MeasurementParameterBase, BaseValue> param in paramToValueList[i])
          {
            List<BaseValue> valuesCol;
            if (!currDataCollection.Item2.TryGetValue(param.Key, out valuesCol))
            {
              valuesCol = new List<BaseValue>();
              currDataCollection.Item2[param.Key] = valuesCol;
            }
            valuesCol.Add(param.Value);
          }
        }

        foreach (Tuple<List<PQZDateTime>, Dictionary<MeasurementParameterBase, List<BaseValue>>> data in syncIntervalToSbdCollection.Values)
        {
          MeasurementParameterAndValuesContainer currentGroupPAndVs = new MeasurementParameterAndValuesContainer();
          foreach (KeyValuePair<MeasurementParameterBase, List<BaseValue>> param in data.Item2)
          {
            currentGroupPAndVs.Add(param.Key, param.Value, PQZStatus.OK);
          }
          foreach (Guid compID in _componentList)
          {
            SetBaseDataRecord sbd = new SetBaseDataRecord(compID, PQZDateTime.MinValue, PQZDateTime.MinValue, data.Item1, currentGroupPAndVs);
            recordsContainer.AddRecord(sbd);
          }
        }
      }
      //flash on call back
      byte[] recordsContainerBytes = PQZBinaryWriter.WriteMessage(recordsContainer);
      _HostBinaryRequestDelegate(recordsContainerBytes);
    }

    /// <summary>
    /// Index i addresses both the sorted entries and the parsed values, so NoValue fillers are
    /// skipped but still use a slot. Energy values are multiplied by the device factor. Parameters
    /// tied to a PF collector fill that collector instead of the result, and every other parsed
    /// value is stored directly.
    /// </summary>
    private void ParseResponseValues(Dictionary<MeasurementParameterBase, BaseValue> ans, RealTimeRequestInfo currRequest,
      BaseValue[] responseValues, float energyMultFactor, Dictionary<MeasurementParameterBase, PowerFactorDataValue> powerFactorParametersToValues,
      Dictionary<MeasurementParameterBase, MeasurementParameterBase> activeReaticePFToPF)
    {
      for (int i = 0; i < currRequest.SortedParamters.Count; i++)
      {
        ParamRequest pr = currRequest.SortedParamters[i];
        if (pr.ParamType == FENROBEXType.NoValue)
        {
          continue;
        }
        foreach (MeasurementParameterBase param in pr.Parameters)
        {
          BaseValue resultVal;

          //odd case
          if (param.GetGroupName().Equals(Group.Phasors.ToString()))
          {
            // Phasors are parsed from the whole response array rather than from slot i.
            BaseValue parsedVal = ModbusGatewayUtils.ParsePhasorAmplitudeValue(param, responseValues, _isDegreesForAngleParam);
            resultVal = new FENROBEXValue<ListValuesContainer<float>>((parsedVal as BaseDataValue<ListValuesContainer<float>>).Value, FENROBEXType.VREAL4);
          }
          //parse depends parameter type
          else if (ParseOneParameterValue(param, pr, responseValues, i, _isBMRType, out resultVal))
          {
            MeasurementParameterBase modifierParam;
            if (_isNeedMultFactorForEnergy && IsGroupTypeUtil.IsEnergyParameter(param))
            {
              if (resultVal.Type == FENROBEXType.REAL4)
              {
                float newResultVal = (resultVal as FENROBEXValue<float>).Value * energyMultFactor;
                ans[param] = new FENROBEXValue<float>(newResultVal, FENROBEXType.REAL4);
              }
            }
            //change derivative 
            else if (activeReaticePFToPF.TryGetValue(param, out modifierParam))
            {
              StandardMeasurementParameter newParam = param as StandardMeasurementParameter;
              PowerFactorDataValue modifierVal;
              if (powerFactorParametersToValues.TryGetValue(modifierParam, out modifierVal) && resultVal.Type == FENROBEXType.REAL4)
              {
                FENROBEXValue<float> newVal = resultVal as FENROBEXValue<float>;
                if (newParam.Group == Group.ACTPWR || newParam.Group == Group.P1 || newParam.Group == Group.P2 || newParam.Group == Group.P3)
                {
                  modifierVal.ActiveValue = newVal.Value;
                }
                else if (newParam.Group == Group.REAPWR || newParam.Group == Group.Q1 || newParam.Group == Group.Q2 || newParam.Group == Group.Q3)
                {
                  modifierVal.ReactiveValue = newVal.Value;
                }
                else
                {
                  modifierVal.PFValue = newVal.Value;
                }
              }
            }
            else
            {
              ans[param] = resultVal;
            }
          }
        }
      }
    }

    #region pharsing values

    /// <summary>
    /// Harmonic parameters with a specific number are picked from a REAL4 value or from a VREAL4
    /// vector; any other type, or an index outside the vector, returns false. Non-harmonic values
    /// pass through, apart from the angle conversion below.
    /// </summary>
    private bool ParseOneParameterValue(MeasurementParameterBase param, ParamRequest paramInfo, BaseValue[] responseValues, int index, bool isBMRType, out BaseValue result)
    {
      result = null;
      if (param.IsHarmonicParameter && param.HarmonicNum != null && param.HarmonicNum != -1)
      {
        BaseValue val = responseValues[index];
        switch (paramInfo.ParamType)
        {
          case FENROBEXType.REAL4:
            result = val;
            break;
          case FENROBEXType.VREAL4: //Legacy type
            FENROBEXValue<ListValuesContainer<float>> vals = val as FENROBEXValue<ListValuesContainer<float>>;
            if (vals == null)
            {
              return false;
            }
            List<float> valsList = vals.Value.ToList();
            // The BMR vector holds 4 values per harmonic, and the phase picks positions 1 to 4.
            // For example, harmonic 3 on phase B gives index 2 + 4·2 − 1 = 9.
            if (isBMRType)
            {
              int phaseIndex;
              switch ((param as NetworkFeederMeasurementParameter).Phase)
              {
                case PhaseMeasurementEnum.A:
                case PhaseMeasurementEnum.AB:
                case PhaseMeasurementEnum.CA:
                case PhaseMeasurementEnum.A_B_C:
                  phaseIndex = 1;
                  break;
                case PhaseMeasurementEnum.B:
                case PhaseMeasurementEnum.BC:
                case PhaseMeasurementEnum.AN:
                case PhaseMeasurementEnum.ABN:
                  phaseIndex = 2;
                  break;
                case PhaseMeasurementEnum.C:
                case PhaseMeasurementEnum.NA:
                case PhaseMeasurementEnum.BCN:
                case PhaseMeasurementEnum.ABCN:
                  phaseIndex = 3;
                  break;
                case PhaseMeasurementEnum.N:
                case PhaseMeasurementEnum.BN:
                case PhaseMeasurementEnum.CBN:
                  phaseIndex = 4;
                  break;
                default:
                  phaseIndex = 1;
                  break;
              }
              try
              {
                result = new FENROBEXValue<float>(valsList[phaseIndex + 4 * ((int)param.HarmonicNum - 1) - 1], FENROBEXType.REAL4);
              }
              catch
              {
                return false;
              }
            }
            else
            {
              try
              {
                // For other devices the vector holds one value per harmonic; for example, harmonic
                // 5 is index 4.
                result = new FENROBEXValue<float>(valsList[(int)param.HarmonicNum - 1], FENROBEXType.REAL4);
              }
              catch
              {
                return false;
              }
            }
            break;
          default:
            return false;
        }
      }
      else
      {
        //change angle value from degrees to radians
        if (param.GroupCode == Group.Harmonics.ToString() && _isDegreesForAngleParam)
        {
          result = new FENROBEXValue<float>((float)AngleUtility.ConvertAngleFromDegreesToRadians(((FENROBEXValue<float>)responseValues[index]).Value), FENROBEXType.REAL4);
        }
        else
        {
          result = responseValues[index];
        }
      }
      return true;
    }

    /// <summary>
    /// Convert the BaseValue that came from device to the builtin value type
    /// </summary>
    /// <param name="bv"></param>
    /// <returns></returns>
    private object Convert(BaseValue bv)
    {
      if (bv == null)
        return null;
      if (bv is NoValue)
        return null;

      switch (bv.Type)
      {
        case FENROBEXType.NoValue:
          return bv.ToString();
        case FENROBEXType.UINT1:
          return (bv as FENROBEXValue<byte>).Value;
        case FENROBEXType.Int16:
        case FENROBEXType.INT2:
          return (bv as FENROBEXValue<Int16>).Value;
        case FENROBEXType.UINT2:
          return (bv as FENROBEXValue<UInt16>).Value;
        case FENROBEXType.INT4:
          return (bv as FENROBEXValue<Int32>).Value;
        case FENROBEXType.UINT4:
          return (bv as FENROBEXValue<UInt32>).Value;
        case FENROBEXType.INT8:
          return (bv as FENROBEXValue<Int64>).Value;
        case FENROBEXType.UINT8:
          return (bv as FENROBEXValue<UInt64>).Value;
        case FENROBEXType.REAL4:
          return (bv as FENROBEXValue<float>).Value;
        case FENROBEXType.REAL8:
          return (bv as FENROBEXValue<double>).Value;
        case FENROBEXType.STRING:
          return (bv as FENROBEXValue<string>).Value;
        case FENROBEXType.Bool:
          return (bv as FENROBEXValue<bool>).Value;
        case FENROBEXType.PQZTIME:
        default:
          return null;
      }
    }
    #endregion

    #region real time data

    /// <summary>
    /// An empty set returns without changing state. Each call rebuilds the real-time requests; the
    /// polling and parsing tasks start only on the first call after construction or
    /// StopRealTimeData, and later calls swap in new requests that the running loops pick up. The
    /// buffer holds at most 100 responses, so the producer waits when the consumer falls behind.
    /// </summary>
    public void InitRealTimeProccess(HashSet<MeasurementParameterBase> parameters, CancellationTokenSource tokenSource, int requestDelayInMS)
    {
      if (parameters.Count == 0)
      {
        return;
      }
      lock (this)
      {
        CreateRequestForRealTimeParameters(parameters);
        BufferBlock<Tuple<long, byte[], int>> buffer = new BufferBlock<Tuple<long, byte[], int>>(new DataflowBlockOptions { BoundedCapacity = 100 });

        //Start running tasks until cancel is requested
        if (!_isInit)
        {
          // The token source is stored only when the tasks start, and both loops watch it.
          _rtTokenSource = tokenSource;
          Task tGetData = Task.Run(async () =>
          {
            await GetRealTimeData(buffer, requestDelayInMS);
          });

          Task tInsetrBuffer = Task.Run(async () =>
          {
            await InsertToBufferResponseRealTimeData(buffer);
          }, _rtTokenSource.Token);

          _isInit = true;
        }
      }
    }

    /// <summary>
    /// Cancels polling, disconnects and allows a later init to start new tasks with a new token
    /// source.
    /// </summary>
    public void StopRealTimeData()
    {
      _rtTokenSource?.Cancel();
      _proxy?.Disconnect();
      _isInit = false;
    }

    /// <summary>
    /// Each cycle stamps all its requests with one shared time, which the consumer uses to spot a
    /// new cycle. An exception skips the rest of that cycle and reports ModbusCommunicationError.
    /// On cancel, the buffer is completed so the consumer's wait ends.
    /// </summary>
    private async Task GetRealTimeData(ITargetBlock<Tuple<long, byte[], int>> buffer, int requestDelayInMS)
    {
      CancellationToken token = _rtTokenSource.Token;
      while (!token.IsCancellationRequested)
      {
        try
        {
          PQZDateTime currentTimeGroup = PQZDateTime.UtcNowTelroLor;
          for (int index = 0; index < _requetsInfoRealTime.Length; index++)
          {
            byte[] response = null;
            RealTimeRequestInfo requetsInfo = _requetsInfoRealTime[index];
            // The lock is taken per request, so one-off reads and configuration calls can run
            // between polled requests.
            lock (_requestResponseLock)
            {
              if (requetsInfo.IsWriteBeforeRead)
              {
                _proxy.WriteValueBeforeRead(requetsInfo.WriteAddress, requetsInfo.WriteValue);
              }
              response = _proxy.SendRequest(requetsInfo.RequestBytes, requetsInfo.ResponseBufferSize);
            }
            // Waits while the buffer is full.
            await buffer.SendAsync(new Tuple<long, byte[], int>(currentTimeGroup.TicksTelroLor, response, index));

          }
        }
        catch (Exception)
        {
          FlashErrorData(PQZStatus.ModbusCommunicationError);
        }
        await Task.Delay(requestDelayInMS);
      }
      buffer.Complete();
      _proxy?.Disconnect();
    }

    /// <summary>
    /// Runs until the buffer is completed and drained, or cancel is requested. It parses each
    /// response, splits the values into summary samples and instant records, and flashes both.
    /// After the loop it replaces the real-time collections with empty ones.
    /// </summary>
    private async Task InsertToBufferResponseRealTimeData(ISourceBlock<Tuple<long, byte[], int>> buffer)
    {
      PQZStatus error = PQZStatus.OK;
      long endTimeOfOldGroup = 0;
      while (await buffer.OutputAvailableAsync() && !_rtTokenSource.IsCancellationRequested)
      {
        try
        {
          Tuple<long, byte[], int> data = await buffer.ReceiveAsync();
          PQZDateTime curTime = new PQZDateTime(data.Item1);
          RealTimeRequestInfo requetsInfo = _requetsInfoRealTime[data.Item3];


          // A new cycle time clears the PF collectors, so active and reactive values from
          // different cycles are never combined.
          if (endTimeOfOldGroup != data.Item1)
          {
            foreach (var item in _powerFactorParametersToValuesForRealTime)
            {
              item.Value.Clear();
            }

            endTimeOfOldGroup = data.Item1;
          }

          BaseValue[] parseData;
          try
          {
            parseData = _proxy.ParseResponseMultipleParametersType(data.Item2, requetsInfo.NumberOfBytesInOneParamAnswer, requetsInfo.TypeForParameter,
            requetsInfo.FunctionCode, requetsInfo.Factor, _isHighByteFirst, _isHighWordFirst, requetsInfo.ParameterTypeInScada);
          }
          catch (Exception e)
          {
            // The exception message is read as a status name; if it is not one, TryParse sets the
            // status to the enum's default value.
            Enum.TryParse<PQZStatus>(e.Message, out error);
            FlashErrorData(error);
            continue;
          }

          List<Dictionary<MeasurementParameterBase, BaseValue>> smaples = null;
          List<Dictionary<MeasurementParameterBase, BaseValue>> sbdInfo = null;
          List<Tuple<long, long>> startEndtime = null;
          List<Tuple<long, long>> sbdStartEndtime = null;
          // If any entry's first parameter is a phasor, the whole request is handled as phasors
          // and sent as one instant record.
          if (requetsInfo.SortedParamters.Count(e => e.Parameters.First().GetGroupName() == Group.Phasors.ToString()) != 0)
          {
            sbdInfo = new List<Dictionary<MeasurementParameterBase, BaseValue>>();

            Dictionary<MeasurementParameterBase, BaseValue> resultParsed = new Dictionary<MeasurementParameterBase, BaseValue>();
            foreach (ParamRequest pr in requetsInfo.SortedParamters)
            {
              foreach (MeasurementParameterBase param in pr.Parameters)
              {
                BaseValue parsedVal = ModbusGatewayUtils.ParsePhasorAmplitudeValue(param, parseData, _isDegreesForAngleParam);
                MeasurementParameterBase cloneParam = param.Clone() as MeasurementParameterBase;
                cloneParam.CalcultionBase = CalculationBase.Instant;
                cloneParam.SyncInterval = new SyncInterval(IntervalSynchronized.Instant);
                cloneParam.Quantity = FENROBEX.Data.Measurements.Enums.QuantityEnum.FirstOrder;
                resultParsed.Add(cloneParam, parsedVal);
              }
            }
            sbdInfo.Add(resultParsed);
            sbdStartEndtime = new List<Tuple<long, long>> { new Tuple<long, long>(curTime.TicksTelroLor, curTime.TicksTelroLor) };
          }
          else
          {
            Dictionary<MeasurementParameterBase, float> sample = new Dictionary<MeasurementParameterBase, float>();
            sbdInfo = new List<Dictionary<MeasurementParameterBase, BaseValue>>();//list for sbd
            Dictionary<MeasurementParameterBase, BaseValue> groupSbd = new Dictionary<MeasurementParameterBase, BaseValue>();

            for (int i = 0; i < requetsInfo.SortedParamters.Count; i++)
            {
              ParamRequest pr = requetsInfo.SortedParamters[i];
              if (pr.ParamType == FENROBEXType.NoValue)
              {
                continue;
              }
              foreach (MeasurementParameterBase param in pr.Parameters)
              {
                BaseValue resultVal = null;
                //parse depends parameter type
                if (ParseOneParameterValue(param, pr, parseData, i, _isBMRType, out resultVal))
                {
                  object val = Convert(resultVal);
                  float value = float.NaN;
                  if (val != null)
                  {
                    value = (float)val;
                  }
                  // Angles are made relative for differential phases. A and AB are set to 0, B and
                  // BC are normalized to −π..π and then to 0..2π, and C and NA are moved to 0..2π.
                  // For example, −π/2 becomes 3π/2.
                  if (_isPhasorPhasesAreDiffrentioal)
                  {
                    if (param.GroupCode == Group.Harmonics.ToString())
                    {
                      NetworkFeederMeasurementParameter inputParam = param as NetworkFeederMeasurementParameter;
                      if (inputParam != null)
                      {
                        switch (inputParam.Phase)
                        {
                          case PhaseMeasurementEnum.A:
                          case PhaseMeasurementEnum.AB:
                            value = 0.0f;
                            break;
                          case PhaseMeasurementEnum.B:
                          case PhaseMeasurementEnum.BC:
                            value = (float)AngleUtility.GetAngleBetweenMinusPIToPI(value);
                            value = (float)AngleUtility.GetAngleBetweenZeroAnd2PI(value);
                            break;
                          case PhaseMeasurementEnum.C:
                          case PhaseMeasurementEnum.NA:
                            value = (float)AngleUtility.GetAngleBetweenZeroAnd2PI(value);
                            break;
                        }
                      }
                    }
                  }


                  MeasurementParameterBase activeReaticePFparam;
                  if (_activeReaticePFToPFForRealTime.TryGetValue(param, out activeReaticePFparam))
                  {
                    StandardMeasurementParameter measParam = param as StandardMeasurementParameter;
                    PowerFactorDataValue collectorToUpdateFlag;
                    if (_powerFactorParametersToValuesForRealTime.TryGetValue(activeReaticePFparam, out collectorToUpdateFlag))
                    {
                      if (measParam.Group == Group.ACTPWR || measParam.Group == Group.P1 || measParam.Group == Group.P2 || measParam.Group == Group.P3)
                      {
                        collectorToUpdateFlag.ActiveValue = value;
                      }
                      else if (measParam.Group == Group.REAPWR || measParam.Group == Group.Q1 || measParam.Group == Group.Q2 || measParam.Group == Group.Q3)
                      {
                        collectorToUpdateFlag.ReactiveValue = value;
                      }
                      else
                      {
                        collectorToUpdateFlag.PFValue = value;
                      }
                    }
                  }
                  else
                  {
                    InitParamCollectionSyncAndNotSync(param, requetsInfo, value, ref sample, ref groupSbd);
                  }
                }
              }
            }

            // A PF value is emitted only once its collector is full, routed by the PF clone's sync
            // type, and then cleared for the next cycle.
            foreach (KeyValuePair<MeasurementParameterBase, PowerFactorDataValue> item in _powerFactorParametersToValuesForRealTime)
            {
              if (item.Value.IsFull)
              {
                float calcPfValue = item.Value.GetPFValue2Minos2();
                InitParamCollectionSyncAndNotSync(item.Key, requetsInfo, calcPfValue, ref sample, ref groupSbd);
                item.Value.Clear();
              }
            }

            if (sample.Count > 0)
            {
              // The builder may return completed summary samples with their start and end times;
              // an empty result flashes nothing.
              _realTimeDataSummaryBuilder.AddSample(sample, data.Item1, out smaples, out startEndtime);
            }

            if (groupSbd.Count > 0)
            {
              sbdStartEndtime = new List<Tuple<long, long>> { new Tuple<long, long>(curTime.TicksTelroLor, curTime.TicksTelroLor) };
              sbdInfo.Add(groupSbd);//add sbd from measuremnt parameters which is not sync to calulation calss
            }
          }

          // Summary samples and instant records are sent as separate messages.
          if (smaples?.Count > 0)
          {
            FlashData(smaples, startEndtime);
          }
          if (sbdInfo?.Count > 0)
          {
            FlashData(sbdInfo, sbdStartEndtime);
          }
        }
        catch
        {
          // Any other failure while handling a response reports ModbusException and moves on to
          // the next buffered item.
          error = PQZStatus.ModbusException;
          FlashErrorData(error);
        }
      }
      _responseRealTimeQueue = new ConcurrentQueue<Tuple<long, byte[], int>>();
      _realTimeDataSummaryBuilder = new InstantDataSummaryBuilder();
      _powerFactorParametersToValuesForRealTime = new Dictionary<MeasurementParameterBase, PowerFactorDataValue>();
      _activeReaticePFToPFForRealTime = new Dictionary<MeasurementParameterBase, MeasurementParameterBase>();

    }
    /// <summary>
    /// Builds the real-time request set. Each parameter is cloned with first-order quantity and a
    /// sync interval taken from its calculation base, and that clone is what is read and what the
    /// PF maps use. Runs are always merged across gaps here, whatever
    /// _isAllowToAddGapParamToMergeRequests holds. Every request shares one sync-type table.
    /// </summary>
    private void CreateRequestForRealTimeParameters(HashSet<MeasurementParameterBase> parameters)
    {

      List<RealTimeRequestInfo> realTimeRequestInfoes = new List<RealTimeRequestInfo>();

      Dictionary<MeasurementParameterBase, ParamSyncType> paramSyncTypeCollection = new Dictionary<MeasurementParameterBase, ParamSyncType>();
      HashSet<MeasurementParameterBase> paramToStartNewSummaryeperiod = new HashSet<MeasurementParameterBase>();

      Dictionary<MeasurementParameterBase, PowerFactorDataValue> powerFactorParametersToValuesCollections = new Dictionary<MeasurementParameterBase, PowerFactorDataValue>();
      Dictionary<MeasurementParameterBase, MeasurementParameterBase> activeReaticePFToPFForRealTime = new Dictionary<MeasurementParameterBase, MeasurementParameterBase>();

      #region request creation

      foreach (MeasurementParameterBase param in parameters)
      {
        // Records each parameter's sync type and whether it starts a new summary period; the
        // builder initialized below uses that set.
        UpdateParamSyncTypeForRealTime.InitNeededSyncType(param, paramSyncTypeCollection, paramToStartNewSummaryeperiod);
        MeasurementParameterBase cloneParam = param.Clone() as MeasurementParameterBase;
        cloneParam.Quantity = QuantityEnum.FirstOrder;
        cloneParam.SyncInterval = GetEqualSyncAndCalcBase.GetSync(param.CalcultionBase);

        UpdateRequestRealTimeInfo(ref realTimeRequestInfoes, cloneParam);

        // PF case: the active and reactive inputs of the clone are read too and mapped to the
        // clone's collector.
        if (IsGroupTypeUtil.IsPowerFactorParameter(param) && _isNeedToChangePFRangeTo2minus2)//case PF
        {
          StandardMeasurementParameter activeParam;
          StandardMeasurementParameter reaticeParam;
          bool isImpedFactor;
          PowerFactorDataValue.InitActiveAndReactiveParamsForPFCase(cloneParam as StandardMeasurementParameter, out activeParam, out reaticeParam, out isImpedFactor);
          UpdateRequestRealTimeInfo(ref realTimeRequestInfoes, activeParam);
          UpdateRequestRealTimeInfo(ref realTimeRequestInfoes, reaticeParam);

          powerFactorParametersToValuesCollections[cloneParam] = new PowerFactorDataValue(isImpedFactor);
          activeReaticePFToPFForRealTime[activeParam] = cloneParam;
          activeReaticePFToPFForRealTime[reaticeParam] = cloneParam;
          activeReaticePFToPFForRealTime[cloneParam] = cloneParam;
        }
      }

      List<RealTimeRequestInfo> mergedRequests = new List<RealTimeRequestInfo>();
      for (int index = 0; index < realTimeRequestInfoes.Count; index++)
      {
        MergeRequests(realTimeRequestInfoes[index], ref mergedRequests);
      }

      foreach (RealTimeRequestInfo requetsInfo in mergedRequests)
      {
        byte[] requestBytes = _proxy.BuidRequestParameters((int)requetsInfo.StartTime, requetsInfo.NumOfRegisters, requetsInfo.FunctionCode);
        requetsInfo.RequestBytes = requestBytes;
        int sumOflengthInBytesForAllParameters = requetsInfo.SumNumOfValueBytesForAllParameters;
        int responseBuffetSize = _proxy.CalcResponseBufferSize(sumOflengthInBytesForAllParameters);
        requetsInfo.ResponseBufferSize = responseBuffetSize;
        int numOfBytesInRegister = _proxy.GetNumOfBytesInOneRegister(requetsInfo.FunctionCode);
        requetsInfo.NumberOfRegistersToReadInResponse = requetsInfo.SumNumOfValueBytesForAllParameters / numOfBytesInRegister;
        requetsInfo.InitFinalCollections();
        requetsInfo.ParamSyncTypeCollection = paramSyncTypeCollection;
      }

      #endregion //request creation

      try
      {
        // The new array and collections are published together under the write lock.
        _realTimeLock.EnterWriteLock();
        InstantDataSummaryBuilder newInstantDataSummaryBuilder = new InstantDataSummaryBuilder();
        newInstantDataSummaryBuilder.Init(paramToStartNewSummaryeperiod, true, true);
        _requetsInfoRealTime = mergedRequests.ToArray();
        _activeReaticePFToPFForRealTime = activeReaticePFToPFForRealTime;
        _powerFactorParametersToValuesForRealTime = powerFactorParametersToValuesCollections;
        _responseRealTimeQueue = new ConcurrentQueue<Tuple<long, byte[], int>>();
        _realTimeDataSummaryBuilder = newInstantDataSummaryBuilder;

      }
      finally
      {
        _realTimeLock.ExitWriteLock();
      }
    }

    /// <summary>
    /// Resolves the mapping entry and merges its span [ReadAddress, end) into the run list.
    /// </summary>
    private void UpdateRequestRealTimeInfo(ref List<RealTimeRequestInfo> requetsInfo, MeasurementParameterBase paramRequet)
    {
      ModbusParameter modParam;
      GetModbusParameterFromMapping(paramRequet, out modParam);
      int endAddress = GetEndAddres(modParam);
      MergeParameters(paramRequet, modParam, endAddress, ref requetsInfo);
    }

    #endregion //real time data

    /// <summary>
    /// Returns the exclusive end address. For example, read address 300 with 2 registers gives 302,
    /// which matches a span starting at 302, so MergeParameters can join the two.
    /// </summary>
    private int GetEndAddres(ModbusParameter modParam)
    {
      int numOFregForRequest = _proxy.GetNumberOfRegisters(modParam);
      return modParam.ReadAddress + numOFregForRequest;
    }
  }
}
