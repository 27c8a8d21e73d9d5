/*
 * Builds, once per component, indexes of the measurement parameters a meter's configuration makes
 * available, and answers the step-by-step selection queries a chart or table UI makes: group,
 * channel or feeder, phase, calculation base, quantity and finally the parameter itself. The
 * constructor parses the electrical mapping first and then the standard parameter strings and a
 * custom parameter file, keeping only the quantities the filter accepts. Channel, network,
 * per-feeder, custom and the two frequency-group parameters land in six separate dictionaries that
 * every query reads. The map must exist before network parameters are added, because parameters
 * that cover a whole network are copied under each of that network's feeders. In most queries
 * CalculationBase.Selected acts as a wildcard over the stored bases.
 */
namespace FENROBEX.Client.Infrastructers.Data.Parameters
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using FENROBEX.Client.Infrastructers.Enums.MeasurementParameters;
    using FENROBEX.Client.Infrastructers.Utils;
    using FENROBEX.CommonUI.Enums;
    using FENROBEX.CommonUI.Utils;
    using FENROBEX.Data.Common;
    using FENROBEX.Data.Common.Extensions;
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Configurations.ElectricalMapping;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.Common.Units;
    using FENROBEX.Data.Measurements;
    using FENROBEX.Data.Measurements.CustomParameter;
    using FENROBEX.Data.Measurements.Enums;
    using FENROBEX.Data.Measurements.StandardParameter;
    using FENROBEX.PQZxml;
    using FENROBEX.Translator;

    #endregion // Using directives.

    /// <summary> Main container for client side.
    /// Contains all available parameters by current meter settings.
    /// </summary>
    public class ComponentAvailableParametersContainer
    {
        #region Fields
        
        /// <summary>
        /// Starting bounds for the harmonic range methods, which only ever narrow them: the minimum
        /// can only rise and the maximum can only fall. For example, parameters with ranges 2..40
        /// and 1..50 narrow 0..1023 to 2..40. With no matching parameters the range stays 0..1023.
        /// </summary>
        private const int DEFAULT_MIN_HARMONIC_RANGE = 0;
        private const int DEFAULT_MAX_HARMONIC_RANGE = 1023;

        /// <summary>
        /// Channel parameters grouped by their measurement group, filled by AddChannelParameter.
        /// Each list is created holding its first parameter, so a stored list is never empty. Adds
        /// are not checked for duplicates, so a parameter listed twice in the configuration appears
        /// twice in its list.
        /// </summary>
        private Dictionary<FENROBEX.Data.Measurements.Enums.Group, List<ChannelMeasurementParameter>> _groupToChannelParameterMapping;

        /// <summary>
        /// Network parameters keyed by feeder number, for parameters with a non-zero network
        /// number. A parameter whose feeder number is 0 is added under every feeder its network
        /// owns in the electrical map, so the same instance can sit in several lists.
        /// </summary>
        private Dictionary<uint, List<NetworkFeederMeasurementParameter>> _feederNumberToNetworkParameterMapping;

        /// <summary>
        /// Parameters whose network number is 0, keyed by their own feeder number, including feeder
        /// 0. Parameters of the two frequency groups never reach this map, because
        /// AddNetworkFeederParameter tests their group first.
        /// </summary>
        private Dictionary<uint, List<NetworkFeederMeasurementParameter>> _feederNumberToFeederParameterMapping;
       
        /// <summary>
        /// Custom parameters keyed by their group name string, filled by AddCustomParameter from
        /// the custom parameter file and, in real-time mode, from the min, max and average clones
        /// made of SampleAvg entries.
        /// </summary>
        private Dictionary<string, List<CustomMeasurementParameter>> _groupToCustomParameterMapping;

        /// <summary>
        /// Parameters of the FrequencyBased_CenterFrequencyCorrection group keyed by phase alone,
        /// with no feeder or network key. The query methods return them for any feeder number
        /// asked. The HashSet drops an add that the parameter type's own equality judges a
        /// duplicate.
        /// </summary>
        private Dictionary<PhaseMeasurementEnum, HashSet<NetworkFeederMeasurementParameter>> _phaseToFrequencyParametersMapping;

        /// <summary>
        /// Same layout as the map above, but for the
        /// FrequencyBased_CenterFrequencyCorrectionWhenSufficient group.
        /// IsNetworkFeederParametersExist consults only this phase map, and does so without chart
        /// filtering.
        /// </summary>
        private Dictionary<PhaseMeasurementEnum, HashSet<NetworkFeederMeasurementParameter>> _phaseToFrequencyByPhaseParametersMapping;
        
        /// <summary>
        /// Decides which quantities IsRequeredQuantity accepts while the indexes are built. It is
        /// fixed at construction, so changing the filter means building a new container.
        /// </summary>
        private readonly AvailableParameterQuantityFilter _quantityFilter;

        /// <summary>
        /// Parsed from the NetworkFeederMapping configuration string. It supplies channel names,
        /// types and units, feeder names, feeder-to-network lookups and the feeder list of each
        /// network, which is used to spread network-wide parameters.
        /// </summary>
        private SystemElectricalMap _systemElectricalMap;
        #endregion // Fields.

        #region Properties
        
        /// <summary>
        /// These identify the component the container describes. They are set only in the
        /// constructor, through private setters, and the indexing and query logic in this class
        /// does not read them.
        /// </summary>
        public string ServerURL { get; private set; }
        public Guid CompID { get; private set; }
        public PQZStatus Status { get; private set; } 

        #endregion // Properties.

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentAvailableParametersContainer"/> class.
        /// </summary>
        /// <param name="serverURL">
        /// Component URL.
        /// </param>
        /// <param name="compID">
        /// Component id.
        /// </param>
        /// <param name="pqzStatus">
        /// Status of server component.
        /// </param>
        /// <param name="configs">
        /// Configs container of configs by component id and deviceId.
        /// </param>
        /// <param name="rt"></param>
        /// <param name="quantityFilter"></param>
        public ComponentAvailableParametersContainer(string serverURL, Guid compID, PQZStatus pqzStatus, ConfigurationParameterAndValueContainer configs, bool rt, AvailableParameterQuantityFilter quantityFilter = AvailableParameterQuantityFilter.MinMaxAvg)
        {
            // The identity values are stored before InitData runs, so they are present even if
            // parsing logs errors.
            ServerURL = serverURL;
            CompID = compID;
            Status = pqzStatus;
            // This must be assigned before InitData, because IsRequeredQuantity reads the filter
            // while each parameter is being routed. The default filter is MinMaxAvg, which keeps
            // QMIN, QMAX and QAVG.
            _quantityFilter = quantityFilter;

            // All indexes are built here. None of the public members change them afterwards, so
            // the container is a snapshot of the configuration as it was at construction.
            InitData(configs, rt);
        }

        #endregion // Constructor.

        #region Data Initialization
        
        /// <summary> Initializes the specified data in container.
        /// </summary>
        /// <param name="configs"> The configs. </param>
        private void InitData(ConfigurationParameterAndValueContainer configs, bool isRT)
        {
            // The order is required. AddNetworkFeederParameter calls
            // _systemElectricalMap.TryGetFeeders for parameters that have a network number but
            // feeder number 0, so the map must be built before InitParameters routes any
            // parameter.
            InitNetworkFeederMapping(configs);
            InitParameters(configs, isRT);
        }

        private void InitNetworkFeederMapping(ConfigurationParameterAndValueContainer configs)
        {
            // With no configuration there is no mapping string to parse, so the map step is
            // skipped.
            if (configs == null)
            {
                return;
            }

            //get network feeder mapping
            string networkFeederMappingCfg = configs.GetConfigurationValue<string>(StandardConfigurationEnum.NetworkFeederMapping);
            // The raw configuration string goes straight to SystemElectricalMap, which does all
            // the parsing. Every channel and feeder lookup in this class goes through this one
            // instance.
            _systemElectricalMap = new SystemElectricalMap(networkFeederMappingCfg);
        }

        private void InitParameters(ConfigurationParameterAndValueContainer configs, bool isRT)
        {
            // The dictionaries are created before the null check. A container built without
            // configuration therefore has empty, not null, indexes, and its dictionary-based
            // queries return empty results.
            _groupToChannelParameterMapping = new Dictionary<FENROBEX.Data.Measurements.Enums.Group, List<ChannelMeasurementParameter>>();
            _feederNumberToNetworkParameterMapping = new Dictionary<uint, List<NetworkFeederMeasurementParameter>>();
            _feederNumberToFeederParameterMapping = new Dictionary<uint, List<NetworkFeederMeasurementParameter>>();
            _groupToCustomParameterMapping = new Dictionary<string, List<CustomMeasurementParameter>>();
            _phaseToFrequencyParametersMapping = new Dictionary<PhaseMeasurementEnum, HashSet<NetworkFeederMeasurementParameter>>();
            _phaseToFrequencyByPhaseParametersMapping = new Dictionary<PhaseMeasurementEnum, HashSet<NetworkFeederMeasurementParameter>>();

            if (configs == null)
            {
                return;
            }
            // Two independent inputs are read here: the list of standard parameter strings and the
            // path of the custom parameter file. The custom file is read further down even when
            // the standard list is missing or empty.
            ListValuesContainer<string> parametersList = configs.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.MeasurmentsParameters);
            string customParameterFile = configs.GetConfigurationValue<string>(StandardConfigurationEnum.CustomParametersPath);
            // A null or empty list skips only the standard parsing. Control still reaches the
            // custom parameter read after this block.
            if ((parametersList != null) && (parametersList.Count > 0))
            {
                List<string> parametersStringList = new List<string>(parametersList);
                List<MeasurementParameterBase> forAnalyzeList = new List<MeasurementParameterBase>();

                // First pass: each string is turned into parameter objects and collected.
                // Filtering and routing happen in a second pass, so a string that expands into
                // several parameters is filtered item by item.
                foreach (string param in parametersStringList)
                {
                    // Each string is parsed inside its own try. A string that fails to parse is
                    // logged and skipped, and the remaining strings are still processed.
                    try
                    {
                        // The factory may split one configuration string into several parameters.
                        // An empty result means the string was not split, and the fallback below
                        // builds exactly one parameter from it.
                        List<MeasurementParameterBase> splittedParameterList = MeasurementParameterFactory.GenerateListOfMeasurementParameters(param);
                        if (splittedParameterList.Count > 0)
                        {
                            forAnalyzeList.AddRange(splittedParameterList);
                        }
                        else
                        {
                            // The fallback always builds the parameter as FENROBEXType.Network,
                            // with the remaining arguments passed exactly as written. A string
                            // that is not split therefore ends up as a network parameter, provided
                            // the factory returns that type.
                            MeasurementParameterBase parameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(param, FENROBEXType.Network, null, true);
                            forAnalyzeList.Add(parameter);
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.LogException();
                    }
                }

                // add parameters
                foreach (MeasurementParameterBase param in forAnalyzeList)
                {
                    // Second pass: each collected parameter is checked against the quantity filter
                    // and routed by its runtime type. Channel parameters are tested first. Objects
                    // of any other type are not added here, since custom parameters come only from
                    // the separate file below.
                    try
                    {
                        // A throw from the filter or from an add is caught below, so one bad
                        // parameter does not stop the rest of the list.
                        if (IsRequeredQuantity(param))
                        {
                            if (param is ChannelMeasurementParameter)
                            {
                                AddChannelParameter(param);
                            }
                            else if (param is NetworkFeederMeasurementParameter)
                            {
                                AddNetworkFeederParameter(param);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.LogException();
                    }
                }
            }
            // Custom parameters come from the file path read above and are taken in full into a
            // list before routing. This read sits outside the try blocks, so an exception it
            // raises leaves the constructor.
            List<CustomMeasurementParameter> customParameterList = PQZxmlReader.ReadCustomMeasurmentsParameters(customParameterFile).ToList();
            foreach (CustomMeasurementParameter param in customParameterList)
            {
                // A custom parameter the filter accepts is stored unchanged.
                if (IsRequeredQuantity(param) == true)
                {
                    AddCustomParameter(param);
                }
                else if (isRT && param.Quantity == QuantityEnum.SampleAvg)
                {                    
                    // In real-time mode, a SampleAvg custom parameter that the filter rejected is
                    // not dropped. Three clones are stored instead, with QMIN, QMAX and QAVG, and
                    // the original is not added. With the default MinMaxAvg filter, one SampleAvg
                    // entry in group "X" becomes three entries in group "X". These clones skip the
                    // filter check, so they are added even under the Sum filter.
                    CustomMeasurementParameter min = param.Clone() as CustomMeasurementParameter;
                    min.Quantity = QuantityEnum.QMIN;
                    AddCustomParameter(min);

                    CustomMeasurementParameter max = param.Clone() as CustomMeasurementParameter;
                    max.Quantity = QuantityEnum.QMAX;
                    AddCustomParameter(max);

                    CustomMeasurementParameter avg = param.Clone() as CustomMeasurementParameter;
                    avg.Quantity = QuantityEnum.QAVG;
                    AddCustomParameter(avg);
                }
            }
        }

        /// <summary>
        /// Maps the container's filter to the set of quantities it accepts: MinMaxAvg takes QMIN,
        /// QMAX and QAVG; SampleOnly takes SampleAvg; SampleAvg takes SampleAvg and QAVG; Sum takes
        /// QSUM; MinMaxAvgSum takes QMIN, QMAX, QAVG and QSUM. For example, a QSUM parameter passes
        /// MinMaxAvgSum but fails MinMaxAvg.
        /// </summary>
        private bool IsRequeredQuantity(MeasurementParameterBase parameter)
        {
            switch (_quantityFilter)
            {
                case AvailableParameterQuantityFilter.MinMaxAvg:
                    if (parameter.Quantity == QuantityEnum.QMIN || parameter.Quantity == QuantityEnum.QMAX || parameter.Quantity == QuantityEnum.QAVG)
                    {
                        return true;
                    }
                    break;
                case AvailableParameterQuantityFilter.SampleOnly:
                    if (parameter.Quantity == QuantityEnum.SampleAvg)
                    {
                        return true;
                    }
                    break;
                case AvailableParameterQuantityFilter.SampleAvg:
                    if (parameter.Quantity == QuantityEnum.SampleAvg || parameter.Quantity == QuantityEnum.QAVG)
                    {
                        return true;
                    }
                    break;
                case AvailableParameterQuantityFilter.Sum:
                    if (parameter.Quantity == QuantityEnum.QSUM)
                    {
                        return true;
                    }
                    break;
                case AvailableParameterQuantityFilter.MinMaxAvgSum:
                    if (parameter.Quantity == QuantityEnum.QMIN || parameter.Quantity == QuantityEnum.QMAX || parameter.Quantity == QuantityEnum.QAVG || parameter.Quantity == QuantityEnum.QSUM)
                    {
                        return true;
                    }
                    break;
                // Any other filter value throws NotSupportedException, whose message carries the
                // parameter's quantity rather than the filter value. The constructor's loops catch
                // and log it, so that parameter is skipped.
                default:
                    throw new NotSupportedException(parameter.Quantity.ToString());
            }
            // Reached through a break when the filter is known but the quantity is not in its set.
            return false;
        }

        /// <summary>
        /// An overload that rebuilds every index from an already prepared sequence instead of from
        /// configuration. It resets all six dictionaries but does not touch _systemElectricalMap,
        /// so network-wide parameters still need a map that was built earlier. Unlike the
        /// configuration path, anything that is neither a channel nor a network feeder parameter is
        /// offered to AddCustomParameter, which ignores objects that are not custom parameters.
        /// </summary>
        private void InitParameters(IEnumerable<MeasurementParameterBase> parameters)
        {
            _groupToChannelParameterMapping = new Dictionary<FENROBEX.Data.Measurements.Enums.Group, List<ChannelMeasurementParameter>>();
            _feederNumberToNetworkParameterMapping = new Dictionary<uint, List<NetworkFeederMeasurementParameter>>();
            _feederNumberToFeederParameterMapping = new Dictionary<uint, List<NetworkFeederMeasurementParameter>>();
            _groupToCustomParameterMapping = new Dictionary<string, List<CustomMeasurementParameter>>();
            _phaseToFrequencyParametersMapping = new Dictionary<PhaseMeasurementEnum, HashSet<NetworkFeederMeasurementParameter>>();
            _phaseToFrequencyByPhaseParametersMapping = new Dictionary<PhaseMeasurementEnum, HashSet<NetworkFeederMeasurementParameter>>();

            foreach (MeasurementParameterBase param in parameters)
            {
                // Each parameter is handled inside its own try, so one failure is logged and the
                // rest of the sequence is still indexed.
                try
                {
                    if (IsRequeredQuantity(param))
                    {
                        if (param is ChannelMeasurementParameter)
                        {
                            AddChannelParameter(param);
                        }
                        else if (param is NetworkFeederMeasurementParameter)
                        {
                            AddNetworkFeederParameter(param);
                        }
                        else
                        {
                            AddCustomParameter(param);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
        }

        /// <summary>
        /// Appends a channel parameter to its group's list, creating the list holding the parameter
        /// on first use. The as-cast turns any other type into null, and that parameter is then
        /// ignored. There is no duplicate check.
        /// </summary>
        private void AddChannelParameter(MeasurementParameterBase param)
        {
            ChannelMeasurementParameter standardParam = param as ChannelMeasurementParameter;

            if (standardParam == null)
            {
                return;
            }

            if (!_groupToChannelParameterMapping.ContainsKey(standardParam.Group))
            {
                _groupToChannelParameterMapping[standardParam.Group] = new List<ChannelMeasurementParameter>() { standardParam };
            }
            else
            {
                _groupToChannelParameterMapping[standardParam.Group].Add(standardParam);
            }
        }

        /// <summary>
        /// Routes a network feeder parameter into exactly one index, or into several feeder lists
        /// for a network-wide parameter. The tests run in a fixed order. The two frequency groups
        /// go to the phase maps whatever their numbers. Otherwise, network 0 goes to the per-feeder
        /// map. Otherwise, feeder 0 is spread over the network's feeders. Otherwise, the parameter
        /// goes under its own feeder in the network map. A parameter with network 0 and feeder 0 is
        /// stored in the per-feeder map under key 0.
        /// </summary>
        private void AddNetworkFeederParameter(MeasurementParameterBase param)
        {
            NetworkFeederMeasurementParameter networkParameter = param as NetworkFeederMeasurementParameter;
            if (networkParameter == null)
            {
                return;
            }

            // Frequency-group parameters are keyed by phase only, so their feeder and network
            // numbers are not used for lookup anywhere in this class.
            if (networkParameter.Group == FENROBEX.Data.Measurements.Enums.Group.FrequencyBased_CenterFrequencyCorrection)
            {
                if (!_phaseToFrequencyParametersMapping.ContainsKey(networkParameter.Phase))
                {
                    _phaseToFrequencyParametersMapping[networkParameter.Phase] = new HashSet<NetworkFeederMeasurementParameter>() { networkParameter };
                }
                else
                {
                    _phaseToFrequencyParametersMapping[networkParameter.Phase].Add(networkParameter);
                }
            }
            else if (networkParameter.Group == FENROBEX.Data.Measurements.Enums.Group.FrequencyBased_CenterFrequencyCorrectionWhenSufficient)
            {
                if (!_phaseToFrequencyByPhaseParametersMapping.ContainsKey(networkParameter.Phase))
                {
                    _phaseToFrequencyByPhaseParametersMapping[networkParameter.Phase] = new HashSet<NetworkFeederMeasurementParameter>() { networkParameter };
                }
                else
                {
                    _phaseToFrequencyByPhaseParametersMapping[networkParameter.Phase].Add(networkParameter);
                }
            }
            else if (networkParameter.NetworkNumber == 0)
            {
                // Reached only for parameters with network number 0 that are outside the frequency
                // groups.
                if (!_feederNumberToFeederParameterMapping.ContainsKey(networkParameter.FeederNumber))
                {
                    _feederNumberToFeederParameterMapping[networkParameter.FeederNumber] = new List<NetworkFeederMeasurementParameter>() { networkParameter };
                }
                else
                {
                    _feederNumberToFeederParameterMapping[networkParameter.FeederNumber].Add(networkParameter);
                }
            }
            else if (networkParameter.FeederNumber == 0)
            {
                // A parameter with a network number but feeder 0 covers the whole network. For
                // network 2, whose map lists feeders 5 and 6, the same instance is appended to the
                // lists of feeders 5 and 6. If the map has no feeders for that network, the
                // parameter is not stored anywhere.
                List<uint> feederNumbers = null;
                if (_systemElectricalMap.TryGetFeeders(networkParameter.NetworkNumber, out feederNumbers))
                {
                    foreach (uint feederNumber in feederNumbers)
                    {
                        if (!_feederNumberToNetworkParameterMapping.ContainsKey(feederNumber))
                        {
                            _feederNumberToNetworkParameterMapping[feederNumber] = new List<NetworkFeederMeasurementParameter>() { networkParameter };
                        }
                        else
                        {
                            _feederNumberToNetworkParameterMapping[feederNumber].Add(networkParameter);
                        }
                    }
                }
            }
            else
            {
                // Both numbers are non-zero here, so the parameter goes into the network map under
                // its own feeder number, next to any network-wide parameters spread onto that
                // feeder.
                if (!_feederNumberToNetworkParameterMapping.ContainsKey(networkParameter.FeederNumber))
                {
                    _feederNumberToNetworkParameterMapping[networkParameter.FeederNumber] = new List<NetworkFeederMeasurementParameter>() { networkParameter };
                }
                else
                {
                    _feederNumberToNetworkParameterMapping[networkParameter.FeederNumber].Add(networkParameter);
                }
            }
        }

        /// <summary> Determines whether standard parameters exist. </summary>
        /// <param name="chartType"> Type of the chart. </param>
        /// <returns> True if exist any supported standard parameters. </returns>
        public bool IsChannelParametersExist(ChartDisplayType chartType)
        {
            // Copies the group keys to a list, then lets CommonChartUtils keep only the groups
            // that suit the chart type. The result is true when at least one group remains.
            IEnumerable<FENROBEX.Data.Measurements.Enums.Group> supportedGroups = _groupToChannelParameterMapping.Keys.ToList();
            supportedGroups = CommonChartUtils.FilterMeasurementGroupsByChartType(chartType, supportedGroups);
            if ((supportedGroups != null) && (supportedGroups.Count() > 0))
            {
                return true;
            }

            return false;
        }

        /// <summary> Gets the supported standard parameters groups. </summary>
        /// <param name="chartType"> Type of the chart. </param>
        /// <returns> Supported standard parameters groups by <see cref="Group"/> enumeration. </returns>
        public IEnumerable<FENROBEX.Data.Measurements.Enums.Group> GetSupportedChannelParametersGroups(ChartDisplayType chartType = ChartDisplayType.All)
        {
            // The keys are copied into a new list, so removing DCChannel below does not affect the
            // dictionary. For the 16-result simple table, the presence of Rms_new makes the result
            // the single group Rms_VllAvg, whatever other groups exist.
            List<FENROBEX.Data.Measurements.Enums.Group> result = _groupToChannelParameterMapping.Keys.ToList();
            if (chartType == ChartDisplayType.StandardParameter16ResultsSimpleTable
                && result.Contains(FENROBEX.Data.Measurements.Enums.Group.Rms_new))
            {
                return new List<FENROBEX.Data.Measurements.Enums.Group>() { FENROBEX.Data.Measurements.Enums.Group.Rms_VllAvg };
            }
            // DCChannel is hidden only when every DC parameter is on a channel the map reports as
            // FeederV. A single DC parameter on an unknown channel, or on a channel of another
            // type, keeps the group. For example, channels 1 and 2 both FeederV remove it, while 1
            // FeederV and 3 unmapped keep it.
            if (result.Contains(FENROBEX.Data.Measurements.Enums.Group.DCChannel))
            {
                List<ChannelMeasurementParameter> dcParams = _groupToChannelParameterMapping[FENROBEX.Data.Measurements.Enums.Group.DCChannel];
                bool isAllPassesFeederV = true;
                foreach (ChannelMeasurementParameter dc in dcParams)
                {
                    ChannelTypeEnum channelType;
                    if (!_systemElectricalMap.TryGetChannelType(dc.ChannelNumber, out channelType) || channelType != ChannelTypeEnum.FeederV)
                    {
                        isAllPassesFeederV = false;
                        break;
                    }
                }
                if (isAllPassesFeederV)
                {
                    result.Remove(FENROBEX.Data.Measurements.Enums.Group.DCChannel);
                }
            }
            return result;
        }

        /// <summary> Gets the supported standard parameters groups. </summary>
        /// <param name="calculationBase"> The calculation base. </param>
        /// <param name="quantity"> Type of the quantity. </param>
        /// <returns> Supported standard parameters groups by <see cref="Group"/> enumeration. </returns>
        public IEnumerable<FENROBEX.Data.Measurements.Enums.Group> GetSupportedChannelParametersGroups(CalculationBase calculationBase, QuantityEnum quantity)
        {
            // Selected matches any calculation base. A group is included as soon as one of its
            // parameters has the requested quantity and is not a DC parameter on a FeederV
            // channel. The inner break stops scanning that group after the first hit.
            HashSet<FENROBEX.Data.Measurements.Enums.Group> result = new HashSet<FENROBEX.Data.Measurements.Enums.Group>();

            if (calculationBase == CalculationBase.Selected)
            {
                foreach (FENROBEX.Data.Measurements.Enums.Group group in _groupToChannelParameterMapping.Keys)
                {
                    foreach (ChannelMeasurementParameter parameter in _groupToChannelParameterMapping[group])
                    {
                        if (parameter.Quantity == quantity && IsParameterAnalogInputAndVDC(group, parameter) == false)
                        {
                            result.Add(group);
                            break;
                        }
                    }
                }
            }
            else
            {
                foreach (FENROBEX.Data.Measurements.Enums.Group group in _groupToChannelParameterMapping.Keys)
                {
                    foreach (ChannelMeasurementParameter parameter in _groupToChannelParameterMapping[group])
                    {
                        if (parameter.CalcultionBase == calculationBase && parameter.Quantity == quantity && IsParameterAnalogInputAndVDC(group, parameter) == false)
                        {
                            result.Add(group);
                            break;
                        }
                    }
                }
            }

            return result.ToList();
        }

        /// <summary> Gets the supported standard parameters channels. </summary>
        /// <param name="group"> The group. </param>
        /// <param name="chartType"> Type of the chart. </param>
        /// <returns> Supported standard parameters channels of specific group by channel numbers. </returns>
        public IEnumerable<Tuple<uint, string>> GetSupportedChannelParametersByGroup(FENROBEX.Data.Measurements.Enums.Group group, ChartDisplayType chartType = ChartDisplayType.All)
        {
            // The result is a set of (channel number, display name) tuples, and Tuple compares by
            // value, so a channel repeated in a list appears once. In the 16-result simple table
            // the passed group is ignored: the channels come from Rms_new and the DC exclusion is
            // not applied.
            HashSet<Tuple<uint, string>> result = new HashSet<Tuple<uint, string>>();

            List<ChannelMeasurementParameter> channels;
            if (chartType == ChartDisplayType.StandardParameter16ResultsSimpleTable)
            {
                if (_groupToChannelParameterMapping.TryGetValue(FENROBEX.Data.Measurements.Enums.Group.Rms_new, out channels))
                {
                    foreach (ChannelMeasurementParameter parameter in channels)
                    {
                        string channelName;
                        if (_systemElectricalMap.TryGetChannelName(parameter.ChannelNumber, out channelName) == false)
                        {
                            // A channel that the map cannot name gets the translated word for
                            // Channel, with its number appended, for example "Channel 3" when the
                            // translation falls back to its default.
                            channelName = TranslationManager.Instance.TranslateOrSetDefault(@"Common_Channel", "Channel") + @" " + parameter.ChannelNumber;
                        }
                        Tuple<uint, string> tuple = new Tuple<uint, string>(parameter.ChannelNumber, channelName);
                        result.Add(tuple);
                    }
                }
            }
            else if (_groupToChannelParameterMapping.TryGetValue(group, out channels))
            {
                foreach (ChannelMeasurementParameter parameter in channels)
                {
                    string channelName;
                    if (_systemElectricalMap.TryGetChannelName(parameter.ChannelNumber, out channelName) == false)
                    {
                        channelName = TranslationManager.Instance.TranslateOrSetDefault(@"Common_Channel", "Channel") + @" " + parameter.ChannelNumber;
                    }

                    // DC parameters on FeederV channels are left out, so this list stays
                    // consistent with GetSupportedChannelParametersGroups, which hides the DC
                    // group on the same test.
                    if (IsParameterAnalogInputAndVDC(group, parameter) == false)
                    {
                        Tuple<uint, string> tuple = new Tuple<uint, string>(parameter.ChannelNumber, channelName);
                        result.Add(tuple);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Determines whether [is parameter analog input and vdc] [the specified group].
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="param">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if [is parameter analog input and vdc] [the specified group]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsParameterAnalogInputAndVDC(FENROBEX.Data.Measurements.Enums.Group group, ChannelMeasurementParameter param)
        {
            // True only when the group is DCChannel, the map knows the channel and its type is
            // FeederV. An unmapped channel gives false, so its DC parameter stays visible. Every
            // channel query in this class uses this test to exclude such parameters.
            bool isAnalogInputVDC = false;
            ChannelTypeEnum channelType;
            if (group == FENROBEX.Data.Measurements.Enums.Group.DCChannel && _systemElectricalMap.TryGetChannelType(param.ChannelNumber, out channelType) && channelType == ChannelTypeEnum.FeederV)
            {
                isAnalogInputVDC = true;
            }
            return isAnalogInputVDC;
        }

        /// <summary> Gets the supported standard parameters channels. </summary>
        /// <param name="group"> The group. </param>
        /// <param name="calculationBase"> The calculation base. </param>
        /// <param name="quantity"> The quantity. </param>
        /// <returns> Supported standard parameters channels of specific group, calculation base, quantity by channel numbers. </returns>
        public IEnumerable<Tuple<uint, string>> GetSupportedChannelParametersByGroupCalcBaseQuantity(FENROBEX.Data.Measurements.Enums.Group group, CalculationBase calculationBase, QuantityEnum quantity)
        {
            // Lists the channels of one group that have the requested quantity. With Selected the
            // calculation base is not checked; otherwise it must match too. The channel name is
            // looked up before the FeederV exclusion, so excluded channels are still named but
            // never added.
            HashSet<Tuple<uint, string>> result = new HashSet<Tuple<uint, string>>();

            if (calculationBase == CalculationBase.Selected)
            {
                List<ChannelMeasurementParameter> channels;
                if (_groupToChannelParameterMapping.TryGetValue(group, out channels))
                {
                    foreach (ChannelMeasurementParameter parameter in channels)
                    {
                        if (parameter.Quantity == quantity)
                        {
                            string channelName;
                            if (_systemElectricalMap.TryGetChannelName(parameter.ChannelNumber, out channelName) == false)
                            {
                                channelName = TranslationManager.Instance.TranslateOrSetDefault(@"Common_Channel", "Channel") + @" " + parameter.ChannelNumber;
                            }
                            if (IsParameterAnalogInputAndVDC(group, parameter) == false)
                            {
                                Tuple<uint, string> tuple = new Tuple<uint, string>(parameter.ChannelNumber, channelName);
                                result.Add(tuple);
                            }
                        }
                    }
                }
            }
            else
            {
                List<ChannelMeasurementParameter> channels;
                if (_groupToChannelParameterMapping.TryGetValue(group, out channels))
                {
                    foreach (ChannelMeasurementParameter parameter in channels)
                    {
                        if (parameter.CalcultionBase == calculationBase && parameter.Quantity == quantity)
                        {
                            string channelName;
                            if (_systemElectricalMap.TryGetChannelName(parameter.ChannelNumber, out channelName) == false)
                            {
                                channelName = TranslationManager.Instance.TranslateOrSetDefault(@"Common_Channel", "Channel") + @" " + parameter.ChannelNumber;
                            }
                            if (IsParameterAnalogInputAndVDC(group, parameter) == false)
                            {
                                Tuple<uint, string> tuple = new Tuple<uint, string>(parameter.ChannelNumber, channelName);
                                result.Add(tuple);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary> Gets the supported standard parameters bases of specific group and channel. </summary>
        /// <param name="group"> The group. </param>
        /// <param name="channelNumber"> The channel number. </param>
        /// <returns> Supported standard parameters bases of specific group and channel by <see cref="CalculationBase"/> enumeration. </returns>
        public IEnumerable<CalculationBase> GetSupportedChannelParametersBases(FENROBEX.Data.Measurements.Enums.Group group, uint channelNumber)
        {
            // Collects the distinct calculation bases stored for one channel in one group. There
            // is no Selected handling here. GetChannelHarmonicParameterMinMaxRange uses this
            // method to expand Selected into the concrete bases.
            HashSet<CalculationBase> result = new HashSet<CalculationBase>();

            List<ChannelMeasurementParameter> channels;
            if (_groupToChannelParameterMapping.TryGetValue(group, out channels))
            {
                foreach (ChannelMeasurementParameter parameter in channels)
                {
                    if (parameter.ChannelNumber == channelNumber)
                    {
                        result.Add(parameter.CalcultionBase);
                    }
                }
            }

            return result;
        }

        /// <summary> Gets the supported standard parameters quantities of specific group, channel and calculation base. </summary>
        /// <param name="group"> The group. </param>
        /// <param name="channelNumber"> The channel number. </param>
        /// <param name="calculationBase"> The calculation base. </param>
        /// <returns> Supported standard parameters quantities of specific group, channel and calculation base by <see cref="CommonUI.Enums.QuantityType"/> enumeration. </returns>
        public IEnumerable<QuantityType> GetSuppoterChannelParametersQuantityTypes(FENROBEX.Data.Measurements.Enums.Group group, uint channelNumber, CalculationBase calculationBase)
        {
            // Collects the distinct quantities of one channel in one group, converted to the UI's
            // QuantityType by ConvertQuantityEnumToQuantityType. With Selected every stored base
            // counts; otherwise only parameters with that base do.
            HashSet<QuantityType> result = new HashSet<QuantityType>();

            if (calculationBase == CalculationBase.Selected)
            {
                List<ChannelMeasurementParameter> channels;
                if (_groupToChannelParameterMapping.TryGetValue(group, out channels))
                {
                    foreach (ChannelMeasurementParameter parameter in channels)
                    {
                        if (parameter.ChannelNumber == channelNumber)
                        {
                            QuantityType quantity = parameter.Quantity.ConvertQuantityEnumToQuantityType();
                            result.Add(quantity);
                        }
                    }
                }
            }
            else
            {
                List<ChannelMeasurementParameter> channels;
                if (_groupToChannelParameterMapping.TryGetValue(group, out channels))
                {
                    foreach (ChannelMeasurementParameter parameter in channels)
                    {
                        if (parameter.ChannelNumber == channelNumber && parameter.CalcultionBase == calculationBase)
                        {
                            QuantityType quantity = parameter.Quantity.ConvertQuantityEnumToQuantityType();
                            result.Add(quantity);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary> Gets the selected standard parameter. </summary>
        /// <param name="group"> The group. </param>
        /// <param name="channelNumber"> The channel number. </param>
        /// <param name="calculationBase"> The calculation base. </param>
        /// <param name="quantity"> The quantity. </param>
        /// <param name="chartType"> Type of the chart. </param>
        /// <returns> Selected <see cref="StandardMeasurementParameter">standard parameter.</see> </returns>
        public ChannelMeasurementParameter GetSelectedChannelParameter(FENROBEX.Data.Measurements.Enums.Group group, uint channelNumber, CalculationBase calculationBase, QuantityEnum quantity, ChartDisplayType chartType = ChartDisplayType.All)
        {
            // Four paths produce the result. In the 16-result table a new parameter is built when
            // Rms_new exists, for the given channel and group, without checking that the channel
            // is stored. Otherwise, with Selected, the result is a clone of a parameter matching
            // channel and quantity, with its base set to Selected. Otherwise the stored parameter
            // matching channel, base and quantity is returned. Null means no match.
            ChannelMeasurementParameter result = null;

            if (calculationBase == CalculationBase.Selected)
            {
                List<ChannelMeasurementParameter> channels;
                if (chartType == ChartDisplayType.StandardParameter16ResultsSimpleTable)
                {
                    if (_groupToChannelParameterMapping.TryGetValue(FENROBEX.Data.Measurements.Enums.Group.Rms_new, out channels))
                    {
                        // The built parameter uses the Default61ColeResults sync interval with the
                        // Selected base. The non-Selected branch below builds the same parameter
                        // with Default61ColeRT. Both use the RMS average type and no harmonic
                        // limits.
                        result = new ChannelMeasurementParameter(
                            channelNum: channelNumber,
                            group: group,
                            syncInterval: new SyncInterval(IntervalSynchronized.Default61ColeResults),
                            calcBase: calculationBase,
                            quantity: quantity,
                            avgType: AvgCalculationType.RMS,
                            harmonicNumMin: null,
                            harmonicNumMax: null);
                    }
                }
                else if (_groupToChannelParameterMapping.TryGetValue(group, out channels))
                {
                    // The loop does not break, so when several stored parameters match, the last
                    // one in the list is cloned.
                    foreach (ChannelMeasurementParameter parameter in channels)
                    {
                        if (parameter.ChannelNumber == channelNumber && parameter.Quantity == quantity)
                        {
                            // The base is changed on the object returned by Clone, not on the
                            // indexed parameter, so later queries still see the stored base.
                            result = parameter.Clone() as ChannelMeasurementParameter;
                            result.CalcultionBase = CalculationBase.Selected;
                        }
                    }
                }
            }
            else
            {
                List<ChannelMeasurementParameter> channels;
                if (chartType == ChartDisplayType.StandardParameter16ResultsSimpleTable)
                {
                    if (_groupToChannelParameterMapping.TryGetValue(FENROBEX.Data.Measurements.Enums.Group.Rms_new, out channels))
                    {
                        result = new ChannelMeasurementParameter(
                            channelNum: channelNumber,
                            group: group,
                            syncInterval: new SyncInterval(IntervalSynchronized.Default61ColeRT),
                            calcBase: calculationBase,
                            quantity: quantity,
                            avgType: AvgCalculationType.RMS, 
                            harmonicNumMin: null, 
                            harmonicNumMax: null);
                    }
                }
                else if (_groupToChannelParameterMapping.TryGetValue(group, out channels))
                {
                    // No break here either, so the last match wins. The object returned is the
                    // indexed instance itself, and changing it changes what later queries see.
                    foreach (ChannelMeasurementParameter parameter in channels)
                    {
                        if (parameter.ChannelNumber == channelNumber && parameter.CalcultionBase == calculationBase && parameter.Quantity == quantity)
                        {
                            result = parameter;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary> Gets the channel type. </summary>
        /// <param name="channelNumber"> The channel number. </param>
        /// <param name="channelType"> Type of the channel. </param>
        /// <returns> True if channel type from channel number found. </returns>
        public bool TryGetChannelType(uint channelNumber, out ChannelTypeEnum channelType)
        {
            // Forwards to the electrical map. The out value is whatever the map supplies,
            // including on failure.
            return _systemElectricalMap.TryGetChannelType(channelNumber, out channelType);
        }

        /// <summary> Gets the channel name. </summary>
        /// <param name="channelNumber"> The channel number. </param>
        /// <param name="channelName"> Name of the channel. </param>
        /// <returns> True if channel name from channel number found. </returns>
        public bool TryGetChannelName(uint channelNumber, out string channelName)
        {
            // Forwards to the electrical map, with no default name. GetChannelNameOrSetDefault
            // below adds a fallback name.
            return _systemElectricalMap.TryGetChannelName(channelNumber, out channelName);
        }

        /// <summary> Gets the channel name. </summary>
        /// <param name="channelNumber"> The channel number. </param>
        /// <returns>
        /// Channel name if dictionrary contains channel; otherwise default value with naming template "Channel {ChannelNumer}".  
        /// </returns>
        public string GetChannelNameOrSetDefault(uint channelNumber)
        {
            // Same fallback as the query methods: when the map has no name, the result is the
            // translation of Common_Channel (default "Channel"), a space and the number, for
            // example "Channel 12".
            string channelName;
            if (_systemElectricalMap.TryGetChannelName(channelNumber, out channelName) == false)
            {
                channelName = TranslationManager.Instance.TranslateOrSetDefault(@"Common_Channel", "Channel") + @" " + channelNumber;
            }

            return channelName;
        }

        /// <summary> Gets the feeder name by <see cref="feedeNumber"/>. </summary>
        /// <param name="feedeNumber"> The feeder number. </param>
        /// <param name="feederName"> Feeder name. </param>
        /// <returns> True if feeder name with <see cref="feedeNumber"/> founded. Otherwise false.</returns>
        public bool TryGetFeederName(uint feedeNumber, out string feederName)
        {
            // Forwards to the electrical map. Use GetFeederNameOrSetDefault when a display name is
            // needed even for unmapped feeders.
            return _systemElectricalMap.TryGetFeederName(feedeNumber, out feederName);
        }

        /// <summary> Gets the feeder name by <see cref="feedeNumber"/>. </summary>
        /// <param name="feedeNumber"> The feeder number. </param>
        /// <returns> Returns the feeder name by <see cref="feedeNumber"/> if it exists; otherwise returns default value. </returns>
        public string GetFeederNameOrSetDefault(uint feedeNumber)
        {
            // Falls back to the translation of Common_Feeder (default "Feeder"), a space and the
            // number, for example "Feeder 4". Feeder lists in this class are named the same way.
            string feederName;
            if (_systemElectricalMap.TryGetFeederName(feedeNumber, out feederName) == false)
            {
                feederName = TranslationManager.Instance.TranslateOrSetDefault(@"Common_Feeder", "Feeder") + @" " + feedeNumber;
            }

            return feederName;
        }

        /// <summary>
        /// Reverse of the network-to-feeders lookup used when spreading network-wide parameters:
        /// this asks the map which network a feeder belongs to.
        /// </summary>
        public bool TryGetNetworkNumber(uint feedeNumber, out uint networkNumber)
        {
            return _systemElectricalMap.TryGetNetwork(feedeNumber, out networkNumber);
        }

        /// <summary>
        /// Forwards to the electrical map for the units configured on a channel.
        /// </summary>
        public bool TryGetChannelUnits(uint channelNumber, out UnitBase units)
        {
            return _systemElectricalMap.TryGetChannelUnits(channelNumber, out units);
        }

        /// <summary>
        /// Intersects the harmonic ranges of all parameters for a channel in a group. Selected
        /// expands to every base stored for the channel; otherwise only the given base is used.
        /// Each quantity is converted back to QuantityEnum and fetched through
        /// GetSelectedChannelParameter with the default chart type. With ranges 2..40 and 1..50 the
        /// result is min 2 and max 40.
        /// </summary>
        public void GetChannelHarmonicParameterMinMaxRange(FENROBEX.Data.Measurements.Enums.Group group, uint channel, CalculationBase calcBase, out int min, out int max)
        {
            min = DEFAULT_MIN_HARMONIC_RANGE;
            max = DEFAULT_MAX_HARMONIC_RANGE;

            List<CalculationBase> bases = new List<CalculationBase>();
            if (calcBase == CalculationBase.Selected)
            {
                bases.AddRange(GetSupportedChannelParametersBases(group, channel));
            }
            else
            {
                bases.Add(calcBase);
            }

            foreach (CalculationBase baseItem in bases)
            {
                foreach (QuantityType qt in GetSuppoterChannelParametersQuantityTypes(group, channel, baseItem))
                {
                    var p = GetSelectedChannelParameter(group, channel, baseItem, qt.ConvertQuantityEnumFromQuantityType());
                    // A parameter without a lower or upper harmonic limit leaves the current bound
                    // as it is, so only limits that are set narrow the range.
                    if (p.MinimumHarmonicNum != null)
                    {
                        if (p.MinimumHarmonicNum.Value > min)
                        {
                            min = p.MinimumHarmonicNum.Value;
                        }
                    }
                    if (p.MaximumHarmonicNum != null)
                    {
                        if (p.MaximumHarmonicNum.Value < max)
                        {
                            max = p.MaximumHarmonicNum.Value;
                        }
                    }
                }
            }
        }
        #endregion // Standard Parameters.

        #region Network Parameters

        /// <summary>
        /// True when a feeder in either feeder-keyed map has at least one group that
        /// CommonChartUtils keeps for the chart type. If none does, a non-empty WhenSufficient
        /// phase map alone makes it true, with no chart filtering.
        /// </summary>
        public bool IsNetworkFeederParametersExist(ChartDisplayType chartType)
        {
            foreach (var feederNumber in _feederNumberToNetworkParameterMapping.Keys)
            {
                // The null and count checks run before the query is built. Lists created by
                // AddNetworkFeederParameter always start with one element.
                if (_feederNumberToNetworkParameterMapping[feederNumber] != null && _feederNumberToNetworkParameterMapping[feederNumber].Count > 0)
                {
                    // The query is lazy, but FilterMeasurementGroupsByChartType and Count()
                    // consume it right away, within the same iteration.
                    var suppotedGroups = from x in _feederNumberToNetworkParameterMapping[feederNumber]
                                         select ((StandardMeasurementParameter)x).Group;
                    suppotedGroups = CommonChartUtils.FilterMeasurementGroupsByChartType(chartType, suppotedGroups);
                    if ((suppotedGroups != null) && (suppotedGroups.Count() > 0))
                    {
                        return true;
                    }
                }
            }

            foreach (var feederNumber in _feederNumberToFeederParameterMapping.Keys)
            {
                if (_feederNumberToFeederParameterMapping[feederNumber] != null && _feederNumberToFeederParameterMapping[feederNumber].Count > 0)
                {
                    var suppotedGroups = from x in _feederNumberToFeederParameterMapping[feederNumber]
                                         select ((StandardMeasurementParameter)x).Group;

                    suppotedGroups = CommonChartUtils.FilterMeasurementGroupsByChartType(chartType, suppotedGroups);
                    if ((suppotedGroups != null) && (suppotedGroups.Count() > 0))
                    {
                        return true;
                    }
                }
            }

            if (_phaseToFrequencyByPhaseParametersMapping.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Lists every feeder key from both feeder-keyed maps with a display name. The phase maps
        /// have no feeder key, so they add nothing here. A feeder present in both maps gets the
        /// same name both times, and the tuple set keeps one entry.
        /// </summary>
        public IEnumerable<Tuple<uint, string>> GetSupportedNetworkFeederParametersFeederNumbersAndFeederNames()
        {
            HashSet<Tuple<uint, string>> result = new HashSet<Tuple<uint, string>>();
            foreach (uint feederNumber in _feederNumberToNetworkParameterMapping.Keys)
            {
                string feederName;
                if (_systemElectricalMap.TryGetFeederName(feederNumber, out feederName) == false)
                {
                    feederName = TranslationManager.Instance.TranslateOrSetDefault(@"Common_Feeder", "Feeder") + @" " + feederNumber;
                }
                Tuple<uint, string> item = new Tuple<uint, string>(feederNumber, feederName);
                result.Add(item);
            }
            foreach (uint feederNumber in _feederNumberToFeederParameterMapping.Keys)
            {
                string feederName;
                if (_systemElectricalMap.TryGetFeederName(feederNumber, out feederName) == false)
                {
                    feederName = TranslationManager.Instance.TranslateOrSetDefault(@"Common_Feeder", "Feeder") + @" " + feederNumber;
                }
                Tuple<uint, string> item = new Tuple<uint, string>(feederNumber, feederName);
                result.Add(item);
            }
            return result;
        }

        /// <summary> Gets the supported feeder numbers of network parameters. </summary>
        /// <param name="calculationBase"> The calculation base. </param>
        /// <param name="quantity"> The quantity. </param>
        /// <returns> Supported feeder numbers of network paramameter with <see cref="calculationBase"/> and <see cref="quantity"/>.  </returns>
        public IEnumerable<Tuple<uint, string>> GetSupportedNetworkFeederParametersFeederNumbers(CalculationBase calculationBase, QuantityEnum quantity)
        {
            // Like the unfiltered list, but a feeder qualifies only when one of its parameters has
            // the quantity, and the base too unless it is Selected. The break stops scanning that
            // feeder after its first match.
            HashSet<Tuple<uint, string>> result = new HashSet<Tuple<uint, string>>();
            if (calculationBase == CalculationBase.Selected)
            {
                foreach (uint feederNumber in _feederNumberToNetworkParameterMapping.Keys)
                {
                    foreach (NetworkFeederMeasurementParameter parameter in _feederNumberToNetworkParameterMapping[feederNumber])
                    {
                        if (parameter.Quantity == quantity)
                        {
                            string feederName;
                            if (_systemElectricalMap.TryGetFeederName(feederNumber, out feederName) == false)
                            {
                                feederName = TranslationManager.Instance.TranslateOrSetDefault(@"Common_Feeder", "Feeder") + @" " + feederNumber;
                            }
                            Tuple<uint, string> item = new Tuple<uint, string>(feederNumber, feederName);
                            result.Add(item);
                            break;
                        }
                    }
                }
                foreach (uint feederNumber in _feederNumberToFeederParameterMapping.Keys)
                {
                    foreach (NetworkFeederMeasurementParameter parameter in _feederNumberToFeederParameterMapping[feederNumber])
                    {
                        if (parameter.Quantity == quantity)
                        {
                            string feederName;
                            if (_systemElectricalMap.TryGetFeederName(feederNumber, out feederName) == false)
                            {
                                feederName = TranslationManager.Instance.TranslateOrSetDefault(@"Common_Feeder", "Feeder") + @" " + feederNumber;
                            }
                            Tuple<uint, string> item = new Tuple<uint, string>(feederNumber, feederName);
                            result.Add(item);
                            break;
                        }
                    }
                }                
            }
            else
            {
                foreach (uint feederNumber in _feederNumberToNetworkParameterMapping.Keys)
                {
                    foreach (NetworkFeederMeasurementParameter parameter in _feederNumberToNetworkParameterMapping[feederNumber])
                    {
                        if (parameter.CalcultionBase == calculationBase && parameter.Quantity == quantity)
                        {
                            string feederName;
                            if (_systemElectricalMap.TryGetFeederName(feederNumber, out feederName) == false)
                            {
                                feederName = TranslationManager.Instance.TranslateOrSetDefault(@"Common_Feeder", "Feeder") + @" " + feederNumber;
                            }
                            Tuple<uint, string> item = new Tuple<uint, string>(feederNumber, feederName);
                            result.Add(item);
                            break;
                        }
                    }
                }
                foreach (uint feederNumber in _feederNumberToFeederParameterMapping.Keys)
                {
                    foreach (NetworkFeederMeasurementParameter parameter in _feederNumberToFeederParameterMapping[feederNumber])
                    {
                        if (parameter.CalcultionBase == calculationBase && parameter.Quantity == quantity)
                        {
                            string feederName;
                            if (_systemElectricalMap.TryGetFeederName(feederNumber, out feederName) == false)
                            {
                                feederName = TranslationManager.Instance.TranslateOrSetDefault(@"Common_Feeder", "Feeder") + @" " + feederNumber;
                            }
                            Tuple<uint, string> item = new Tuple<uint, string>(feederNumber, feederName);
                            result.Add(item);
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary> Gets the supported netwokr parameters groups of specific feeder. </summary>
        /// <param name="feederNumber"> The feeder number. </param>
        /// <param name="chartType"> Type of the chart. </param>
        /// <returns> Supported netwokr parameters groups of specific feeder by <see cref="Group"/> enumeration. </returns>
        public IEnumerable<FENROBEX.Data.Measurements.Enums.Group> GetSupportednetworkFeederParametersGroups(uint feederNumber, ChartDisplayType chartType = ChartDisplayType.All)
        {
            // Collects the groups of one feeder from both feeder-keyed maps. The two frequency
            // groups are added whenever their phase maps are non-empty, for any feeder number,
            // including one with no parameters of its own.
            HashSet<FENROBEX.Data.Measurements.Enums.Group> result = new HashSet<FENROBEX.Data.Measurements.Enums.Group>();
            List<NetworkFeederMeasurementParameter> networkParameters;
            if (_feederNumberToNetworkParameterMapping.TryGetValue(feederNumber, out networkParameters))
            {
                foreach (NetworkFeederMeasurementParameter parameter in networkParameters)
                {
                    result.Add(parameter.Group);
                }
            }
            List<NetworkFeederMeasurementParameter> feederParameters;
            if (_feederNumberToFeederParameterMapping.TryGetValue(feederNumber, out feederParameters))
            {
                foreach (NetworkFeederMeasurementParameter parameter in feederParameters)
                {
                    result.Add(parameter.Group);
                }
            }
            if (_phaseToFrequencyParametersMapping.Count > 0)
            {
                result.Add(FENROBEX.Data.Measurements.Enums.Group.FrequencyBased_CenterFrequencyCorrection);
            }
            if (_phaseToFrequencyByPhaseParametersMapping.Count > 0)
            {
                result.Add(FENROBEX.Data.Measurements.Enums.Group.FrequencyBased_CenterFrequencyCorrectionWhenSufficient);
            }

            // In the 16-result simple table, more than one collected group collapses to the single
            // group Rms_VllAvg, while exactly one group is returned as it is. For example,
            // {Rms_new, Frequency} becomes {Rms_VllAvg}. GetSupportedNetworkFeederParametersPhases
            // maps Rms_VllAvg back to Rms_new phases for this chart.
            if (chartType == ChartDisplayType.StandardParameter16ResultsSimpleTable && result.Count > 1)
            {
                result.Clear();
                result.Add(FENROBEX.Data.Measurements.Enums.Group.Rms_VllAvg);
            }

            return result;
        }

        /// <summary> Gets the supported netwokr parameters groups of specific feeder by calculation base and quantity. </summary>
        /// <param name="feederNumber"> The feeder number. </param>
        /// <param name="calculationBase"> The calculation base. </param>
        /// <param name="quantity"> The quantity. </param>
        /// <returns> Supported netwokr parameters groups of specific feeder by <see cref="Group"/> enumeration. </returns>
        public IEnumerable<FENROBEX.Data.Measurements.Enums.Group> GetSupportednetworkFeederParametersGroups(uint feederNumber, CalculationBase calculationBase, QuantityEnum quantity)
        {
            // Filtered version of the group list. Feeder-keyed parameters must match the quantity,
            // and the base too unless it is Selected. A frequency group is added when any
            // parameter of any phase in its map matches, regardless of feeder.
            HashSet<FENROBEX.Data.Measurements.Enums.Group> result = new HashSet<FENROBEX.Data.Measurements.Enums.Group>();

            if (calculationBase == CalculationBase.Selected)
            {
                List<NetworkFeederMeasurementParameter> networkParameters;
                if (_feederNumberToNetworkParameterMapping.TryGetValue(feederNumber, out networkParameters))
                {
                    foreach (NetworkFeederMeasurementParameter parameter in networkParameters)
                    {
                        if (parameter.Quantity == quantity)
                        {
                            result.Add(parameter.Group);
                        }
                    }
                }
                List<NetworkFeederMeasurementParameter> feederParameters;
                if (_feederNumberToFeederParameterMapping.TryGetValue(feederNumber, out feederParameters))
                {
                    foreach (NetworkFeederMeasurementParameter parameter in feederParameters)
                    {
                        if (parameter.Quantity == quantity)
                        {
                            result.Add(parameter.Group);
                        }
                    }
                }
                
                // The flag and the double break end both loops at the first matching frequency
                // parameter, since one match is enough to add the group.
                bool isQuantityExist = false;
                foreach (HashSet<NetworkFeederMeasurementParameter> parameters in _phaseToFrequencyParametersMapping.Values)
                {
                    foreach (NetworkFeederMeasurementParameter param in parameters)
                    {
                        if (param.Quantity == quantity)
                        {
                            isQuantityExist = true;
                            break;
                        }
                    }
                    if (isQuantityExist)
                    {
                        break;
                    }
                }
                if (isQuantityExist)
                {
                    result.Add(FENROBEX.Data.Measurements.Enums.Group.FrequencyBased_CenterFrequencyCorrection);
                }
                
                // The flag is reset so the WhenSufficient map is judged on its own parameters, not
                // on the result for the other frequency map.
                isQuantityExist = false;
                foreach (HashSet<NetworkFeederMeasurementParameter> parameters in _phaseToFrequencyByPhaseParametersMapping.Values)
                {
                    foreach (NetworkFeederMeasurementParameter param in parameters)
                    {
                        if (param.Quantity == quantity)
                        {
                            isQuantityExist = true;
                            break;
                        }
                    }
                    if (isQuantityExist)
                    {
                        break;
                    }
                }
                if (isQuantityExist)
                {
                    result.Add(FENROBEX.Data.Measurements.Enums.Group.FrequencyBased_CenterFrequencyCorrectionWhenSufficient);
                }
            }
            else
            {
                List<NetworkFeederMeasurementParameter> networkParameters;
                if (_feederNumberToNetworkParameterMapping.TryGetValue(feederNumber, out networkParameters))
                {
                    foreach (NetworkFeederMeasurementParameter parameter in networkParameters)
                    {
                        if (parameter.CalcultionBase == calculationBase && parameter.Quantity == quantity)
                        {
                            result.Add(parameter.Group);
                        }
                    }
                }
                List<NetworkFeederMeasurementParameter> feederParameters;
                if (_feederNumberToFeederParameterMapping.TryGetValue(feederNumber, out feederParameters))
                {
                    foreach (NetworkFeederMeasurementParameter parameter in feederParameters)
                    {
                        if (parameter.CalcultionBase == calculationBase && parameter.Quantity == quantity)
                        {
                            result.Add(parameter.Group);
                        }
                    }
                }

                // Same frequency-map search as the Selected branch, except that the calculation
                // base must match as well as the quantity.
                bool isQuantityExist = false;
                foreach (HashSet<NetworkFeederMeasurementParameter> parameters in _phaseToFrequencyParametersMapping.Values)
                {
                    foreach (NetworkFeederMeasurementParameter param in parameters)
                    {
                        if (param.CalcultionBase == calculationBase && param.Quantity == quantity)
                        {
                            isQuantityExist = true;
                            break;
                        }
                    }
                    if (isQuantityExist)
                    {
                        break;
                    }
                }
                if (isQuantityExist)
                {
                    result.Add(FENROBEX.Data.Measurements.Enums.Group.FrequencyBased_CenterFrequencyCorrection);
                }

                isQuantityExist = false;
                foreach (HashSet<NetworkFeederMeasurementParameter> parameters in _phaseToFrequencyByPhaseParametersMapping.Values)
                {
                    foreach (NetworkFeederMeasurementParameter param in parameters)
                    {
                        if (param.CalcultionBase == calculationBase && param.Quantity == quantity)
                        {
                            isQuantityExist = true;
                            break;
                        }
                    }
                    if (isQuantityExist)
                    {
                        break;
                    }
                }
                if (isQuantityExist)
                {
                    result.Add(FENROBEX.Data.Measurements.Enums.Group.FrequencyBased_CenterFrequencyCorrectionWhenSufficient);
                }
            }

            return result;
        }

        /// <summary> Gets the supported network parameters phases. </summary>
        /// <param name="group"> The group. </param>
        /// <param name="feederNumber"> The feeder number. </param>
        /// <param name="calculationBase"> The calculation base. </param>
        /// <param name="quantity"> The quantity. </param>
        /// <returns> Supported network parameters phases by <see cref="PhaseMeasurementEnum"/> enumeration. </returns>
        public IEnumerable<PhaseMeasurementEnum> GetSupportedNetworkFeederParametersPhases(uint feederNumber, FENROBEX.Data.Measurements.Enums.Group group, CalculationBase calculationBase, QuantityEnum quantity)
        {
            // Collects the phases of one group on one feeder, matching quantity, and base unless
            // it is Selected. For the two frequency groups, every phase key of the matching phase
            // map is added without checking quantity or base.
            HashSet<PhaseMeasurementEnum> result = new HashSet<PhaseMeasurementEnum>();
            if (calculationBase == CalculationBase.Selected)
            {
                List<NetworkFeederMeasurementParameter> networkParameters;
                if (_feederNumberToNetworkParameterMapping.TryGetValue(feederNumber, out networkParameters))
                {
                    foreach (NetworkFeederMeasurementParameter parameter in networkParameters)
                    {
                        if (parameter.Group == group && parameter.Quantity == quantity)
                        {
                            result.Add(parameter.Phase);
                        }
                    }
                }
                List<NetworkFeederMeasurementParameter> feederParameters;
                if (_feederNumberToFeederParameterMapping.TryGetValue(feederNumber, out feederParameters))
                {
                    foreach (NetworkFeederMeasurementParameter parameter in feederParameters)
                    {
                        if (parameter.Group == group && parameter.Quantity == quantity)
                        {
                            result.Add(parameter.Phase);
                        }
                    }
                }
                
                if (group == FENROBEX.Data.Measurements.Enums.Group.FrequencyBased_CenterFrequencyCorrection)
                {
                    foreach (PhaseMeasurementEnum phase in _phaseToFrequencyParametersMapping.Keys)
                    {
                        result.Add(phase);
                    }
                }
                if (group == FENROBEX.Data.Measurements.Enums.Group.FrequencyBased_CenterFrequencyCorrectionWhenSufficient)
                {
                    foreach (PhaseMeasurementEnum phase in _phaseToFrequencyByPhaseParametersMapping.Keys)
                    {
                        result.Add(phase);
                    }
                }
            }
            else
            {
                List<NetworkFeederMeasurementParameter> networkParameters;
                if (_feederNumberToNetworkParameterMapping.TryGetValue(feederNumber, out networkParameters))
                {
                    foreach (NetworkFeederMeasurementParameter parameter in networkParameters)
                    {
                        if (parameter.Group == group && parameter.CalcultionBase == calculationBase && parameter.Quantity == quantity)
                        {
                            result.Add(parameter.Phase);
                        }
                    }
                }
                List<NetworkFeederMeasurementParameter> feederParameters;
                if (_feederNumberToFeederParameterMapping.TryGetValue(feederNumber, out feederParameters))
                {
                    foreach (NetworkFeederMeasurementParameter parameter in feederParameters)
                    {
                        if (parameter.Group == group && parameter.CalcultionBase == calculationBase && parameter.Quantity == quantity)
                        {
                            result.Add(parameter.Phase);
                        }
                    }
                }                
                if (group == FENROBEX.Data.Measurements.Enums.Group.FrequencyBased_CenterFrequencyCorrection)
                {
                    foreach (PhaseMeasurementEnum phase in _phaseToFrequencyParametersMapping.Keys)
                    {
                        result.Add(phase);
                    }
                }
                if (group == FENROBEX.Data.Measurements.Enums.Group.FrequencyBased_CenterFrequencyCorrectionWhenSufficient)
                {
                    foreach (PhaseMeasurementEnum phase in _phaseToFrequencyByPhaseParametersMapping.Keys)
                    {
                        result.Add(phase);
                    }
                }
            }

            return result;
        }

        /// <summary> Gets the supported network parameters phases. </summary>
        /// <param name="group"> The group. </param>
        /// <param name="feederNumber"> The feeder number. </param>
        /// <param name="chartType"> Type of the chart. </param>
        /// <returns> Supported network parameters phases by <see cref="PhaseMeasurementEnum"/> enumeration. </returns>
        public IEnumerable<PhaseMeasurementEnum> GetSupportedNetworkFeederParametersPhases(uint feederNumber, FENROBEX.Data.Measurements.Enums.Group group, ChartDisplayType chartType = ChartDisplayType.All)
        {
            // The 16-result simple table asks for Rms_VllAvg, which the group query substitutes
            // for the real groups. Here that request is answered with the phases of the feeder's
            // Rms_new parameters. All other requests match the group directly.
            HashSet<PhaseMeasurementEnum> result = new HashSet<PhaseMeasurementEnum>();
            List<NetworkFeederMeasurementParameter> networkParameters;
            if (_feederNumberToNetworkParameterMapping.TryGetValue(feederNumber, out networkParameters))
            {
                foreach (NetworkFeederMeasurementParameter parameter in networkParameters)
                {
                    if (chartType == ChartDisplayType.StandardParameter16ResultsSimpleTable && group == FENROBEX.Data.Measurements.Enums.Group.Rms_VllAvg)
                    {
                        if (parameter.Group == FENROBEX.Data.Measurements.Enums.Group.Rms_new)
                        {
                            result.Add(parameter.Phase);
                        }
                    }
                    else if (parameter.Group == group)
                    {
                        result.Add(parameter.Phase);
                    }
                }
            }
            List<NetworkFeederMeasurementParameter> feederParameters;
            if (_feederNumberToFeederParameterMapping.TryGetValue(feederNumber, out feederParameters))
            {
                foreach (NetworkFeederMeasurementParameter parameter in feederParameters)
                {
                    if (chartType == ChartDisplayType.StandardParameter16ResultsSimpleTable && group == FENROBEX.Data.Measurements.Enums.Group.Rms_VllAvg)
                    {
                        if (parameter.Group == FENROBEX.Data.Measurements.Enums.Group.Rms_new)
                        {
                            result.Add(parameter.Phase);
                        }
                    }
                    else if (parameter.Group == group)
                    {
                        result.Add(parameter.Phase);
                    }
                }
            }

            // The frequency groups are answered from the phase maps' keys, so every stored phase
            // is offered for any feeder number.
            if (group == FENROBEX.Data.Measurements.Enums.Group.FrequencyBased_CenterFrequencyCorrection)
            {
                foreach (PhaseMeasurementEnum phase in _phaseToFrequencyParametersMapping.Keys)
                {
                    result.Add(phase);
                }
            }
            if (group == FENROBEX.Data.Measurements.Enums.Group.FrequencyBased_CenterFrequencyCorrectionWhenSufficient)
            {
                foreach (PhaseMeasurementEnum phase in _phaseToFrequencyByPhaseParametersMapping.Keys)
                {
                    result.Add(phase);
                }
            }
            return result;
        }

        /// <summary> Gets the supported network parameters calculation bases. </summary>
        /// <param name="feederNumber"> The feeder number. </param>
        /// <param name="group"> The group. </param>
        /// <param name="phase"> The phase. </param>
        /// <returns> Supported network parameters calculation bases by <see cref="CalculationBase"/> enumeration. </returns>
        public IEnumerable<CalculationBase> GetSupportedNetworkFeederParametersBases(uint feederNumber, FENROBEX.Data.Measurements.Enums.Group group, PhaseMeasurementEnum phase)
        {
            // Collects the calculation bases stored for one feeder, group and phase across both
            // feeder-keyed maps and, for the frequency groups, the phase map entry for that phase.
            // The result never contains Selected unless a stored parameter carries it.
            HashSet<CalculationBase> result = new HashSet<CalculationBase>();
                       
            List<NetworkFeederMeasurementParameter> networkParameters;
            if (_feederNumberToNetworkParameterMapping.TryGetValue(feederNumber, out networkParameters))
            {
                foreach (NetworkFeederMeasurementParameter parameter in networkParameters)
                {
                    if (parameter.Group == group && parameter.Phase == phase)
                    {
                        result.Add(parameter.CalcultionBase);
                    }
                }
            }
            List<NetworkFeederMeasurementParameter> feederParameters;
            if (_feederNumberToFeederParameterMapping.TryGetValue(feederNumber, out feederParameters))
            {
                foreach (NetworkFeederMeasurementParameter parameter in feederParameters)
                {
                    if (parameter.Group == group && parameter.Phase == phase)
                    {
                        result.Add(parameter.CalcultionBase);
                    }
                }
            }
            
            if (group == FENROBEX.Data.Measurements.Enums.Group.FrequencyBased_CenterFrequencyCorrection)
            {
                HashSet<NetworkFeederMeasurementParameter> parameters;
                if (_phaseToFrequencyParametersMapping.TryGetValue(phase, out parameters))
                {
                    foreach (NetworkFeederMeasurementParameter parameter in parameters)
                    {
                        // Entries were keyed by their own phase in AddNetworkFeederParameter, so
                        // this test passes for every parameter in the set.
                        if (parameter.Phase == phase)
                        {
                            result.Add(parameter.CalcultionBase);
                        }
                    }
                }
            }
            if (group == FENROBEX.Data.Measurements.Enums.Group.FrequencyBased_CenterFrequencyCorrectionWhenSufficient)
            {
                HashSet<NetworkFeederMeasurementParameter> parameters;
                if (_phaseToFrequencyByPhaseParametersMapping.TryGetValue(phase, out parameters))
                {
                    foreach (NetworkFeederMeasurementParameter parameter in parameters)
                    {
                        if (parameter.Phase == phase)
                        {
                            result.Add(parameter.CalcultionBase);
                        }
                    }
                }
            }            

            return result;
        }

        /// <summary> Gets the supported network parameters quantities. </summary>
        /// <param name="feederNumber"> The feeder number. </param>
        /// <param name="group"> The group. </param>
        /// <param name="phase"> The phase. </param>
        /// <param name="calculationBase"> The calculation base. </param>
        /// <returns> Supported network parameters quantities by <see cref="QuantityType"/> enumeration. </returns>
        public IEnumerable<QuantityType> GetSupportedNetworkFeederParametersQuantities(uint feederNumber
            , FENROBEX.Data.Measurements.Enums.Group group, PhaseMeasurementEnum phase, CalculationBase calculationBase)
        {
            // Collects quantities, converted to QuantityType, for one feeder, group and phase from
            // the same three sources as the bases query. With Selected every base counts;
            // otherwise the base must match.
            HashSet<QuantityType> result = new HashSet<QuantityType>();

            if (calculationBase == CalculationBase.Selected)
            {
                List<NetworkFeederMeasurementParameter> networkParameters;
                if (_feederNumberToNetworkParameterMapping.TryGetValue(feederNumber, out networkParameters))
                {
                    foreach (NetworkFeederMeasurementParameter parameter in networkParameters)
                    {
                        if (parameter.Group == group && parameter.Phase == phase)
                        {
                            QuantityType quantity = parameter.Quantity.ConvertQuantityEnumToQuantityType();
                            result.Add(quantity);
                        }
                    }
                }
                List<NetworkFeederMeasurementParameter> feederParameters;
                if (_feederNumberToFeederParameterMapping.TryGetValue(feederNumber, out feederParameters))
                {
                    foreach (NetworkFeederMeasurementParameter parameter in feederParameters)
                    {
                        if (parameter.Group == group && parameter.Phase == phase)
                        {
                            QuantityType quantity = parameter.Quantity.ConvertQuantityEnumToQuantityType();
                            result.Add(quantity);
                        }
                    }
                }
                
                if (group == FENROBEX.Data.Measurements.Enums.Group.FrequencyBased_CenterFrequencyCorrection)
                {
                    HashSet<NetworkFeederMeasurementParameter> parameters;
                    if (_phaseToFrequencyParametersMapping.TryGetValue(phase, out parameters))
                    {
                        foreach (NetworkFeederMeasurementParameter parameter in parameters)
                        {
                            if (parameter.Phase == phase)
                            {
                                QuantityType quantity = parameter.Quantity.ConvertQuantityEnumToQuantityType();
                                result.Add(quantity);
                            }
                        }
                    }
                }
                if (group == FENROBEX.Data.Measurements.Enums.Group.FrequencyBased_CenterFrequencyCorrectionWhenSufficient)
                {
                    HashSet<NetworkFeederMeasurementParameter> parameters;
                    if (_phaseToFrequencyByPhaseParametersMapping.TryGetValue(phase, out parameters))
                    {
                        foreach (NetworkFeederMeasurementParameter parameter in parameters)
                        {
                            if (parameter.Phase == phase)
                            {
                                QuantityType quantity = parameter.Quantity.ConvertQuantityEnumToQuantityType();
                                result.Add(quantity);
                            }
                        }
                    }
                }
            }
            else
            {
                List<NetworkFeederMeasurementParameter> networkParameters;
                if (_feederNumberToNetworkParameterMapping.TryGetValue(feederNumber, out networkParameters))
                {
                    foreach (NetworkFeederMeasurementParameter parameter in networkParameters)
                    {
                        if (parameter.Group == group && parameter.Phase == phase && parameter.CalcultionBase == calculationBase)
                        {
                            QuantityType quantity = parameter.Quantity.ConvertQuantityEnumToQuantityType();
                            result.Add(quantity);
                        }
                    }
                }
                List<NetworkFeederMeasurementParameter> feederParameters;
                if (_feederNumberToFeederParameterMapping.TryGetValue(feederNumber, out feederParameters))
                {
                    foreach (NetworkFeederMeasurementParameter parameter in feederParameters)
                    {
                        if (parameter.Group == group && parameter.Phase == phase && parameter.CalcultionBase == calculationBase)
                        {
                            QuantityType quantity = parameter.Quantity.ConvertQuantityEnumToQuantityType();
                            result.Add(quantity);
                        }
                    }
                }
                
                if (group == FENROBEX.Data.Measurements.Enums.Group.FrequencyBased_CenterFrequencyCorrection)
                {
                    HashSet<NetworkFeederMeasurementParameter> parameters;
                    if (_phaseToFrequencyParametersMapping.TryGetValue(phase, out parameters))
                    {
                        foreach (NetworkFeederMeasurementParameter parameter in parameters)
                        {
                            if (parameter.Phase == phase && parameter.CalcultionBase == calculationBase)
                            {
                                QuantityType quantity = parameter.Quantity.ConvertQuantityEnumToQuantityType();
                                result.Add(quantity);
                            }
                        }
                    }
                }
                if (group == FENROBEX.Data.Measurements.Enums.Group.FrequencyBased_CenterFrequencyCorrectionWhenSufficient)
                {
                    HashSet<NetworkFeederMeasurementParameter> parameters;
                    if (_phaseToFrequencyByPhaseParametersMapping.TryGetValue(phase, out parameters))
                    {
                        foreach (NetworkFeederMeasurementParameter parameter in parameters)
                        {
                            if (parameter.Phase == phase && parameter.CalcultionBase == calculationBase)
                            {
                                QuantityType quantity = parameter.Quantity.ConvertQuantityEnumToQuantityType();
                                result.Add(quantity);
                            }
                        }
                    }
                }
            }

            return result;
        }


        /// <summary> Gets the selected netwok parameter. </summary>
        /// <param name="feederNumber"> The feeder number. </param>
        /// <param name="group"> The group. </param>
        /// <param name="phase"> The phase. </param>
        /// <param name="calculationBase"> The calculation base. </param>
        /// <param name="quantity"> The quantity. </param>
        /// <returns> Selected <see cref="NetworkFeederMeasurementParameter">network parameter</see> by feeder number, group, phase, calculation base and quantity. </returns>
        public NetworkFeederMeasurementParameter GetSelectedNetworkFeederParameter(uint feederNumber
            , FENROBEX.Data.Measurements.Enums.Group group, PhaseMeasurementEnum phase, CalculationBase calculationBase, QuantityEnum quantity)
        {
            // Searches the network map, then the per-feeder map, then the phase map of the
            // requested frequency group, and returns the first match, unlike the channel version,
            // which keeps the last. With Selected the match is cloned and given the Selected base;
            // otherwise the indexed instance itself is returned. Null means nothing matched.
            if (calculationBase == CalculationBase.Selected)
            {
                List<NetworkFeederMeasurementParameter> feederParameters;
                if (_feederNumberToNetworkParameterMapping.TryGetValue(feederNumber, out feederParameters))
                {
                    foreach (NetworkFeederMeasurementParameter param in feederParameters)
                    {
                        if (param.Group == group && param.Phase == phase && param.Quantity == quantity)
                        {
                            NetworkFeederMeasurementParameter result = param.Clone() as NetworkFeederMeasurementParameter;
                            result.CalcultionBase = CalculationBase.Selected;
                            return result;
                        }
                    }
                }
                List<NetworkFeederMeasurementParameter> netParameters;
                if (_feederNumberToFeederParameterMapping.TryGetValue(feederNumber, out netParameters))
                {
                    foreach (NetworkFeederMeasurementParameter param in netParameters)
                    {
                        if (param.Group == group && param.Phase == phase && param.Quantity == quantity)
                        {
                            NetworkFeederMeasurementParameter result = param.Clone() as NetworkFeederMeasurementParameter;
                            result.CalcultionBase = CalculationBase.Selected;
                            return result;
                        }
                    }
                }

                // The phase maps are searched only when the requested group is a frequency group,
                // and the feeder number plays no part in that search.
                if (group == FENROBEX.Data.Measurements.Enums.Group.FrequencyBased_CenterFrequencyCorrection)
                {
                    HashSet<NetworkFeederMeasurementParameter> parameters;
                    if (_phaseToFrequencyParametersMapping.TryGetValue(phase, out parameters))
                    {
                        foreach (NetworkFeederMeasurementParameter param in parameters)
                        {
                            if (param.Phase == phase && param.Quantity == quantity)
                            {
                                NetworkFeederMeasurementParameter result = param.Clone() as NetworkFeederMeasurementParameter;
                                result.CalcultionBase = CalculationBase.Selected;
                                return result;
                            }
                        }
                    }
                }
                if (group == FENROBEX.Data.Measurements.Enums.Group.FrequencyBased_CenterFrequencyCorrectionWhenSufficient)
                {
                    HashSet<NetworkFeederMeasurementParameter> parameters;
                    if (_phaseToFrequencyByPhaseParametersMapping.TryGetValue(phase, out parameters))
                    {
                        foreach (NetworkFeederMeasurementParameter param in parameters)
                        {
                            if (param.Phase == phase && param.Quantity == quantity)
                            {
                                NetworkFeederMeasurementParameter result = param.Clone() as NetworkFeederMeasurementParameter;
                                result.CalcultionBase = CalculationBase.Selected;
                                return result;
                            }
                        }
                    }
                }
                
            }
            else
            {
                // A non-Selected request returns the stored object, so changes a caller makes to
                // it show up in every later query on this container.
                List<NetworkFeederMeasurementParameter> feederParameters;
                if (_feederNumberToNetworkParameterMapping.TryGetValue(feederNumber, out feederParameters))
                {
                    foreach (NetworkFeederMeasurementParameter param in feederParameters)
                    {
                        if (param.Group == group && param.Phase == phase && param.CalcultionBase == calculationBase && param.Quantity == quantity)
                        {
                            return param;
                        }
                    }
                }
                List<NetworkFeederMeasurementParameter> netParameters;
                if (_feederNumberToFeederParameterMapping.TryGetValue(feederNumber, out netParameters))
                {
                    foreach (NetworkFeederMeasurementParameter param in netParameters)
                    {
                        if (param.Group == group && param.Phase == phase && param.CalcultionBase == calculationBase && param.Quantity == quantity)
                        {
                            return param;
                        }
                    }
                }

                if (group == FENROBEX.Data.Measurements.Enums.Group.FrequencyBased_CenterFrequencyCorrection)
                {
                    HashSet<NetworkFeederMeasurementParameter> parameters;
                    if (_phaseToFrequencyParametersMapping.TryGetValue(phase, out parameters))
                    {
                        foreach (NetworkFeederMeasurementParameter param in parameters)
                        {
                            if (param.Phase == phase && param.CalcultionBase == calculationBase && param.Quantity == quantity)
                            {
                                return param;
                            }
                        }
                    }
                }
                if (group == FENROBEX.Data.Measurements.Enums.Group.FrequencyBased_CenterFrequencyCorrectionWhenSufficient)
                {
                    HashSet<NetworkFeederMeasurementParameter> parameters;
                    if (_phaseToFrequencyByPhaseParametersMapping.TryGetValue(phase, out parameters))
                    {
                        foreach (NetworkFeederMeasurementParameter param in parameters)
                        {
                            if (param.Phase == phase && param.CalcultionBase == calculationBase && param.Quantity == quantity)
                            {
                                return param;
                            }
                        }
                    }
                }                
            }
            
            // Reached when no source has a parameter matching all the keys.
            // GetNetworkFeederHarmonicParameterMinMaxRange calls this method with keys taken from
            // the list queries.
            return null;
        }

        /// <summary>
        /// Network counterpart of the channel range method: it narrows 0..1023 by the harmonic
        /// limits of every quantity stored for the feeder, group and phase, over all stored bases
        /// when Selected is given or over the single given base otherwise. For example, limits
        /// 3..25 and 5..30 give min 5 and max 25.
        /// </summary>
        public void GetNetworkFeederHarmonicParameterMinMaxRange(uint feeder, FENROBEX.Data.Measurements.Enums.Group group, PhaseMeasurementEnum phase, CalculationBase calcBase, out int min, out int max)
        {
            min = DEFAULT_MIN_HARMONIC_RANGE;
            max = DEFAULT_MAX_HARMONIC_RANGE;

            List<CalculationBase> bases = new List<CalculationBase>();
            if (calcBase == CalculationBase.Selected)
            {
                bases.AddRange(GetSupportedNetworkFeederParametersBases(feeder, group, phase));
            }
            else
            {
                bases.Add(calcBase);
            }

            foreach (CalculationBase baseItem in bases)
            {
                foreach (QuantityType qt in GetSupportedNetworkFeederParametersQuantities(feeder, group, phase, baseItem))
                {
                    // The quantity type is converted back to QuantityEnum, and the base passed is
                    // a concrete one, so the lookup takes GetSelectedNetworkFeederParameter's
                    // non-Selected path unless a stored base is itself Selected.
                    var p = GetSelectedNetworkFeederParameter(feeder, group, phase, baseItem, qt.ConvertQuantityEnumFromQuantityType());
                    if (p.MinimumHarmonicNum != null)
                    {
                        if (p.MinimumHarmonicNum.Value > min)
                        {
                            min = p.MinimumHarmonicNum.Value;
                        }
                    }
                    if (p.MaximumHarmonicNum != null)
                    {
                        if (p.MaximumHarmonicNum.Value < max)
                        {
                            max = p.MaximumHarmonicNum.Value;
                        }
                    }
                }
            }
        }
        #endregion // Network Parameters.

        #region Custom Parameters
        /// <summary>
        /// Appends a custom parameter to the list for its group name, creating the list on first
        /// use. The as-cast makes other types null, and those are ignored. Duplicates are not
        /// checked, and the real-time min, max and average clones land in the same group as their
        /// source.
        /// </summary>
        private void AddCustomParameter(MeasurementParameterBase param)
        {
            CustomMeasurementParameter customParam = param as CustomMeasurementParameter;
            if (customParam == null)
            {
                return;
            }

            if (!_groupToCustomParameterMapping.ContainsKey(customParam.Group))
            {
                _groupToCustomParameterMapping[customParam.Group] = new List<CustomMeasurementParameter>() { customParam };
            }
            else
            {
                _groupToCustomParameterMapping[customParam.Group].Add(customParam);
            }
        }

        /// <summary>
        /// Returns a copied list of the custom group names, so the caller's enumeration is not tied
        /// to the dictionary.
        /// </summary>
        public IEnumerable<string> GetSupportedCustomParametersGroupNames()
        {
            return _groupToCustomParameterMapping.Keys.ToList();
        }

        /// <summary>
        /// A group name is included once one of its parameters has the quantity, and the base too
        /// unless it is Selected. The break skips the rest of that group.
        /// </summary>
        public IEnumerable<string> GetSupportedCustomParametersGroupNames(CalculationBase calculationBase, QuantityEnum quantity)
        {
            HashSet<string> result = new HashSet<string>();

            if (calculationBase == CalculationBase.Selected)
            {
                foreach (string group in _groupToCustomParameterMapping.Keys)
                {
                    foreach (CustomMeasurementParameter parameter in _groupToCustomParameterMapping[group])
                    {
                        if (parameter.Quantity == quantity)
                        {
                            result.Add(group);
                            break;
                        }
                    }
                }
            }
            else
            {
                foreach (string group in _groupToCustomParameterMapping.Keys)
                {
                    foreach (CustomMeasurementParameter parameter in _groupToCustomParameterMapping[group])
                    {
                        if (parameter.CalcultionBase == calculationBase && parameter.Quantity == quantity)
                        {
                            result.Add(group);
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Distinct bases stored for one custom group. An unknown group name gives an empty set.
        /// </summary>
        public IEnumerable<CalculationBase> GetSupportedCustomParametersBases(string group)
        {
            HashSet<CalculationBase> result = new HashSet<CalculationBase>();

            List<CustomMeasurementParameter> customParameters;
            if (_groupToCustomParameterMapping.TryGetValue(group, out customParameters))
            {
                foreach (CustomMeasurementParameter parameter in customParameters)
                {
                    result.Add(parameter.CalcultionBase);
                }
            }

            return result;
        }

        /// <summary>
        /// Distinct quantities of one custom group, converted to QuantityType. With Selected every
        /// parameter counts; otherwise only those with the given base.
        /// </summary>
        public IEnumerable<QuantityType> GetSuppoterCustomParametersQuantityTypes(string group, CalculationBase calculationBase)
        {
            HashSet<QuantityType> result = new HashSet<QuantityType>();

            if (calculationBase == CalculationBase.Selected)
            {
                List<CustomMeasurementParameter> customParameters;
                if (_groupToCustomParameterMapping.TryGetValue(group, out customParameters))
                {
                    foreach (CustomMeasurementParameter parameter in customParameters)
                    {
                        QuantityType quantity = parameter.Quantity.ConvertQuantityEnumToQuantityType();
                        result.Add(quantity);
                    }
                }
            }
            else
            {
                List<CustomMeasurementParameter> customParameters;
                if (_groupToCustomParameterMapping.TryGetValue(group, out customParameters))
                {
                    foreach (CustomMeasurementParameter parameter in customParameters)
                    {
                        if (parameter.CalcultionBase == calculationBase)
                        {
                            QuantityType quantity = parameter.Quantity.ConvertQuantityEnumToQuantityType();
                            result.Add(quantity);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// With Selected, the last parameter matching the quantity is cloned and the clone's base
        /// is set to Selected. Otherwise the last stored parameter matching both base and quantity
        /// is returned as the indexed instance. Null means no match or an unknown group.
        /// </summary>
        public CustomMeasurementParameter GetSelectedCustomParameter(string group
            , CalculationBase calculationBase, QuantityEnum quantity)
        {
            CustomMeasurementParameter result = null;

            if (calculationBase == CalculationBase.Selected)
            {
                List<CustomMeasurementParameter> customParameters;
                if (_groupToCustomParameterMapping.TryGetValue(group, out customParameters))
                {
                    foreach (CustomMeasurementParameter parameter in customParameters)
                    {
                        if (parameter.Quantity == quantity)
                        {
                            result = parameter.Clone() as CustomMeasurementParameter;
                            result.CalcultionBase = CalculationBase.Selected;
                        }
                    }
                }
            }
            else
            {
                List<CustomMeasurementParameter> customParameters;
                if (_groupToCustomParameterMapping.TryGetValue(group, out customParameters))
                {
                    foreach (CustomMeasurementParameter parameter in customParameters)
                    {
                        if (parameter.CalcultionBase == calculationBase && parameter.Quantity == quantity)
                        {
                            result = parameter;
                        }
                    }
                }
            }
            return result;
        }
        #endregion // Custom Parameters.

    }
}
