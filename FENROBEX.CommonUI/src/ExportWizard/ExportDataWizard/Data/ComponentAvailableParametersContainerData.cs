/*
 * Builds the catalogue of measurement parameters that an export wizard can offer from a
 * configuration container, and answers the wizard's queries about groups, channels, phases,
 * calculation bases and quantities. The constructor parses the electrical map, settles the feeder
 * ID, then expands each configured alarm entry through the parameter factory. The results go into
 * three stores: channel parameters keyed by group, network-feeder parameters for the chosen feeder
 * or the station, and custom parameters read from an XML file and keyed by group name. Query
 * methods only read these stores, while the selection methods return a stored or cloned parameter
 * with fields overwritten. Quantities pass between the measurement enum and the UI quantity type
 * through two converters that do not undo each other: Mean95 becomes MinMax, which converts back
 * to MIN_MAX.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ElectricalMapping;

using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.CustomParameter;

using FENROBEX.CommonUI.Enums;
using FENROBEX.Translator;
using FENROBEX.PQZxml;

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Data
{
    /// <summary>
    /// Filled once by the constructor; afterwards the stores change only through the quantity
    /// assignments in the selection methods.
    /// </summary>
    public class ComponentAvailableParametersContainerData
    {
        /// <summary>
        /// Starting bounds for the harmonic range queries, which narrow them toward the tightest
        /// limits the matching parameters report.
        /// </summary>
        private const int DEFAULT_MIN_HARMONIC_RANGE = 0;
        private const int DEFAULT_MAX_HARMONIC_RANGE = 1023;

        #region Data members

        /// <summary>
        /// Each group maps to the channel parameters filed under it, in the order the factory
        /// produced them; a group key exists only if at least one parameter was added for it.
        /// </summary>
        private Dictionary<Group, List<ChannelMeasurementParameter>> _groupToChannelParameterMapping;
        /// <summary>
        /// Holds station parameters plus parameters of the single feeder in _feederID, so feeder
        /// filtering has already happened by the time queries run.
        /// </summary>
        private List<NetworkFeederMeasurementParameter> _networkFeederParameters;
        /// <summary>
        /// Custom parameters keyed by their string group name, built the same way as the channel
        /// mapping.
        /// </summary>
        private Dictionary<string, List<CustomMeasurementParameter>> _groupToCustomParameterMapping;
        private SystemElectricalMap _systemElectricalMap;
        /// <summary>
        /// Feeder whose network parameters are kept; 0 on input is replaced in InitData by the
        /// first available feeder when the map has any.
        /// </summary>
        private uint _feederID;

        #endregion

        #region C'Tor

        /// <summary>
        /// The feeder ID must be stored before InitData, because InitData may replace it and
        /// AddNetworkFeederParameter filters against it.
        /// </summary>
        public ComponentAvailableParametersContainerData(ConfigurationParameterAndValueContainer configs, uint feederID, bool changeToBaseAuto)
        {
            _feederID = feederID;
            InitData(configs, changeToBaseAuto);    
        }
        #endregion

        #region private and internal methods

        /// <summary>
        /// Order matters: the electrical map is built first so the default feeder can be chosen
        /// from it, and both must be set before InitParameters files feeder parameters. For
        /// example, with feederID 0 and a map listing feeders 4 and 7, the container keeps feeder
        /// 4's parameters if GetAvailableFeeders returns 4 first.
        /// </summary>
        private void InitData(ConfigurationParameterAndValueContainer configs, bool changeToBaseAuto)
        {
            InitNetworkFeederMapping(configs);

            // A nonzero feeder ID is kept as given even if the map does not list it; with an empty
            // map, 0 stays and only station parameters survive filtering.
            if (_feederID == 0 && _systemElectricalMap.FeedersCount > 0)
                _feederID = _systemElectricalMap.GetAvailableFeeders().First();

            InitParameters(configs, changeToBaseAuto);
        }
        private void InitNetworkFeederMapping(ConfigurationParameterAndValueContainer configs)
        {
            // The map string is taken from configuration as is; SystemElectricalMap does all
            // parsing, and its result decides channel names and whether feeder parameters are
            // kept.
            string electricalMapString = configs.GetConfigurationValue<string>(StandardConfigurationEnum.SCADA_ElectricMapping);
            _systemElectricalMap = new SystemElectricalMap(electricalMapString);
        }
        private void InitParameters(ConfigurationParameterAndValueContainer configs, bool changeToBaseAuto)
        {
            // The three stores are created before the early return, so every query works on empty
            // collections instead of null when no alarms are configured.
            _groupToChannelParameterMapping = new Dictionary<Group, List<ChannelMeasurementParameter>>();
            _networkFeederParameters = new List<NetworkFeederMeasurementParameter>();
            _groupToCustomParameterMapping = new Dictionary<string, List<CustomMeasurementParameter>>();

            // The configured alarm list is the source of the channel and network-feeder
            // parameters; each string entry may expand into several parameters.
            var splittedParameters = configs.GetConfigurationValue<FENROBEX.Data.Common.Values.ListValuesContainer<string>>(StandardConfigurationEnum.SCADA_CommonAlarms);
            string pathToCustomParametersFile = configs.GetConfigurationValue<string>(StandardConfigurationEnum.PathToCustomExportMeasurementParameters);

            // Returning here also skips the custom parameter file, so custom parameters load only
            // when at least one alarm entry exists.
            if (splittedParameters == null || splittedParameters.Count == 0)
                return;

            List<string> lstSplittedParameters = new List<string>(splittedParameters);

            List<MeasurementParameterBase> measurments = new List<MeasurementParameterBase>();
            // An entry whose expansion throws is dropped silently and the remaining entries still
            // load, so one bad entry leaves only its own parameters absent.
            foreach (var parameter in lstSplittedParameters)
            {
                try
                {
                    List<MeasurementParameterBase> lst = MeasurementParameterFactory.GenerateListOfMeasurementParameters(parameter);
                    // With changeToBaseAuto every generated parameter has its calculation base
                    // forced to BAUTO, so base-filtered queries then find only BAUTO.
                    if (changeToBaseAuto)
                    {
                        foreach (var l in lst)
                        {
                            l.CalcultionBase = CalculationBase.BAUTO;
                            measurments.Add(l);
                        }
                    }
                    else
                        measurments.AddRange(lst);
                }
                catch (Exception)
                {
                }
            }

            foreach (var param in measurments)
            {
                // Only these four quantities are stored; all queries and both converters depend on
                // this set.
                if (param.Quantity == QuantityEnum.MIN_MAX ||
                    param.Quantity == QuantityEnum.QAVG ||
                    param.Quantity == QuantityEnum.Mean95 ||
                    param.Quantity == QuantityEnum.QSUM)
                {
                    // A parameter of any other measurement type is not stored.
                    if (param is ChannelMeasurementParameter)
                        AddChannelParameter(param);

                    else if (param is NetworkFeederMeasurementParameter)
                        AddNetworkFeederParameter(param);
                }
            }

            // Custom parameters come from a separate file, and QSUM is not among the quantities
            // kept for them.
            var customParameters = PQZxmlReader.ReadCustomMeasurmentsParameters(pathToCustomParametersFile);
            foreach (CustomMeasurementParameter parameter in customParameters)
            {
                if (parameter.Quantity == QuantityEnum.MIN_MAX ||
                    parameter.Quantity == QuantityEnum.QAVG ||
                    parameter.Quantity == QuantityEnum.Mean95)
                {
                    AddCustomParameter(parameter);
                }
            }
        }
        /// <summary>
        /// Appends to the group's list, creating it on first use; duplicates are kept, so one
        /// channel may appear several times with different bases or quantities.
        /// </summary>
        private void AddChannelParameter(MeasurementParameterBase param)
        {
            ChannelMeasurementParameter channelParam = param as ChannelMeasurementParameter;

            if (channelParam == null)
                return;

            if (!_groupToChannelParameterMapping.ContainsKey(channelParam.Group))
            {
                _groupToChannelParameterMapping[channelParam.Group] = new List<ChannelMeasurementParameter>() { channelParam };
            }
            else
            {
                _groupToChannelParameterMapping[channelParam.Group].Add(channelParam);
            }
        }
        private void AddNetworkFeederParameter(MeasurementParameterBase param)
        {
            // Station parameters are kept for every feeder. Other parameters are kept only when
            // the map is non-empty and their feeder number equals _feederID. For example, with
            // _feederID 2, a feeder-3 parameter is dropped and a feeder-2 one is kept.
            NetworkFeederMeasurementParameter NFparam = param as NetworkFeederMeasurementParameter;

            if (NFparam == null)
                return;

            // Station Parameters
            if (NFparam.Group == Group.StationPQ)
            {
                _networkFeederParameters.Add(NFparam);
                return;
            }
            if (_systemElectricalMap == null || _systemElectricalMap.IsEmpty())
                return;

            if (NFparam.FeederNumber == _feederID)
            {
                _networkFeederParameters.Add(NFparam);
            }
        }
        /// <summary>
        /// Maps stored quantities to the UI type; Mean95 and MIN_MAX both become MinMax, so the UI
        /// shows one entry for the two of them. QSAMPLE and any other value throw with a translated
        /// message.
        /// </summary>
        private QuantityType ConvertQuantityEnumToQuantityType(QuantityEnum quantity)
        {
            switch (quantity)
            {
                case QuantityEnum.MIN_MAX:
                    return QuantityType.MinMax;

                case QuantityEnum.Mean95:
                    return QuantityType.MinMax;

                case QuantityEnum.QAVG:
                    return QuantityType.Avg;

                case QuantityEnum.QSUM:
                    return QuantityType.Sum;

                default:
                    throw new NotSupportedException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_ConverQuantityEnumToQuantityTypeNotSupportedQuantityEnum", "ComponentParameterContainer.ConverQuantityEnumToQuantityType:Not supported quantityEnum"));
            }
        }
        #endregion

        #region Capture data methods

        /// <summary>
        /// Returns a copy of the keys, so the caller's list does not change when the dictionary
        /// does.
        /// </summary>
        public IEnumerable<Group> GetSupportedChannelParametersGroups()
        {
            return _groupToChannelParameterMapping.Keys.ToList();
        }
        /// <summary>
        /// Collects each group holding at least one parameter that matches both base and quantity;
        /// the set keeps each group once.
        /// </summary>
        public IEnumerable<Group> GetSupportedChannelParametersGroups(CalculationBase calcBase, QuantityEnum quantity)
        {
            HashSet<Group> res = new HashSet<Group>();

            foreach (Group group in _groupToChannelParameterMapping.Keys)
            {
                foreach (var parameter in _groupToChannelParameterMapping[group])
                {
                    if (parameter.CalcultionBase == calcBase && parameter.Quantity == quantity)
                        res.Add(group);
                }
            }

            return res;
        }
        /// <summary>
        /// Same search as the channel overload, over the custom groups keyed by name.
        /// </summary>
        public IEnumerable<string> GetSupportedCustomParametersGroups(CalculationBase calcBase, QuantityEnum quantity)
        {
            HashSet<string> res = new HashSet<string>();

            foreach (string group in _groupToCustomParameterMapping.Keys)
            {
                foreach (var parameter in _groupToCustomParameterMapping[group])
                {
                    if (parameter.CalcultionBase == calcBase && parameter.Quantity == quantity)
                        res.Add(group);
                }
            }

            return res;
        }
        /// <summary>
        /// Gives one (channel number, display name) pair for each channel in the group; Tuple
        /// compares by value, so a channel listed under several quantities or bases yields one
        /// pair. A channel the map cannot name is shown as the translated word for channel plus its
        /// number, e.g. "Channel 3".
        /// </summary>
        public IEnumerable<Tuple<uint, string>> GetSupportedChannelParametersByGroup(Group group)
        {
            HashSet<Tuple<uint, string>> results = new HashSet<Tuple<uint, string>>();

            List<ChannelMeasurementParameter> channels;
            if (_groupToChannelParameterMapping.TryGetValue(group, out channels))
            {
                foreach (ChannelMeasurementParameter channel in channels)
                {
                    string channelName;
                    if (!_systemElectricalMap.TryGetChannelName(channel.ChannelNumber, out channelName))
                    {
                        channelName = TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel") + " " + channel.ChannelNumber;
                    }

                    Tuple<uint, string> channelData = new Tuple<uint, string>(channel.ChannelNumber, channelName);
                    results.Add(channelData);
                }
            }
            return results;
        }
        /// <summary>
        /// Uses the same fallback naming as GetSupportedChannelParametersByGroup, so both show a
        /// channel under the same name.
        /// </summary>
        public string GetChannelName(ChannelMeasurementParameter channelParam)
        {
            string channelName = null;
            if (!_systemElectricalMap.TryGetChannelName(channelParam.ChannelNumber, out channelName))
            {
                channelName = TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel") + " " + channelParam.ChannelNumber;
            }
            return channelName;
        }
        /// <summary>
        /// Lists the distinct calculation bases stored for one channel within the group; an unknown
        /// group gives an empty set.
        /// </summary>
        public IEnumerable<CalculationBase> GetSupportedChannelParametersBases(Group group, uint channelNumber)
        {
            HashSet<CalculationBase> results = new HashSet<CalculationBase>();

            List<ChannelMeasurementParameter> channels;
            if (_groupToChannelParameterMapping.TryGetValue(group, out channels))
            {
                foreach (ChannelMeasurementParameter channel in channels)
                {
                    if (channel.ChannelNumber == channelNumber)
                    {
                        results.Add(channel.CalcultionBase);
                    }
                }
            }
            return results;
        }
        /// <summary>
        /// Distinct UI quantity types for one channel; a channel stored with both MIN_MAX and
        /// Mean95 gives just MinMax.
        /// </summary>
        public IEnumerable<QuantityType> GetSuppoterChannelParametersQuantityTypes(Group group, uint channelNumber)
        {
            HashSet<QuantityType> results = new HashSet<QuantityType>();

            List<ChannelMeasurementParameter> channels;
            if (_groupToChannelParameterMapping.TryGetValue(group, out channels))
            {
                foreach (ChannelMeasurementParameter channel in channels)
                {
                    if (channel.ChannelNumber == channelNumber)
                    {
                        QuantityType quantityType = ConvertQuantityEnumToQuantityType(channel.Quantity);
                        results.Add(quantityType);
                    }
                }
            }
            return results;
        }
        /// <summary>
        /// Matches on channel number only and keeps the last match in list order; the stored
        /// quantity and base are not compared, because both are overwritten.
        /// </summary>
        public ChannelMeasurementParameter GetSelectedChannelParameter(Group group, uint channelNumber, string channelName, QuantityEnum quantity)
        {
            ChannelMeasurementParameter retVal = null;

            List<ChannelMeasurementParameter> channels;
            if (_groupToChannelParameterMapping.TryGetValue(group, out channels))
            {
                foreach (ChannelMeasurementParameter channel in channels)
                {
                    if (channel.ChannelNumber == channelNumber)
                    {
                        // Cloning keeps the base, quantity and description assignments below off
                        // the stored parameter.
                        retVal = channel.Clone() as ChannelMeasurementParameter;
                    }
                }
            }
            retVal.CalcultionBase = CalculationBase.BAUTO;
            retVal.Quantity = quantity;
            retVal.ChannelDescription = channelName;
            return retVal;
        }
        /// <summary>
        /// True when any parameter in the group has this channel number, whatever its base or
        /// quantity.
        /// </summary>
        public bool IsChannelExistInGroup(Group group, uint channelNumber)
        {
            bool isExist = false;

            List<ChannelMeasurementParameter> channels;
            if (_groupToChannelParameterMapping.TryGetValue(group, out channels))
            {
                if (channels.Any(x => x.ChannelNumber == channelNumber))
                    isExist = true;
            }

            return isExist;
        }
        /// <summary>
        /// Returns the last stored parameter in the group with the requested quantity, uncloned;
        /// the quantity assignment leaves it unchanged because the match already required equal
        /// quantity.
        /// </summary>
        public ChannelMeasurementParameter GetSelectedChannelParameter(Group group, QuantityEnum quantity)
        {
            ChannelMeasurementParameter retVal = null;

            List<ChannelMeasurementParameter> channels;
            if (_groupToChannelParameterMapping.TryGetValue(group, out channels))
            {
                foreach (ChannelMeasurementParameter channel in channels)
                {
                    if (channel.Group == group && channel.Quantity == quantity)
                        retVal = channel;
                }
            }
            retVal.Quantity = quantity;
            return retVal;
        }




        /// <summary>
        /// A fixed set of five groups, returned whatever parameters were loaded.
        /// </summary>
        public IEnumerable<Group> GetAllEnergyGroups()
        {
            HashSet<Group> ret = new HashSet<Group>() { Group.Energy, Group.Active, Group.Reactive, Group.ActivePositive, Group.ActiveNegative };

            return ret;
        }

        /// <summary>
        /// Returns a one-element set holding the current feeder ID, since the container keeps data
        /// for one feeder only.
        /// </summary>
        public IEnumerable<uint> GetSupportedNetworkFeederParametersNetworkNumbers()
        {
            return new HashSet<uint>() { _feederID };
        }
        /// <summary>
        /// The network number plays no part; the answer is the same single feeder as above.
        /// </summary>
        public IEnumerable<uint> GetSupportedNetworkFeederParametersFeederNumbers(uint networkNumber)
        {
            return new HashSet<uint>() { _feederID };
        }
        /// <summary>
        /// Filters the feeder-and-station list by exact base and quantity, giving each matching
        /// group once.
        /// </summary>
        public IEnumerable<Group> GetSupportednetworkFeederParametersGroups(CalculationBase calcBase, QuantityEnum quantity)
        {
            HashSet<Group> results = new HashSet<Group>();

            foreach (var netWorkFeederParameter in _networkFeederParameters)
            {
                if (netWorkFeederParameter.CalcultionBase == calcBase && netWorkFeederParameter.Quantity == quantity)
                    results.Add(netWorkFeederParameter.Group);
            }

            return results;
        }
        public IEnumerable<Group> GetSupportednetworkFeederParametersGroups()
        {
            HashSet<Group> results = new HashSet<Group>();

            foreach (var netWorkFeederParameter in _networkFeederParameters)
                results.Add(netWorkFeederParameter.Group);

            return results;
        }
        /// <summary>
        /// Distinct phases recorded for the group across stored feeder and station parameters.
        /// </summary>
        public IEnumerable<PhaseMeasurementEnum> GetSupportedNetworkFeederParametersPhases(Group group)
        {
            HashSet<PhaseMeasurementEnum> results = new HashSet<PhaseMeasurementEnum>();

            foreach (var netWorkFeederParameter in _networkFeederParameters)
            {
                if (netWorkFeederParameter.Group == group)
                    results.Add(netWorkFeederParameter.Phase);
            }

            return results;
        }
        /// <summary>
        /// Bases stored for the exact group and phase pair.
        /// </summary>
        public IEnumerable<CalculationBase> GetSupportedNetworkFeederParametersBases(Group group, PhaseMeasurementEnum phase)
        {
            HashSet<CalculationBase> results = new HashSet<CalculationBase>();

            foreach (var netWorkFeederParameter in _networkFeederParameters)
            {
                if (group == netWorkFeederParameter.Group && phase == netWorkFeederParameter.Phase)
                    results.Add(netWorkFeederParameter.CalcultionBase);
            }

            return results;
        }
        /// <summary>
        /// Besides group, phase and base, this overload also requires the stored feeder number to
        /// equal feederNumber; the network number plays no part.
        /// </summary>
        public IEnumerable<QuantityType> GetSupportedNetworkFeederParametersQuantities(
            uint networkNumber, uint feederNumber, Group group, PhaseMeasurementEnum phase, CalculationBase calculationBase)
        {
            HashSet<QuantityType> results = new HashSet<QuantityType>();

            foreach (var netWorkFeederParameter in _networkFeederParameters)
            {
                if (netWorkFeederParameter.FeederNumber == feederNumber
                    && netWorkFeederParameter.Group == group
                    && netWorkFeederParameter.Phase == phase
                    && netWorkFeederParameter.CalcultionBase == calculationBase)
                {
                    QuantityType quantityType = ConvertQuantityEnumToQuantityType(netWorkFeederParameter.Quantity);
                    results.Add(quantityType);

                }
            }
            return results;
        }
        /// <summary>
        /// Used by the harmonic range query to learn which quantity types exist for a group and
        /// phase, whatever their base.
        /// </summary>
        public IEnumerable<QuantityType> GetSupportedParametersQuantities(Group group, PhaseMeasurementEnum phase)
        {
            HashSet<QuantityType> results = new HashSet<QuantityType>();

            foreach (var netWorkFeederParameter in _networkFeederParameters)
            {
                if (netWorkFeederParameter.Group == group && netWorkFeederParameter.Phase == phase)
                {
                    QuantityType quantityType = ConvertQuantityEnumToQuantityType(netWorkFeederParameter.Quantity);
                    results.Add(quantityType);
                }
            }

            return results;
        }
        /// <summary>
        /// Filters on group and phase only. Excluding QSAMPLE keeps the converter, which has no
        /// QSAMPLE case, from throwing.
        /// </summary>
        public IEnumerable<QuantityType> GetSupportedNetworkFeederParametersQuantities(Group group, PhaseMeasurementEnum phase, CalculationBase calculationBase)
        {
            HashSet<QuantityType> results = new HashSet<QuantityType>();

            foreach (var netWorkFeederParameter in _networkFeederParameters)
            {
                if (netWorkFeederParameter.Group == group &&
                    netWorkFeederParameter.Phase == phase
                    && netWorkFeederParameter.Quantity != QuantityEnum.QSAMPLE)
                {
                    QuantityType quantityType = ConvertQuantityEnumToQuantityType(netWorkFeederParameter.Quantity);
                    results.Add(quantityType);

                }
            }
            return results;
        }
        /// <summary>
        /// Returns the first parameter in the group and phase whose quantity matches. When QSAMPLE
        /// is requested, any quantity qualifies, so the first parameter for the group and phase is
        /// used.
        /// </summary>
        public NetworkFeederMeasurementParameter GetSelectedNetworkFeederParameter(Group group, PhaseMeasurementEnum phase, QuantityEnum quantity)
        {
            foreach (var netWorkFeederParameter in _networkFeederParameters)
            {
                if (netWorkFeederParameter.Group == group &&
                    netWorkFeederParameter.Phase == phase)
                {
                    if (netWorkFeederParameter.Quantity == quantity || quantity == QuantityEnum.QSAMPLE)
                    {
                        if (quantity == QuantityEnum.QSAMPLE                             // this means that sample was selected in the parameter list
                            && netWorkFeederParameter.Quantity != QuantityEnum.QSAMPLE)  // this means that the respective parameter is not sample 
                        {
                            // A non-sample parameter is cloned before its quantity becomes
                            // QSAMPLE, so the stored MIN_MAX or QAVG entry stays as it was for
                            // later lookups.
                            NetworkFeederMeasurementParameter retParam = netWorkFeederParameter.Clone() as NetworkFeederMeasurementParameter;
                            retParam.Quantity = QuantityEnum.QSAMPLE;
                            return retParam;
                        }

                        return netWorkFeederParameter;
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// First match by group and quantity, phase ignored; null when nothing matches.
        /// </summary>
        public NetworkFeederMeasurementParameter GetSelectedNetworkFeederParameter(Group group, QuantityEnum quantity)
        {
            foreach (var netWorkFeederParameter in _networkFeederParameters)
            {
                if (netWorkFeederParameter.Group == group &&
                    netWorkFeederParameter.Quantity == quantity)
                {
                    return netWorkFeederParameter;
                }
            }

            return null;
        }




        /// <summary>
        /// Builds the custom mapping the same way AddChannelParameter builds the channel one, keyed
        /// by the parameter's string group.
        /// </summary>
        private void AddCustomParameter(MeasurementParameterBase condition)
        {
            CustomMeasurementParameter customParam = condition as CustomMeasurementParameter;
            if (customParam == null)
                return;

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
        /// Returns a copy of the custom group names.
        /// </summary>
        public IEnumerable<string> GetSupportedCustomParametersGroupNames()
        {
            return _groupToCustomParameterMapping.Keys.ToList();
        }
        public IEnumerable<CalculationBase> GetSupportedCustomParametersBases(string group)
        {
            HashSet<CalculationBase> results = new HashSet<CalculationBase>();

            List<CustomMeasurementParameter> customParamController;
            if (_groupToCustomParameterMapping.TryGetValue(group, out customParamController))
            {
                foreach (var param in customParamController)
                {
                    results.Add(param.CalcultionBase);
                }
            }

            return results;
        }
        /// <summary>
        /// Converts the quantity of every custom parameter in the group, so a group holding MIN_MAX
        /// and Mean95 yields MinMax once.
        /// </summary>
        public IEnumerable<QuantityType> GetSuppoterCustomParametersQuantityTypes(string group, CalculationBase calculationBase)
        {
            HashSet<QuantityType> results = new HashSet<QuantityType>();

            List<CustomMeasurementParameter> customParamController;
            if (_groupToCustomParameterMapping.TryGetValue(group, out customParamController))
            {
                foreach (var param in customParamController)
                {
                    QuantityType QuantityType = ConvertQuantityEnumToQuantityType(param.Quantity);
                    results.Add(QuantityType);
                }
            }

            return results;
        }
        /// <summary>
        /// Keeps the last parameter in the group whose quantity matches, or simply the last one
        /// when QSAMPLE is requested. No clone is made, so the quantity assignment below changes
        /// the stored parameter and later lookups in this group see the new quantity.
        /// </summary>
        public CustomMeasurementParameter GetSelectedCustomParameter(string group, CalculationBase calculationBase, QuantityEnum quantity)
        {
            CustomMeasurementParameter retVal = null;

            List<CustomMeasurementParameter> customParamController;
            if (_groupToCustomParameterMapping.TryGetValue(group, out customParamController))
            {
                foreach (var param in customParamController)
                {
                    if (param.Quantity == quantity || quantity == QuantityEnum.QSAMPLE)
                    {
                        retVal = param;
                    }
                }
            }

            retVal.Quantity = quantity;

            return retVal;
        }







        /// <summary>
        /// Narrows 0..1023 to the tightest limits over every quantity type the channel offers. For
        /// example, if MinMax reports harmonics 2 to 50 and Avg reports 1 to 40, the result is min
        /// 2 and max 40. Null limits leave the bounds unchanged.
        /// </summary>
        public void GetChannelHarmonicParameterMinMaxRange(Group group, uint channel, string channelName, out int min, out int max)
        {
            min = DEFAULT_MIN_HARMONIC_RANGE;
            max = DEFAULT_MAX_HARMONIC_RANGE;

            ChannelMeasurementParameter selectedParam;

            foreach (var qType in GetSuppoterChannelParametersQuantityTypes(group, channel))
            {
                // Each type is mapped back to a stored quantity; the returned parameter is a
                // clone, so the overwritten base and quantity leave the stored data unchanged.
                selectedParam = GetSelectedChannelParameter(group, channel, channelName, ConvertQuantityEnumFromQuantityType(qType));

                if (selectedParam.MinimumHarmonicNum != null)
                {
                    if ((int)selectedParam.MinimumHarmonicNum > min)
                        min = (int)selectedParam.MinimumHarmonicNum;
                }

                if (selectedParam.MaximumHarmonicNum != null)
                {
                    if ((int)selectedParam.MaximumHarmonicNum < max)
                        max = (int)selectedParam.MaximumHarmonicNum;
                }
            }
        }
        /// <summary>
        /// With no phase, returns the defaults 0 and 1023 at once. Otherwise it narrows them over
        /// each quantity type stored for the group and phase, the same way as the channel version.
        /// </summary>
        public void GetNetworkFeederHarmonicParameterMinMaxRange(Group group, PhaseMeasurementEnum? phase, out int min, out int max)
        {
            min = DEFAULT_MIN_HARMONIC_RANGE;
            max = DEFAULT_MAX_HARMONIC_RANGE;
            PhaseMeasurementEnum ePhase = PhaseMeasurementEnum.No_Phase;

            if (phase != null)
                ePhase = (PhaseMeasurementEnum)phase;
            else
                return;


            NetworkFeederMeasurementParameter selectedParam;
            foreach (var qType in GetSupportedParametersQuantities(group, ePhase))
            {
                // MinMax stands for Mean95 too, so a group and phase offering only Mean95 is
                // looked up by that quantity.
                selectedParam = GetSelectedNetworkFeederParameter(group, ePhase, ConvertQuantityEnumFromQuantityType(qType))
                    ?? GetSelectedNetworkFeederParameter(group, ePhase, QuantityEnum.Mean95);

                if (selectedParam.MinimumHarmonicNum != null)
                {
                    if ((int)selectedParam.MinimumHarmonicNum > min)
                        min = (int)selectedParam.MinimumHarmonicNum;
                }

                if (selectedParam.MaximumHarmonicNum != null)
                {
                    if ((int)selectedParam.MaximumHarmonicNum < max)
                        max = (int)selectedParam.MaximumHarmonicNum;
                }
            }
        }

        /// <summary>
        /// Reverses the UI type for lookups. MinMaxAvg maps to QAVG, and MinMax maps only to
        /// MIN_MAX, which is why the feeder range lookup also tries Mean95; other types throw.
        /// </summary>
        private static QuantityEnum ConvertQuantityEnumFromQuantityType(QuantityType quantity)
        {
            switch (quantity)
            {
                case QuantityType.MinMax:
                    return QuantityEnum.MIN_MAX;

                case QuantityType.Avg:
                    return QuantityEnum.QAVG;

                case QuantityType.Sample:
                    return QuantityEnum.QSAMPLE;

                case QuantityType.MinMaxAvg:
                    return QuantityEnum.QAVG;

                case QuantityType.Sum:
                    return QuantityEnum.QSUM;

                default:
                    throw new NotSupportedException("ComponentParameterContainer.ConverQuantityEnumToQuantityType:Not supported quantityEnum");
            }
        }

        #endregion
    }
}
