/*
 * Turns a COMTRADE configuration stream and data stream into a FENROBEXRecordsContainer, writes
 * COMTRADE streams from such a container, and checks a configuration/data pair before import. Each
 * import path parses the configuration first, then parses the data as ASCII or binary according to
 * the parsed configuration, and then converts the result to records. GetNextRecord depends on
 * InitiateEngine having stored the two readers in fields. ValidateConfAndeData overwrites those
 * same fields, and both methods dispose the readers and set them to null when they finish.
 * Progress moves to 20 after the configuration is parsed and to 100 at the end, and
 * HandleProgressChanged reports each step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using FENROBEX.Data.Common;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Exceptions;
using FENROBEX.ComtradeEngine.Emuns;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using TelroLor;
using System.Globalization;
using FENROBEX.Data.Configurations.SystemElectricalMapping;

namespace FENROBEX.ComtradeEngine
{
    public partial class FENROBEXComtradeEngine
    {
        private const int NUMBER_OF_MIN_PARAMS_IN_ANALOGUE_CHANNEL = 5;
        private const int NUMBER_OF_MIN_PARAMS_IN_DIGITAL_CHANNEL = 3;
        private const int NUMBER_OF_MAX_PARAMS_IN_DIGITAL_CHANNEL = 5;
        private const int EOF_CHAR = 26;
        private const float FREQ_MULT_FACTOR = 100;
        private const int NUM_OF_ALL_HARMONICS = 512;
        private const int NUM_OF_PARAMS_PER_CYCLE_IN_HARMONIC = 2;
        private const int FIRST_DIGITAL_CHANNEL_NUMBER = 100;
        private const int A2D_NORMALIZATION_FACTOR = 2;
        private const int A2D_NORMALIZATION_ANALOG_FACTOR = 16;
        private const double MINIMUM_PERCENTAGE_FOR_REQUENCY = 10.0;

        private const string CHANNEL_DIGITAL_INPUT = "DIN";
        private const string CHANNEL_DIGITAL_OUTPUT = "DOUT";
        private const string SPECIAL_WORD_FOR_OMICRON_COMTRADES = "RELAY";
        private const string SPECIAL_WORD_FOR_SIEMENS_COMTRADES = "SAMPLING";

        private const uint FREQUENCY_CHANNNEL = 1000;
        private const int MISSING_ANALOG_DATA_VALUE = 99999;

        /// <summary>
        /// A one-minute margin, held as a PQZTimeSpan.
        /// </summary>
        private readonly PQZTimeSpan MARGINE_FOR_CONFIGURATION = PQZTimeSpan.FromMinutes(1);

        /// <summary>
        /// Candidate nominal frequencies in hertz.
        /// </summary>
        private readonly List<double> OPTIONAL_FREQUENCY_NOMINAL = new List<double>() { 16.6, 50.0, 60.0, 200.0, 400.0 };


        /// <summary>
        /// Holds the invariant culture, not the thread's culture, despite its name.
        /// </summary>
        private CultureInfo CurrentCulture = CultureInfo.InvariantCulture;

        /// <summary>
        /// Both readers are null before InitiateEngine runs and after GetNextRecord or
        /// ValidateConfAndeData has finished with them; GetNextRecord treats two null readers as
        /// "no more records".
        /// </summary>
        private StreamReader _confReader;
        private StreamReader _dataReader;
        private double _progress;

        private Dictionary<string, NetworkFeeder> _feederNetworkNameToID; //The ID is the channel number in comtrade
        private Dictionary<TagConfigEnum, List<NetworkFeeder>> _tagToFeederNetwork;
        private Dictionary<NetworkFeeder, List<TagConfigEnum>> _networkFeederToTagList; 
        /// <summary>
        /// The network feeder and feeder counters both start at 1 in the constructor.
        /// </summary>
        private uint _lastNetworkFeeder;
        private uint _lastFeeder;
        private bool _isL1Exissts;
        private bool _isL12Exissts;
        private bool _isSinglePhaseExists;
        private bool _isDeltaPhaseExists;
        private bool _isDeltaCurrentExists;
        private TopologyEnum _topology;
        /// <summary>
        /// Holds the status that ValidateConfAndeData builds up: each check may overwrite it, and
        /// the method returns the last value.
        /// </summary>
        private PQZStatus _returnStatus;
        private bool _useFrequenctTracker;

        /// <summary>
        /// Set by StopTask; CreateCOMTRADEFilesFromPQZ checks it before building the COMTRADE data
        /// and again before writing the configuration.
        /// </summary>
        private bool _stopTask;
        private bool _isSaveInLocalTime;
        /// <summary>
        /// Defaults to the machine's local zone; InitiateEngine replaces it only when local-time
        /// saving is requested and a zone ID is given.
        /// </summary>
        private TimeZoneInfo _timeZoneInfo;
        private bool _isSaveOnlyBinaryConfigurations;

        private SystemElectricalMappingByTime _systemElectricalMap;

        #region c'tor
        /// <summary>
        /// Defaults: WYE topology, frequency tracker on, no phase or delta flags set, times not
        /// saved in local time, empty feeder maps.
        /// </summary>
        public FENROBEXComtradeEngine()
        {
            _progress = 0;
            _stopTask = false;
            _feederNetworkNameToID = new Dictionary<string, NetworkFeeder>();
            _networkFeederToTagList = new Dictionary<NetworkFeeder, List<TagConfigEnum>>();
            _tagToFeederNetwork = new Dictionary<TagConfigEnum, List<NetworkFeeder>>();
            _lastNetworkFeeder = 1;
            _lastFeeder = 1;
            _topology = TopologyEnum.WYE;
            _useFrequenctTracker = true;
            _isL1Exissts = false;
            _isL12Exissts = false;
            _isSinglePhaseExists = false;
            _isDeltaPhaseExists = false;
            _isDeltaCurrentExists = false;
            _isSaveInLocalTime = false;
            _timeZoneInfo = TimeZoneInfo.Local;
            _isSaveOnlyBinaryConfigurations = false;


        }
        #endregion

        /// <summary>
        /// Must run before GetNextRecord. It wraps both streams in readers and stores the options.
        /// TimeZoneInfo.FindSystemTimeZoneById throws if the ID is not known on the machine, and
        /// InitiateEngine does not catch that exception.
        /// </summary>
        public void InitiateEngine(Stream configurationStream, Stream dataStream, bool userFrequencyTracker, bool isSaveInLocalTime, string timeZoneID, SystemElectricalMappingByTime systemElectricalMap, bool isSaveOnlyBinaryConfigurations = false)
        {
            _confReader = new StreamReader(configurationStream);
            _dataReader = new StreamReader(dataStream);
            _useFrequenctTracker = userFrequencyTracker;
            _isSaveInLocalTime = isSaveInLocalTime;
            if (_isSaveInLocalTime && !string.IsNullOrEmpty(timeZoneID))
            {
                _timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(timeZoneID);
            }
            _isSaveOnlyBinaryConfigurations = isSaveOnlyBinaryConfigurations;
            _systemElectricalMap = systemElectricalMap;
        }

        /// <summary>
        /// Percentage from 0 to 100, set only at fixed milestones rather than measured
        /// continuously.
        /// </summary>
        public double Progress
        {
            get { return _progress; }
        }

        public event ProgressChangedHanler ProgressChange;

        /// <summary>
        /// Returns one records container per InitiateEngine call: the finally block disposes and
        /// clears both readers, so a second call logs "No more records" and returns null.
        /// </summary>
        public FENROBEXRecordsContainer GetNextRecord(out List<string> log)
        {
            log = new List<string>();

            //if we have already parsed configuration and data ---> return null
            if (_confReader == null && _dataReader == null)
            {
                log.Add("No more records");
                return null;
            }

            FENROBEXRecordsContainer recordsContainer = null;
            try
            {
                COMTRADEParsedConfAndData comtradeConfAndData;

                #region Read and Parse configuration
                try
                {
                    comtradeConfAndData = this.ParseConfigurationFile(_confReader);
                    // 20 marks the end of configuration parsing; no step in this method sets a
                    // value between 20 and 100.
                    _progress = 20;
                    HandleProgressChanged();
                }

                catch (Exception ex)
                {
                    throw new ParsingException("Unable to parse configuration file " + ex.Message);
                }
                #endregion


                #region Read and Parse Data data
                // The configuration decides the data format, so it has to be parsed before the
                // data; the data parsers fill comtradeConfAndData through ref.
                if (comtradeConfAndData.DataFileType == DataFileType.ASCII)
                {
                    try
                    {
                        ParseAsciiData(_dataReader, ref comtradeConfAndData);
                    }
                    catch (Exception ex)
                    {
                        throw new ParsingException("Unable to parse ascii data file, " + ex.Message);
                    }
                }
                else
                {
                    try
                    {
                        ParseBinaryData(_dataReader, ref comtradeConfAndData);
                    }
                    catch (Exception ex)
                    {
                        throw new ParsingException("Unable to parse binary data file, " + ex.Message);
                    }
                }
                #endregion

                #region Convert to FENROBEXRecordsContainer
                recordsContainer = ConvertCOMTRADEConfAndDataToRecordsContainer(comtradeConfAndData);
                #endregion
            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs on success and on failure. StreamReader.Dispose also closes the underlying
                // streams, so the caller's streams cannot be reused afterwards. Progress is
                // reported as 100 even when parsing threw.
                _confReader.Dispose();
                _dataReader.Dispose();

                _confReader = null;
                _dataReader = null;

                _progress = 100;
                HandleProgressChanged();
            }

            return recordsContainer;
        }

        /// <summary>
        /// Unlike GetNextRecord, it builds its own local readers, does not dispose them, and leaves
        /// the reader fields untouched. It sets log to null instead of an empty list, and accepts
        /// only ASCII data; a binary data file throws NotSupportedException.
        /// </summary>
        public FENROBEXRecordsContainer CreateRecordsFromCOMTRADEConfAndData(Stream configurationStream, Stream dataStream, out List<string> log)
        {

            log = null;
            _progress = 0;

            StreamReader configurationReader = new StreamReader(configurationStream);
            StreamReader dataReader = new StreamReader(dataStream);

            #region Read and Parse configruation
            COMTRADEParsedConfAndData comtradeConfAndData;
            try
            {
                comtradeConfAndData = ParseConfigurationFile(configurationReader);
                _progress = 20;
                HandleProgressChanged();
            }

            catch (Exception ex)
            {
                // The failure paths set progress to 100 without calling HandleProgressChanged, so
                // subscribers are not told about it.
                _progress = 100;
                throw new ParsingException("Unable to parse configuration file " + ex.Message);
            }
            #endregion


            #region Read and Parse Data data
            if (comtradeConfAndData.DataFileType == DataFileType.ASCII)
            {
                try
                {
                    ParseAsciiData(dataReader, ref comtradeConfAndData);

                }
                catch (Exception ex)
                {
                    _progress = 100;
                    throw new ParsingException("Unable to parse ascii data file. " + ex.Message);
                }

            }
            else
            {
                _progress = 100;
                throw new NotSupportedException("Binary data file not supported yet");
            }
            #endregion

            #region Convert to FENROBEXRecordsContainer
            FENROBEXRecordsContainer recordsContainer = ConvertCOMTRADEConfAndDataToRecordsContainer(comtradeConfAndData);
            #endregion
            _progress = 100;
            HandleProgressChanged();
            return recordsContainer;
        }
        


        /// <summary>
        /// A null or empty records container produces an empty configuration; otherwise the
        /// configuration is built from the records and the channel mapping. Progress reaches 100
        /// once the data is built, before the configuration is written.
        /// </summary>
        public void CreateCOMTRADEFilesFromPQZ(string comtradeConfiguration, FENROBEXRecordsContainer PQZrecords, SystemElectricalMappingByTime channelsMappingByTime, Stream configurationStream, Stream dataStream, out List<string> log)
        {
            _progress = 0;
            log = null;
            #region Create COMTRADE configuration
            if (_stopTask)
                return;

            COMTRADEParsedConfAndData COMTRADEconfigurationAndData;
            if (PQZrecords == null || PQZrecords.RecordsCount == 0)
            {
                COMTRADEconfigurationAndData = this.CreateEmptyConfigurationAndData(comtradeConfiguration);
            }
            else
            {
                // dataStream is passed by ref only on this path; the empty-configuration path does
                // not receive it.
                COMTRADEconfigurationAndData = this.CreateComtradeConfAndDataFromPQZRecordsContainer(comtradeConfiguration, channelsMappingByTime, PQZrecords, ref dataStream);
            }
            
            #endregion
            _progress = 100;
            HandleProgressChanged();

            if (_stopTask)
                return;

            #region Write COMTRADE configuration
            // configurationStream goes by ref into the writer; this method never disposes either
            // stream.
            this.WriteComtradeConfiguration(ref configurationStream, COMTRADEconfigurationAndData);
            #endregion
        }

        /// <summary>
        /// Parses only the configuration and converts it to records; dataStream is wrapped in a
        /// reader and disposed but never read. It returns FAIL_TO_PARSE_CONFIG_FILE if parsing
        /// throws. It returns PARSED_PARTLY if any channel that is not skipped has an unknown tag
        /// or a physical voltage or current tag, or has a primary factor below its secondary factor
        /// while its factor identifier is neither NONE nor p. A later conversion error overwrites
        /// PARSED_PARTLY.
        /// </summary>
        public PQZStatus ValidateConfAndeData(Stream configurationStream, Stream dataStream, out ConfigurationParameterAndValueContainer configurations, out PQZDateTime configurationTime)
        {
            _confReader = new StreamReader(configurationStream);
            _dataReader = new StreamReader(dataStream);
            COMTRADEParsedConfAndData comtradeConfAndData = null;
            _returnStatus = PQZStatus.OK;

            configurations = null;
            configurationTime = PQZDateTime.MinValue;
            try
            {
                try
                {
                    comtradeConfAndData = ParseConfigurationFile(_confReader);

                    #region check reports: VRms_Phys, IRms_Phys, QUANT1, QUANT2
                    foreach (var item in comtradeConfAndData.AnalogueSignals)
                    {
                        if (item.SkipChannel == true)
                            continue;
                        else if (item.ChannelIdentifier == ComtradeSignalsTags.Unknown ||
                                item.ChannelIdentifier == ComtradeSignalsTags.VOLTAGE_PHYSICAL ||
                                item.ChannelIdentifier == ComtradeSignalsTags.CURRENT_PHYSICAL ||
                                ((item.PrimaryFactor < item.SecondaryFactor) && (item.FactorIdentifier != FactorIdentifierEnum.NONE) && (item.FactorIdentifier != FactorIdentifierEnum.p /*pu*/)))
                            _returnStatus = PQZStatus.COMTRADE_CONFIG_FILE_PARSED_PARTLY;
                    }
                }
                catch (Exception)
                {
                    // Returning here still runs the outer finally block, so both readers are
                    // disposed and cleared.
                    return PQZStatus.COMTRADE_FAIL_TO_PARSE_CONFIG_FILE;
                }
                #endregion


                try
                {
                    // taking configurations from first record in records container 
                    FENROBEXRecordsContainer recordsContainer = ConvertCOMTRADEConfAndDataToRecordsContainer(comtradeConfAndData);
                    // Takes the first entry of the first record's time-to-configuration
                    // dictionary. An empty container, a first record that is not a
                    // BaseConfigurationRecord, or an empty dictionary throws, and the general
                    // catch below turns that into GENERAL_ERROR.
                    var timeToConfigurations = ((BaseConfigurationRecord)recordsContainer.GetRecord(0)).TimeToConfigurationContainerDictionary.First();
                    configurations = timeToConfigurations.Value;
                    configurationTime = timeToConfigurations.Key;
                }
                catch (ErrorException ex)
                {
                    // An ErrorException carries its own status, which replaces any earlier status.
                    _returnStatus = ex.ErrorStatus;
                }
                catch (Exception ex)
                {
                    // Any other exception is written to the Windows event log as a warning before
                    // the status becomes GENERAL_ERROR.
                    EventLog.WriteEntry("FENROBEX_5_Client", ex.Message, EventLogEntryType.Warning, 1000);
                    _returnStatus = PQZStatus.GENERAL_ERROR;
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                _confReader.Dispose();
                _dataReader.Dispose();

                _confReader = null;
                _dataReader = null;
            }
            return _returnStatus;
        }

        /// <summary>
        /// Sets the flag only; it does not interrupt a parse or conversion already running.
        /// </summary>
        public void StopTask()
        {
            _stopTask = true;
        }
    }
}
