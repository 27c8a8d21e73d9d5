/*
 * Holds the serial-port link to G3 devices and the state needed to read their configurations and
 * parameters. The main constructor builds an unopened serial port and prepares the real-time,
 * event, sync and per-device caches. The lighter constructor takes a shared request lock and
 * builds only the sync and event state. GetConfigurationsValues sorts requested configurations
 * into groups. Some are answered from cached device info, some are read with helper
 * configurations, and mapped ones are read directly. Device reads run under a timeout policy and
 * block the caller. The shared _isConnectionLost flag makes the read methods return early with
 * DeviceConnectionLost.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Polly;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Telbetec.Geteway.Configurations;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.Device.G3;
using FENROBEX.Telbetec.Gateway.Enums;
using FENROBEX.AddOn.Views;
using FENROBEX.Telbetec.Gateway.Models;
using TelroLor;

namespace FENROBEX.Telbetec.Gateway
{
    public partial class TelbetecConnection
    {
        private const byte COMMAND_AND_RESERVE_BYTES_FOR_READ_ARRAY_CONF = 0x00;              //Include only the COMMAND byte whose value is 0x00
        private const byte COMMAND_AND_RESERVE_BYTES_FOR_READ_CONF = 0x10;                   //Include COMMAND and reserved byte whose value is 0x10
        private const byte COMMAND_AND_RESERVE_BYTES_FOR_READ_LCD = 0x30;
        private const byte COMMAND_AND_RESERVE_BYTES_FOR_WRITE_CONF = 0x40;                    //Include COMMAND and reserved byte whose value is 0x40
        private const byte COMMAND_AND_RESERVE_BYTES_EVENTS = 0x20;                          //Include COMMAND and reserved byte whose value is 0x20
        private const byte RESPONSE_FLASH_STATUS_OK = 0x00;
        private const ushort CRC_PATTERN_16 = 0x8005;
        private const ushort START_ADD_BACKGROUND_LCD = 0;
        private const ushort START_ADD_TEXT_LCD = 5000;
        private const ushort SET_BUTTON_ADDRESS = 13243;
        private const ushort RUN_TESTS_ADDRESS = 8454;
        private const int DELAY_FOR_DEVICE_TO_SYNC_IN_MS = 10000;
        private const int DEFAULT_READ_REQUEST_TIMEOUT_MSECS = 2000;
        private const int SIZE_OF_RESPONSE_WITHOUT_RETURNED_VALUES = 6;
        /// <summary>
        /// The event response adds four bytes of overhead to the plain six-byte response, giving
        /// ten.
        /// </summary>
        private const int SIZE_OF_RESPONSE_EVENTS_WITHOUT_RETURNED_VALUES = 6 + 4;
        private const int NUM_OF_VALUES_IN_DSP_FLOAT = 2;
        private const int NUM_OF_VALUES_IN_BYTE_TYPE = 1;
        private const int LENGTH_ORDER_IN_RESPONSE = 2;
        private const int COMMAND_AND_STATUS_ORDER_IN_RESPONSE = 3;
        private const int FIRST_VALUE_ORDER_IN_RESPONSE = 4;
        private const int FIRST_VALUE_ORDER_IN_LCD_RESPONSE = 6;
        private const int NUM_OF_EXPECTED_BYTE_IN_WRITING_RESPONSE = 6;
        private const int STATUS_ORDER_IN_WRITE_RESPONSE = 3;
        private const int NUM_OF_BITS_IN_BYTE = 8;
        private const int MAX_NUM_OF_PAPAMS_IN_REQUEST = 90;
        private const int NUM_OF_BYTES_EXPECTED_IN_LAST_EVENTS_STORED = 10;
        private const int MAX_NUM_OF_EVENTS_ALLOWED = 31;
        private const int NUM_OF_BYTES_START_OF_DATA_INT_EVENT_RESPONSE = 8;
        private const int SILNCE_TIME_IN_SECONDS = 60;
        private const int MAX_PF_VALUE = 120;
        private const int MIN_PF_VALUE = 0;
        private const uint LAST_STORED_EVENT_PAGE_ADDRESS = 8468;
        private const uint LAST_STORED_EVENT_ADDRESS_ADDRESS = 8469;
        private const uint SYSTEM_TIME_STAMP_ADDRESS = 8470;
        private const uint INDEX_OF_FIRST_EVENT_PAGE = 32;
        private const uint INDEX_OF_FIRST_EVENT_ADDRESS = 0;
        private const uint NUM_OF_WORDS_IN_EVENT = 8;
        private const uint SIZE_OF_EVENT_IN_BYTES = 16;
        private const uint LAST_ADDRESS_IN_PAGE = 16384;
        private const float MAX_EXP_ALLOWED = 10000;
        private const double DEFAULT_FREQ_NOM = 50;

        //List of baudrates.
        private readonly List<int> LIST_OF_BAUDRATE = new List<int> { 57600, 38400, 19200, 14400, 9600, 4800, 2400 };

        //Periodic time to sync device - 10sec
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_SYNC_DEVICE = PQZTimeSpan.FromSeconds(10);
        /// <summary>
        /// Runs IsDeviceNotResponsive on the same ten-second period that SyncDevice uses.
        /// </summary>
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_CHECK_SYNC_DEVICE = PQZTimeSpan.FromSeconds(10);

        #region CallBack functions

        //Function to callback when the requested value for a single component is received.
        public Action<Guid, Guid, byte[], IOperationStatus, Exception> BinaryCallback;

        //Function to callback when the requested value for a single component is received.
        public Action<Guid, Guid, string, IOperationStatus, Exception> XmlCallback;

        //Function to callback when the requested value for a burst (a few components at the same time) component is received.
        public Action<Guid, byte[], IOperationStatus, Exception> BinaryBurstCallback;

        //Function to callback when the requested value for a burst (a few components at the same time) is received.
        public Action<Guid, string, IOperationStatus, Exception> XmlBurstCallback;

        #endregion // CallBack functions

        #region Private Members

        private SerialPort _serialPort;
        /// <summary>
        /// While true, GetConfigurationsValues and GetAllDeviceConfigurations return null with
        /// DeviceConnectionLost before touching the port. After a read finishes inside the timeout
        /// policy, those methods set it back to false.
        /// </summary>
        private bool _isConnectionLost;
        private bool _isExistSyncDevice;
        /// <summary>
        /// Periodic operation that calls SyncDevice every PERIODIC_TIME_FOR_SYNC_DEVICE.
        /// </summary>
        private readonly TelbetecOperation _syncBaudrateOperation;
        private readonly TelbetecMapping _deviceMapping;
        private readonly HashSet<ConfigurationParameterBase> _frequencyConfig;
        private readonly Func<string, string> _hostXmlRequest;
        private readonly Func<byte[], byte[]> _hostBinaryRequest;
        private readonly Dictionary<string, bool> _serialToIsConnectionSync;
        /// <summary>
        /// In the shown code this lock guards only _isExistSyncDevice, through the
        /// IsExistsSyncDevice property.
        /// </summary>
        private readonly ReaderWriterLockSlim _syncDeviceLock;
        private readonly Dictionary<string, HashSet<Guid>> _serialNumToListCompID;
        private readonly Dictionary<string, byte[]> _serialToBoxCode;
        private readonly TelbetecOperation _checkSyncOfDevice;
        /// <summary>
        /// Concurrent dictionary, so it can be updated from more than one thread without an outside
        /// lock.
        /// </summary>
        private readonly ConcurrentDictionary<ushort, bool> _silentUnits;
        private bool _isPortClosing = false;
        private PQZDateTime _lastPerformSystemTest = PQZDateTime.MinValue;
        private RealTimeModeG3Enum _realTimeMode;
        private RealTimeModeG3Enum _currRealTimeMode;

        /// <summary>
        /// Each real-time group keeps a prebuilt request frame paired with the count of values its
        /// response should hold. The groups are cycle plus one-second, cycle only, and one-second
        /// only.
        /// </summary>
        private byte[] _realTimeRequestCycleAnd1Sec;
        private int _realTimeNumOfValuesExpectedCycleAnd1Sec;
        private byte[] _realTimeRequestCycle;
        private int _realTimeNumOfValuesExpectedCycle;
        private byte[] _realTimeRequest1Sec;
        private int _realTimeNumOfValuesExpected1Sec;
        private readonly object _realTimeLock;
        private InstantDataSummaryBuilder _realTimeDataSummaryBuilderCycleParam;
        private InstantDataSummaryBuilder _realTimeDataSummaryBuilder1SecParam;
        private InstantDataSummaryBuilder _realTimeDataSummaryBuilder1SecAndCycleParam;
        private List<MeasurementParameterBase> _paramToRequestRealTimeCycleAnd1Sec;
        private List<MeasurementParameterBase> _paramToRequestRealTimeCycle;
        private List<MeasurementParameterBase> _paramToRequestRealTime1Sec;
        /// <summary>
        /// One-shot 200 ms timer, since AutoReset is false. Each Start raises Elapsed once, which
        /// calls Set1secParametersFlag.
        /// </summary>
        private readonly System.Timers.Timer _timerToRequest1SecParameters;

        private Dictionary<Guid, LastEventInfo> _lastEventInfoCollection;
        private uint _lastStoredEventInDevicePage;
        private uint _lastStoredEventInDeviceAddress;
        private EventBase _lastEventFromDevice;
        private Dictionary<Guid, bool> _stopReadEvents;
        private readonly object _eventsComponentsLock;
        private readonly object _groupTestLock;

        #endregion

        /// <summary>
        /// Full constructor. It stores the host delegates and mapping and creates an unopened port
        /// at the given rate. It also builds every collection, builder, lock and periodic operation
        /// used by the real-time, event and sync code. It does not open the port.
        /// </summary>
        public TelbetecConnection(string port, int baudrate, TelbetecMapping deviecMapping, Func<string, string> hostXmlRequestDelegete, Func<byte[], byte[]> hostBinaryRequestDelegete)
        {
            _hostXmlRequest = hostXmlRequestDelegete;
            _hostBinaryRequest = hostBinaryRequestDelegete;
            _deviceMapping = deviecMapping;
            _silentUnits = new ConcurrentDictionary<ushort, bool>();
            _isConnectionLost = false;
            _lastEventInfoCollection = new Dictionary<Guid, LastEventInfo>();

            // Only configures the SerialPort object. The port is opened elsewhere.
            _serialPort = GetNewSerialPort(port, baudrate);
            // This constructor gets its own request lock, while the other constructor takes a lock
            // the caller may share across connections.
            LockerRequestResponse = new object();
            _realTimeLock = new object();
            _groupTestLock = new object();
            // Holds the single frequency configuration, G3_FREQ typed as REAL4.
            _frequencyConfig = new HashSet<ConfigurationParameterBase>
            {
                new StandardConfiguration(StandardConfigurationEnum.G3_FREQ, FENROBEXType.REAL4)
            };

            _paramToRequestRealTimeCycleAnd1Sec = new List<MeasurementParameterBase>();
            _paramToRequestRealTimeCycle = new List<MeasurementParameterBase>();
            _paramToRequestRealTime1Sec = new List<MeasurementParameterBase>();

            _realTimeDataSummaryBuilderCycleParam = new InstantDataSummaryBuilder();
            _realTimeDataSummaryBuilder1SecParam = new InstantDataSummaryBuilder();
            _realTimeDataSummaryBuilder1SecAndCycleParam = new InstantDataSummaryBuilder();
            _serialToIsConnectionSync = new Dictionary<string, bool>();
            ComponentsList = new HashSet<Guid>();
            _stopReadEvents = new Dictionary<Guid, bool>();
            _eventsComponentsLock = new object();
            _syncBaudrateOperation = new TelbetecOperation(SyncDevice, PERIODIC_TIME_FOR_SYNC_DEVICE, false);
            SerialToG3InfoDevices = new Dictionary<string, G3DeviceInfo>();
            _syncDeviceLock = new ReaderWriterLockSlim();
            _isExistSyncDevice = false;
            _serialNumToListCompID = new Dictionary<string, HashSet<Guid>>();
            _checkSyncOfDevice = new TelbetecOperation(IsDeviceNotResponsive, PERIODIC_TIME_FOR_CHECK_SYNC_DEVICE, false);
            _serialToBoxCode = new Dictionary<string, byte[]>();
            // The Elapsed handler is attached once here, so restarting the timer never adds
            // duplicate handlers.
            _timerToRequest1SecParameters = new System.Timers.Timer(200) { AutoReset = false };
            _timerToRequest1SecParameters.Elapsed += Set1secParametersFlag;

            _lastPerformSystemTest = PQZDateTime.MinValue;
        }

        #region Private/Static Methods

        /// <summary>
        /// Sets the same 2000 ms limit on reads and writes. Parity, data bits and stop bits stay at
        /// the SerialPort defaults.
        /// </summary>
        private static SerialPort GetNewSerialPort(string port, int baudrate)
        {
            return new SerialPort()
            {
                PortName = port,
                BaudRate = baudrate,
                ReadTimeout = DEFAULT_READ_REQUEST_TIMEOUT_MSECS,
                WriteTimeout = DEFAULT_READ_REQUEST_TIMEOUT_MSECS
            };
        }

        /// <summary>
        /// Marks the port as closing before calling OpenConnection with the current port name.
        /// OpenConnection can then tell that this is a reopen of an existing port.
        /// </summary>
        public void TryReOpenConnection()
        {
            _isPortClosing = true;

            OpenConnection(_serialPort.PortName, false);
        }

        /// <summary>
        /// Builds one entry for every configuration in the global DeviceConfigurations dictionary.
        /// Each entry holds a UINT2 NoValue but still has status OK.
        /// </summary>
        private ConfigurationParameterAndValueContainer EmptyDeviceConfigurationResult()
        {
            ConfigurationParameterAndValueContainer result = new ConfigurationParameterAndValueContainer();
            foreach (ConfigurationParameterBase configuration in DeviceConfigurations.Instance.ConfigsDictionary.Values)
            {
                ConfigurationParameterAndValue configurationResult = new ConfigurationParameterAndValue
                    (configuration, new NoValue(FENROBEXType.UINT2), PQZStatus.OK);
                result.Add(configurationResult);
            }

            return result;
        }

        /// <summary>
        /// Lighter constructor that takes the request lock from the caller. It builds the event,
        /// sync-device and per-serial dictionaries and both periodic operations. It creates no
        /// serial port, device mapping, real-time lists or 1-second timer.
        /// </summary>
        public TelbetecConnection(object locker)
        {
            LockerRequestResponse = locker;
            _silentUnits = new ConcurrentDictionary<ushort, bool>();
            _lastEventInfoCollection = new Dictionary<Guid, LastEventInfo>();
            _stopReadEvents = new Dictionary<Guid, bool>();
            _eventsComponentsLock = new object();
            _syncBaudrateOperation = new TelbetecOperation(SyncDevice, PERIODIC_TIME_FOR_SYNC_DEVICE, false);
            SerialToG3InfoDevices = new Dictionary<string, G3DeviceInfo>();
            _serialToIsConnectionSync = new Dictionary<string, bool>();
            _isExistSyncDevice = false;
            _syncDeviceLock = new ReaderWriterLockSlim();
            _serialNumToListCompID = new Dictionary<string, HashSet<Guid>>();
            _checkSyncOfDevice = new TelbetecOperation(IsDeviceNotResponsive, PERIODIC_TIME_FOR_CHECK_SYNC_DEVICE, false);
            _serialToBoxCode = new Dictionary<string, byte[]>();
            _isConnectionLost = false;
        }

        #endregion

        /// <summary>
        /// Reads and writes go through the reader-writer lock, so a reader never sees a write in
        /// progress. Only this class can change the value.
        /// </summary>
        public bool IsExistsSyncDevice
        {
            get
            {
                _syncDeviceLock.EnterReadLock();
                try
                {
                    return _isExistSyncDevice;
                }
                finally { _syncDeviceLock.ExitReadLock(); }
            }

            private set
            {
                _syncDeviceLock.EnterWriteLock();
                try
                {
                    _isExistSyncDevice = value;
                }
                finally { _syncDeviceLock.ExitWriteLock(); }
            }
        }

        public Dictionary<string, G3DeviceInfo> SerialToG3InfoDevices { get; private set; }
        public HashSet <Guid> ComponentsList { get; set; }
        /// <summary>
        /// Read without a lock, unlike IsExistsSyncDevice.
        /// </summary>
        public bool IsConnectionLost
        {
            get
            {
                return _isConnectionLost;
            }
        }

        public bool InOpenConnection { get; set; }

        /// <summary>
        /// Plain pass-through to _lastPerformSystemTest, which starts at PQZDateTime.MinValue.
        /// </summary>
        public PQZDateTime LastPerformSystemTest
        {
            get
            {
                return _lastPerformSystemTest;
            }

            set
            {
                _lastPerformSystemTest = value;
            }
        }

        /// <summary>
        /// Get-only and set only by the constructors. Callers use the same object to serialize
        /// request/response exchanges.
        /// </summary>
        public object LockerRequestResponse { get; }

        #region TelbetecConnection Methods
        /// <summary>
        /// Splits the requested configurations into three groups. Unmapped codes are answered from
        /// cached G3DeviceInfo or a constant, or marked unreadable. Codes that need other values
        /// are queued with those helpers in specialConfigs. Plain mapped codes go to
        /// validatedConfigurations. The LCD graphic, the special group and then the validated group
        /// are read into one container, which is returned with status OK.
        /// </summary>
        public ConfigurationParameterAndValueContainer GetConfigurationsValues(TelbetecBox boxCodeAndSerialProduct,
            IEnumerable<ConfigurationParameterBase> configurations, Guid compID, out PQZStatus status)
        {
            // Fails fast without touching the port, leaving status DeviceConnectionLost and a null
            // result.
            if (_isConnectionLost)
            {
                status = PQZStatus.DeviceConnectionLost;
                return null;
            }

            ConfigurationParameterAndValueContainer configuraitonsValues = new ConfigurationParameterAndValueContainer();
            // The lists are Lazy so they are created only when a configuration lands in them.
            // IsValueCreated later tells whether a device read is needed at all.
            Lazy<List<ConfigurationParameterBase>> validatedConfigurations = new Lazy<List<ConfigurationParameterBase>>();
            Lazy<List<ConfigurationParameterBase>> specialConfigs = new Lazy<List<ConfigurationParameterBase>>();

            bool importLcdGraphic = false;
            //Check which configuration are capless and which configuration should be validated
            foreach (ConfigurationParameterBase config in configurations)
            {
                // A code missing from the device mapping cannot be read by address. Each known
                // name gets its own handling below.
                if (!_deviceMapping.ContainsKey(config.ParameterCode))
                {
                    if (config.ParameterCode.Equals(StandardConfigurationEnum.G3_LCD_GRAPHIC.ToString()))
                    {
                        importLcdGraphic = true;
                    }
                    else if (config.ParameterCode.Equals(StandardConfigurationEnum.G3_PRODUCT.ToString()))
                    {
                        G3DeviceInfo info;
                        // When no G3DeviceInfo is cached for this serial, no entry is added. The
                        // configuration is simply missing from the result, with no error status.
                        if (SerialToG3InfoDevices.TryGetValue(boxCodeAndSerialProduct.Serial, out info))
                        {
                            BaseValue val = new FENROBEXValue<int>((int)info.Product, FENROBEXType.INT4);
                            configuraitonsValues.Add(config, val);
                        }
                    }
                    else if (config.ParameterCode.Equals("G3_FIRMWARE_VERSION"))
                    {
                        G3DeviceInfo info;
                        if (SerialToG3InfoDevices.TryGetValue(boxCodeAndSerialProduct.Serial, out info))
                        {
                            BaseValue val = new FENROBEXValue<string>(info.Version, FENROBEXType.STRING);
                            configuraitonsValues.Add(config, val);
                        }
                    }
                    else if (config.ParameterCode.Equals(StandardConfigurationEnum.G3_SERIAL_NUM.ToString()))
                    {
                        G3DeviceInfo info;
                        if (SerialToG3InfoDevices.TryGetValue(boxCodeAndSerialProduct.Serial, out info))
                        {
                            BaseValue val = new FENROBEXValue<string>(info.SerialNumber, FENROBEXType.STRING);
                            configuraitonsValues.Add(config, val);
                        }
                    }
                    else if (config.ParameterCode.Equals("G3_MODEL_CODE"))
                    {
                        G3DeviceInfo info;
                        if (SerialToG3InfoDevices.TryGetValue(boxCodeAndSerialProduct.Serial, out info))
                        {
                            FENROBEXValue<string> val = new FENROBEXValue<string>(info.ModelCode, FENROBEXType.STRING);
                            configuraitonsValues.Add(config, val);
                        }
                    }
                    else if (config.ParameterCode.StartsWith("G3_MODEL_CODE_GROUP"))
                    {
                        G3DeviceInfo info;
                        if (SerialToG3InfoDevices.TryGetValue(boxCodeAndSerialProduct.Serial, out info))
                        {
                            // Takes up to two word characters that follow the "-digit" part of the
                            // model code. For example, "AB1234-5XY" gives group 1 "X" and group 2
                            // "Y". If the code has no such characters or does not match, both
                            // groups stay empty strings.
                            GroupCollection modelCodeInfo = Regex.Match(info.ModelCode, @"(?:\w{1,4}\d\d{2}\d-\d)(\w)?(\w)?").Groups;
                            string firstGroup = string.Empty;
                            string secGroup = string.Empty;
                            if (modelCodeInfo[1].Success)
                            {
                                firstGroup = modelCodeInfo[1].Value;
                            }

                            if (modelCodeInfo[2].Success)
                            {
                                secGroup = modelCodeInfo[2].Value;
                            }
                            FENROBEXValue<string> val = new FENROBEXValue<string>(string.Empty, FENROBEXType.STRING);
                            // A code ending in "1" gets the first group. Any other ending gets the
                            // second.
                            if (config.ParameterCode.EndsWith("1"))
                            {
                                val = new FENROBEXValue<string>(firstGroup, FENROBEXType.STRING);
                            }
                            else
                            {
                                val = new FENROBEXValue<string>(secGroup, FENROBEXType.STRING);
                            }

                            configuraitonsValues.Add(config, val);
                        }
                    }
                    else if (config.ParameterCode.Equals(StandardConfigurationEnum.G3_HARDWARE_VERSION.ToString()))
                    {
                        G3DeviceInfo info;
                        if (SerialToG3InfoDevices.TryGetValue(boxCodeAndSerialProduct.Serial, out info))
                        {
                            FENROBEXValue<string> val = new FENROBEXValue<string>(info.HwVersion, FENROBEXType.STRING);
                            configuraitonsValues.Add(config, val);
                        }
                    }
                    else if (config.ParameterCode.StartsWith("G3_TOTAL_SYSTEM_SIZE"))
                    {
                        // The step size and number of steps are queued ahead of the requested
                        // code, so one GetConfigurations call fetches the inputs together with it.
                        specialConfigs.Value.Add(
                           DeviceConfigurations.Instance.ConfigsDictionary["G3_StepSize"]);
                        specialConfigs.Value.Add(
                            DeviceConfigurations.Instance.ConfigsDictionary["G3_NUM_OF_STEPS"]);
                        specialConfigs.Value.Add(config);
                    }
                    else if (config.ParameterCode.StartsWith("G3_TOTAL_CONNECTED_STEPS"))
                    {
                        specialConfigs.Value.Add(
                            DeviceConfigurations.Instance.ConfigsDictionary["G3_StepSize"]);
                        specialConfigs.Value.Add(
                            DeviceConfigurations.Instance.ConfigsDictionary["G3_CURRENT_CONNECTED_STEPS"]);
                        specialConfigs.Value.Add(config);
                    }
                    else if (config.ParameterCode.Equals("G3_GROUP_STATUS"))
                    {
                        // Queues one TEST_REPORT_ERROR configuration per group, numbered from 1.
                        // For example, three groups add G3_GROUP1, G3_GROUP2 and G3_GROUP3 before
                        // G3_GROUP_STATUS. With zero groups, only G3_GROUP_STATUS is queued.
                        int numberOfGroups = GetNumberOfGroups(boxCodeAndSerialProduct, compID);
                        for (int i = 1 ; i <= numberOfGroups ; i++)
                        {
                            specialConfigs.Value.Add(
                                DeviceConfigurations.Instance.ConfigsDictionary[string.Format("G3_GROUP{0}_TEST_REPORT_ERROR", i)]);
                        }
                        specialConfigs.Value.Add(config);
                    }
                    else if (config.ParameterCode.StartsWith("G3_CONTROL_OPERATION_MODE"))
                    {
                        G3DeviceInfo info;
                        // The helper reads happen only when device info is cached and its model
                        // code contains "V". Otherwise the answer is a UINT2 zero with no device
                        // access.
                        if (SerialToG3InfoDevices.TryGetValue(boxCodeAndSerialProduct.Serial, out info) && info.ModelCode.Contains("V"))
                        {
                            specialConfigs.Value.Add(DeviceConfigurations.Instance.ConfigsDictionary["G3_VOLTAGE_CONTROL_ENABLE"]);
                            specialConfigs.Value.Add(DeviceConfigurations.Instance.ConfigsDictionary["G3_CompensationMode"]);
                            specialConfigs.Value.Add(config);
                        }
                        else
                        {
                            configuraitonsValues.Add(config, new FENROBEXValue<ushort>(0, FENROBEXType.UINT2));
                        }
                    }
                    else if (config.ParameterCode.StartsWith("G3_Sampling_Configuration"))
                    {
                        specialConfigs.Value.Add(DeviceConfigurations.Instance.ConfigsDictionary["G3_Channel_Shift_Volt"]);
                        specialConfigs.Value.Add(DeviceConfigurations.Instance.ConfigsDictionary["G3_Channel_Shift_Im"]);
                        specialConfigs.Value.Add(DeviceConfigurations.Instance.ConfigsDictionary["G3_Channel_Shift_Ic"]);
                        specialConfigs.Value.Add(config);
                    }
                    else if (config.ParameterCode.StartsWith("G3_CAPACITOR_CONNECTION_U_MODEL"))
                    {
                        specialConfigs.Value.Add(DeviceConfigurations.Instance.ConfigsDictionary["G3_Main_Feeder_type"]);
                        specialConfigs.Value.Add(DeviceConfigurations.Instance.ConfigsDictionary["G3_GroupSizeMode"]);
                        specialConfigs.Value.Add(config);
                    }
                    else if (config.ParameterCode.StartsWith("G3_COMPENSATION_LOAD_SHARING"))
                    {
                        specialConfigs.Value.Add(DeviceConfigurations.Instance.ConfigsDictionary["G3_Cascade_Part"]);
                        specialConfigs.Value.Add(DeviceConfigurations.Instance.ConfigsDictionary["G3_Control_Loop"]);
                        specialConfigs.Value.Add(config);
                    }
                    else if (config.ParameterCode.StartsWith("G3_CONTROL_MODE"))
                    {
                        specialConfigs.Value.Add(DeviceConfigurations.Instance.ConfigsDictionary["G3_SYSTEM_STATUS"]);
                        specialConfigs.Value.Add(config);
                    }  
                    else
                    {
                        // Any other unmapped code gets a null value with status
                        // ParameterCannotBeRead.
                        configuraitonsValues.Add(config, null, PQZStatus.ParameterCannotBeRead);
                    }
                }
                else
                {
                    // The requested code itself is not queued. Instead, a custom UINT2
                    // configuration is built from its last character. For example, "G3_Im2"
                    // becomes "G3_Inverse_IMain2", keeping the original Details.
                    if (config.ParameterCode.StartsWith("G3_Im"))
                    {
                        specialConfigs.Value.Add(new CustomConfiguration(string.Format("G3_Inverse_IMain{0}", config.ParameterCode.Last())
                            , FENROBEXType.UINT2, config.Details));
                    }
                    else if (config.ParameterCode.StartsWith("G3_Ic"))
                    {
                        // Same substitution for the second current, so "G3_Ic3" becomes
                        // "G3_Inverse_ISecond3".
                        specialConfigs.Value.Add(new CustomConfiguration(string.Format("G3_Inverse_ISecond{0}", config.ParameterCode.Last())
                            , FENROBEXType.UINT2, config.Details));
                    }
                    else if (config.ParameterCode.StartsWith("G3_ACTIVE_PHASES"))
                    {
                        specialConfigs.Value.Add(DeviceConfigurations.Instance.ConfigsDictionary["G3_Main_Feeder_type"]);
                        specialConfigs.Value.Add(config);
                    }
                    else if (config.ParameterCode.Equals("G3_MANUAL_CONNECTED_STEPS"))
                    {
                        // The operation mode and total connected caps are queued before the manual
                        // connected steps, so all three are read in one call.
                        specialConfigs.Value.Add(DeviceConfigurations.Instance.ConfigsDictionary["G3_Operation_mode"]);
                        specialConfigs.Value.Add(DeviceConfigurations.Instance.ConfigsDictionary["G3_TOTAL_CONNECTED_CAPS"]);
                        specialConfigs.Value.Add(config);
                    }
                    else
                    {
                        // Plain mapped codes are read directly by address.
                        validatedConfigurations.Value.Add(config);
                    }
                }
            }

            //Get the capless configurations
            try
            {
                // Any exception from reading the LCD graphic is swallowed. The G3_LCD_GRAPHIC
                // entry is then missing while the rest of the method continues.
                if (importLcdGraphic)
                {
                    var val = new FENROBEXValue<ListValuesContainer<byte>>(new ListValuesContainer<byte>(GetLCDGraphicData(boxCodeAndSerialProduct)), FENROBEXType.Bin);

                    configuraitonsValues.Add(StandardConfigurationEnum.G3_LCD_GRAPHIC, val);
                }
            }
            catch
            {
                //ignore
            }

            //get the configurations that couldn't be validated
            if (specialConfigs.IsValueCreated)
            {
                // The lambda is async but has no await, so GetConfigurations runs synchronously
                // and Wait blocks the caller until it ends. Any exception from the read or the
                // policy reaches the caller wrapped in an AggregateException, and the connection
                // flag is left unchanged.
                var timeoutPolicy = GetTimeoutPolicyAsync();
                timeoutPolicy.ExecuteAsync(async () =>
                    {
                            GetConfigurations(boxCodeAndSerialProduct, specialConfigs.Value, compID, configuraitonsValues);
                            // Cleared only after the read returns.
                            _isConnectionLost = false;
                    }).Wait();
            }

            //get the configrations that can be validated
            if (validatedConfigurations.IsValueCreated)
            {
                // Runs after the special group and writes into the same container, so one result
                // holds both groups.
                var timeoutPolicy = GetTimeoutPolicyAsync();
                timeoutPolicy.ExecuteAsync(async () =>
                    {
                        GetConfigurations(boxCodeAndSerialProduct, validatedConfigurations.Value, compID, configuraitonsValues);
                        _isConnectionLost = false;
                    }).Wait();

            }

            // Reached only if no read threw. The status is OK even when some entries carry
            // ParameterCannotBeRead or are missing.
            status = PQZStatus.OK;
            return configuraitonsValues;
        }

        /// <summary>
        /// Uses only the first parameter, treated as the L1 voltage. It clones that parameter twice
        /// with the phase changed to L2 and L3, giving three keys with null values for
        /// GetDataFromDeviceArrayMode to work on. An empty sequence makes First throw
        /// InvalidOperationException.
        /// </summary>
        public void GetParametersValuesWithArrayFormat(TelbetecBox boxCodeAndSerialProduct,
            IEnumerable<MeasurementParameterBase> parameters)
        {
            Dictionary<MeasurementParameterBase, BaseValue> parametersAndValues =
                   new Dictionary<MeasurementParameterBase, BaseValue>();
            // Voltage L1 in Vrms
            MeasurementParameterBase voltageParam = parameters.First();
            parametersAndValues.Add(voltageParam, null);

            // Voltage L2 in Vrms
            NetworkFeederMeasurementParameter param = voltageParam.Clone() as NetworkFeederMeasurementParameter;
            param.Phase = PhaseMeasurementEnum.L2;
            parametersAndValues.Add(param, null);

            // Voltage L3 in Vrms
            NetworkFeederMeasurementParameter param1 = voltageParam.Clone() as NetworkFeederMeasurementParameter;
            param1.Phase = PhaseMeasurementEnum.L3;
            parametersAndValues.Add(param1, null);

            GetDataFromDeviceArrayMode(boxCodeAndSerialProduct, parametersAndValues);
        }

        /// <summary>
        /// Same early return and blocking timeout-policy pattern as GetConfigurationsValues. Here
        /// GetAllDeviceConfigurationsValues fills one container with all configurations. The status
        /// is OK once the wrapped read returns without throwing.
        /// </summary>
        public ConfigurationParameterAndValueContainer GetAllDeviceConfigurations(TelbetecBox boxCodeAndSerialProduct, Guid compId, out PQZStatus status)
        {

            if (_isConnectionLost)
            {
                status = PQZStatus.DeviceConnectionLost;
                return null;
            }

            ConfigurationParameterAndValueContainer result = new ConfigurationParameterAndValueContainer();
            var timeoutPolicy = GetTimeoutPolicyAsync();

            timeoutPolicy.ExecuteAsync(async () =>
            {
                GetAllDeviceConfigurationsValues(boxCodeAndSerialProduct, compId, result);
                _isConnectionLost = false;
            }).Wait();

            status = PQZStatus.OK;
            return result;
        }
        #endregion
    }

}
