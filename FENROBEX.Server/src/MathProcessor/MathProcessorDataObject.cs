/*
 * Carries one chunk of raw measurement data together with what is needed to process it: the
 * requested standard parameters and a flag for each, channel configurations, signal-to-channel and
 * feeder-to-network maps, topology, reference-channel maps and a set of numeric and boolean
 * settings. The constructor stores most collections as the caller's own instances but copies the
 * topology and both reference-channel dictionaries. It also sets defaults such as a 50.0 base
 * frequency. Callers then set further properties and register parameters through
 * AddRequestedParameter, which keeps the parameter list and the flag dictionary in step. The time
 * properties read through to the raw chunk on every access, and GetSizeInBytes totals the sizes of
 * the chunk, the parameters and the channel configurations.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Binary.Chunks.Data;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Server.MathProcessor.Utils;
using FENROBEX.Server.MathProcessor.Utils.CycleBuild;
using TelroLor;

namespace FENROBEX.Server.MathProcessor
{
    /// <summary>
    /// Mostly get/set properties over the fields below. Getters hand out the stored collection
    /// instances themselves, so a caller that modifies a returned list or dictionary changes this
    /// object's state.
    /// </summary>
    public class MathProcessorDataObject
    {
        /// <summary>
        /// The three Class A collections and the current-channel list start empty in the
        /// constructor and are filled only through their public properties.
        /// </summary>
        private HashSet<SignalIdentifier> _virtualChannelSignalsClassA;
        private HashSet<SignalIdentifier> _netFeedBasedOnVirtualChannelsSignalsClassA;
        private Dictionary<SignalIdentifier, VirtualSignalInfo> _netFeedSignalsInfoClassA;
        private List<uint> _currentChannels;

        /// <summary>
        /// Stored as the caller's own instance rather than a copy, so changes the caller makes
        /// afterwards are visible here.
        /// </summary>
        private Dictionary<uint, uint> _feederToNetwork;

        private VirtualToPhysicalChannelsMappingWithStartEndTime _virtualChannelToPhisicalChannels;

        #region Private Data Members

        /// <summary>
        /// Source of StartTime, EndTime, StartTimeDT, EndTimeDT and Duration. Those properties
        /// dereference it on each read, so they throw NullReferenceException while it is null.
        /// </summary>
        private ChunkData _rawData;
        /// <summary>
        /// When filled through AddRequestedParameter this list matches the keys of
        /// _isInitCollectionsBeforeCalculations. Either setter can replace one collection without
        /// the other.
        /// </summary>
        private List<StandardMeasurementParameter> _requestedCalculations;
        private MeasurementParameterAndValuesContainer _computedSignals;
        /// <summary>
        /// Keyed by the same (uint, Guid) tuple shape that _netFeedToChannels and both
        /// reference-channel maps hold as values, so a value taken from those maps can be used
        /// directly as a key here.
        /// </summary>
        private Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel> _channelsConfigurations;

        private Dictionary<SignalIdentifier, Tuple<uint, Guid>> _netFeedToChannels;

        /// <summary>
        /// Private copy of the constructor argument; the TopologyDictionary setter replaces it with
        /// the caller's instance.
        /// </summary>
        private Dictionary<uint, TopologyEnum> _topologyDictinary;
        private double _baseFrequency;
        /// <summary>
        /// Null until assigned through FreqChannel.
        /// </summary>
        private uint? _freqChannel;
        /// <summary>
        /// Both reference-channel maps are copied in the constructor, so later additions to the
        /// caller's dictionaries do not appear here.
        /// </summary>
        private Dictionary<uint, Tuple<uint, Guid>> _feederToReferenceChannelNeededFundamentalAngleCBC;
        private Dictionary<uint, Tuple<uint, Guid>> _feederToReferenceChannelNeededFundamentalAngleClassA;
        private int _numOfPoints;
        private int _numberOfSamplesForWavePerCycle;
        private bool _isTenMinutesSyncTimeNeeded;
        private bool _isBinaryComputedSignalNeeded;
        private bool _isVoltageChannelGrounded;
        private bool _isForceHalfCycleWaveformCalc;
        /// <summary>
        /// One flag per requested parameter, written by AddRequestedParameter together with
        /// _requestedCalculations.
        /// </summary>
        private Dictionary<StandardMeasurementParameter, bool> _isInitCollectionsBeforeCalculations;
        private bool _doFlash;

        #endregion

        #region C'Tor

        /// <summary>
        /// A null topologyDictionary makes the foreach throw NullReferenceException, and a null
        /// reference-channel map makes the Dictionary copy constructor throw ArgumentNullException.
        /// The other arguments are stored as given, including null.
        /// </summary>
        public MathProcessorDataObject(ChunkData rawData, Dictionary<SignalIdentifier, Tuple<uint, Guid>> electricalToChannels,
                                       Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel> channelsConfigurations,
                                       Dictionary<uint, uint> feederToNetwork,
                                       Dictionary<uint, TopologyEnum> topologyDictionary,
                                       VirtualToPhysicalChannelsMappingWithStartEndTime virtualToPhisicalChannelMapping,
                                       Dictionary<uint, Tuple<uint, Guid>> feederToReferenceChannelNeededFundamentalAngleCBC,
                                       Dictionary<uint, Tuple<uint, Guid>> feederToReferenceChannelNeededFundamentalAngleClassA
                                       )
        {
            _rawData = rawData;
            _requestedCalculations = new List<StandardMeasurementParameter>();
            _computedSignals = new MeasurementParameterAndValuesContainer();
            _netFeedToChannels = electricalToChannels;
            _channelsConfigurations = channelsConfigurations;
            // Copied entry by entry. Add cannot meet a duplicate key because the source is itself
            // a dictionary.
            _topologyDictinary = new Dictionary<uint, TopologyEnum>();
            foreach (KeyValuePair<uint, TopologyEnum> kvp in topologyDictionary)
            {
                _topologyDictinary.Add(kvp.Key, kvp.Value);
            }
            _feederToNetwork = feederToNetwork;
            _feederToReferenceChannelNeededFundamentalAngleCBC =
                new Dictionary<uint, Tuple<uint, Guid>>(feederToReferenceChannelNeededFundamentalAngleCBC);
            _feederToReferenceChannelNeededFundamentalAngleClassA =
                new Dictionary<uint, Tuple<uint, Guid>>(feederToReferenceChannelNeededFundamentalAngleClassA);


            // Defaults that callers may override through the properties after construction.
            _baseFrequency = 50.0;
            _isBinaryComputedSignalNeeded = false;
            _isTenMinutesSyncTimeNeeded = false;
            _isForceHalfCycleWaveformCalc = false;

            _numOfPoints = 0;
            _numberOfSamplesForWavePerCycle = -1;
            _isInitCollectionsBeforeCalculations = new Dictionary<StandardMeasurementParameter, bool>();
            _virtualChannelToPhisicalChannels = virtualToPhisicalChannelMapping;
            _netFeedBasedOnVirtualChannelsSignalsClassA = new HashSet<SignalIdentifier>();
            _virtualChannelSignalsClassA = new HashSet<SignalIdentifier>();
            _netFeedSignalsInfoClassA = new Dictionary<SignalIdentifier, VirtualSignalInfo>();
            _currentChannels = new List<uint>();

        }

        /// <summary>
        /// These auto-properties, like those after the property region, are never set by the
        /// constructor and start at their type defaults (Guid.Empty, false, 0, null).
        /// </summary>
        public Guid CurrComponentID { get; set; }
        public bool IsLastDataObject { get; set; }
        public bool IsFirstDataObject { get; set; }

        public long RequestEndTime { get; set; }
        public long RequestStartTime { get; set; }

        public BuildersCollections Builders { get; set; }

        public CalculatedParametersCollections CalculateParametersCollections { get; set; }

        public bool IsManyHarmonics { get; set; }
        #endregion 

        #region Public Properties
        public Dictionary<SignalIdentifier, VirtualSignalInfo> NetFeedSignalsInfoClassA
        {
            get
            {
                return _netFeedSignalsInfoClassA;
            }
            set
            {
                _netFeedSignalsInfoClassA = value;
            }
        }
        public HashSet<SignalIdentifier> VirtualChannelSignalsClassA
        {
            get
            {
                return _virtualChannelSignalsClassA;
            }
            set
            {
                _virtualChannelSignalsClassA = value;
            }
        }

        public HashSet<SignalIdentifier> NetFeedBasedOnVirtualChannelsSignalsClassA
        {
            get
            {
                return _netFeedBasedOnVirtualChannelsSignalsClassA;
            }
            set
            {
                _netFeedBasedOnVirtualChannelsSignalsClassA = value;
            }
        }
        public VirtualToPhysicalChannelsMappingWithStartEndTime VirtualChannelToPhisicalChannelsAndFactors
        { 
            get
            {
                return _virtualChannelToPhisicalChannels;
            }
            set
            {
                _virtualChannelToPhisicalChannels = value;
            }
        }

        public Dictionary<uint, uint> FeederToNetwork
        {
            get
            {
                return _feederToNetwork;
            }
            set
            {
                _feederToNetwork = value;
            }
        }

        public uint? FreqChannel
        {
            get
            {
                return _freqChannel;
            }
            set
            {
                _freqChannel = value;
            }
        }

        public Guid FreqCompID { get; set; }

        public bool DoFlash
        {
            get { return _doFlash; }
            set { _doFlash = value; }
        }

        public Dictionary<StandardMeasurementParameter, bool> InitCollectionsBeforeCalculations
        {
            get
            {
                return _isInitCollectionsBeforeCalculations;
            }
            set
            {
                _isInitCollectionsBeforeCalculations = value;
            }
        }

        public bool IsTake2CycleForFrequencyToSync { get; set; }

        public bool IsTenMinutesSyncTimeNeeded
        {
            get
            {
                return _isTenMinutesSyncTimeNeeded;
            }
            set
            {
                _isTenMinutesSyncTimeNeeded = value;
            }
        }

        public bool IsForceHalfCycleWaveformCalculation
        {
            get
            {
                return _isForceHalfCycleWaveformCalc;
            }
            set
            {
                _isForceHalfCycleWaveformCalc = value;
            }
        }

        public bool IsBinaryComputedSignalNeeded
        {
            get
            {
                return _isBinaryComputedSignalNeeded;
            }
            set
            {
                _isBinaryComputedSignalNeeded = value;
            }
        }

        /// <summary>
        /// Assigning here drops the private copy made in the constructor; from then on this object
        /// shares the caller's dictionary.
        /// </summary>
        public Dictionary<uint, TopologyEnum> TopologyDictionary
        {
            get
            {
                return _topologyDictinary;
            }
            set
            {
                _topologyDictinary = value;
            }
        }

        public double BaseFrequency
        {
            get
            {
                return _baseFrequency;
            }
            set
            {
                _baseFrequency = value;
            }
        }

        public int NumberOfPoints
        {
            get
            {
                return _numOfPoints;
            }
            set
            {
                _numOfPoints = value;
            }
        }

        public int NumberOfSamplesForWavePerCycle
        {
            get
            {
                return _numberOfSamplesForWavePerCycle;
            }
            set
            {
                _numberOfSamplesForWavePerCycle = value;
            }
        }

        public List<StandardMeasurementParameter> RequestedCalculations
        {
            get
            {
                return _requestedCalculations;
            }
            set
            {
                _requestedCalculations = value;
            }
        }

        public ChunkData RawData
        {
            get
            {
                return _rawData;
            }
            set
            {
                _rawData = value;
            }
        }

        /// <summary>
        /// Converted from the raw chunk's start time on every read, so assigning RawData changes
        /// the result at once.
        /// </summary>
        public long StartTime
        {
            get
            {
                return _rawData.StartTime.TicksTelroLor;
            }
        }

        public long EndTime
        {
            get
            {
                return _rawData.EndTime.TicksTelroLor;
            }
        }

        public PQZDateTime StartTimeDT
        {
            get
            {
                return _rawData.StartTime;
            }
        }

        public PQZDateTime EndTimeDT
        {
            get
            {
                return _rawData.EndTime;
            }
        }

        public PQZTimeSpan Duration
        {
            get
            {
                return _rawData.DurationTS;
            }
        }

        public Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel> ChannelsConfigurations
        {
            get
            {
                return _channelsConfigurations;
            }
            set
            {
                _channelsConfigurations = value;
            }
        }

        public Dictionary<SignalIdentifier, Tuple<uint, Guid>> NetFeedToChannels
        {
            get
            {
                return _netFeedToChannels;
            }
            set
            {
                _netFeedToChannels = value;
            }
        }
        public List<uint> CurrenttChannels
        {
            get
            {
                return _currentChannels;
            }
            set
            {
                _currentChannels = value;
            }
        }

        public Dictionary<uint, Tuple<uint, Guid>> FeederToReferenceChannelNeededFundamentalAngleCBC
        {
            get
            {
                return _feederToReferenceChannelNeededFundamentalAngleCBC;
            }
            set
            {
                _feederToReferenceChannelNeededFundamentalAngleCBC = value;
            }
        }

        public Dictionary<uint, Tuple<uint, Guid>> FeederToReferenceChannelNeededFundamentalAngleClassA
        {
            get
            {
                return _feederToReferenceChannelNeededFundamentalAngleClassA;
            }
            set
            {
                _feederToReferenceChannelNeededFundamentalAngleClassA = value;
            }
        }
        #endregion //Public Properties

        public uint A2DFactor { get; set; }
        public float MinRangeFreqChannel { get; set; }
        public float MaxRangeFreqChannel { get; set; }
        public bool IsExistsClassAParameter { get; set; }

        public ConfigurationsOfChannel FrequencyChannelConfiguration { get; set; }

        public BaseFrequencyEnum FreqNominalEnum { get; set; }

        /// <summary>
        /// Appends the parameter to the request list and records its flag. If the dictionary
        /// already holds an equal parameter, the second Add throws ArgumentException after the
        /// first Add has already put it in the list.
        /// </summary>
        public void AddRequestedParameter(StandardMeasurementParameter requestCalc, bool isBuildCollectionsBeforeCalculation)
        {
            _requestedCalculations.Add(requestCalc);
            _isInitCollectionsBeforeCalculations.Add(requestCalc, isBuildCollectionsBeforeCalculation);
        }

        /// <summary>
        /// Forwards the wanted window to the raw chunk's own TrimData and always passes true as the
        /// third argument.
        /// </summary>
        public void TrimData(long wnardSartTime, long wnatedEndTime)
        {
            _rawData.TrimData(wnardSartTime, wnatedEndTime, true);
        }

        /// <summary>
        /// Example: a chunk of 1000 bytes, two requested parameters of 40 bytes each added through
        /// AddRequestedParameter, and three channel configurations of 20 bytes each give 1000 + 80
        /// + 2×41 + 3×21 = 1225. The maps, Class A sets and settings are not counted.
        /// </summary>
        public long GetSizeInBytes()
        {
            long sizeInBytes = 0;
            sizeInBytes += _rawData.GetSizeInBytes();
            foreach (StandardMeasurementParameter x in _requestedCalculations)
            {
                sizeInBytes += x.GetSizeInBytes();
            }
            // A parameter registered through AddRequestedParameter is in both the list and this
            // dictionary, so it is counted twice: once above and once here with one extra byte.
            foreach (StandardMeasurementParameter x in _isInitCollectionsBeforeCalculations.Keys)
            {
                sizeInBytes += x.GetSizeInBytes() + 1;
            }
            // Each channel configuration also adds one extra byte on top of its own size.
            foreach (ConfigurationsOfChannel x in _channelsConfigurations.Values)
            {
                sizeInBytes += x.GetSizeInBytes() + 1;
            }
            return sizeInBytes;
        }
    }
}
