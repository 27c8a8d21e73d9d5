/*
 * Builds an editable view of a unit's channel setup from a flat
 * ConfigurationParameterAndValueContainer. The constructor reads the preset once and groups the
 * channel-scoped parameters by channel number. It then turns them into view models for physical
 * channels, networks, analog channels, digital channels and relays. It uses the electrical map
 * string when the preset has one, and PresetUtils lookups on the preset otherwise. Boolean
 * occupancy lists track which virtual channel IDs (1 to 32 and 1000 upward), network IDs and
 * feeder IDs are taken, so new items get the lowest free number and removals free it again. Child
 * UpdateValueEvent handlers route through UpdateValues into the overridable
 * pchVM_UpdateValueEvent, and the synchronization flag, IsEditable and IsG5 together decide
 * whether the children can be edited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Configurations;
using System.Windows.Input;
using FENROBEX.Client.Infrastructers.Commands;
using FENROBEX.Client.Infrastructers.ViewModels.Preset;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using System.Collections.ObjectModel;
using FENROBEX.Data.Common.Values;
using FENROBEX.Translator;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Client.Infrastructers.ViewModels
{
    /// <summary>
    /// Base module for the general advanced configuration module.
    /// </summary>
    public class AdvancedConfigurationViewModuleBase : BaseNamedViewModel, INetworkDataSource
    {
        #region Private Variables
        /// <summary>
        /// Occupancy flags for virtual channel IDs 0 to 32, where index i is true when ID i is
        /// taken. UpdateIDs fills index 0, but allocation starts at 1, so ID 0 is never handed out.
        /// </summary>
        private List<Boolean> _channelIDs32;
        /// <summary>
        /// Occupancy flags for virtual channel IDs from 1000 upward, stored with an offset: index 0
        /// stands for ID 1000, so ID 1005 sits at index 5. Neither list records IDs 33 to 999.
        /// </summary>
        private List<Boolean> _channelIDs1000;
        /// <summary>
        /// Occupancy flags for network IDs, indexed directly by ID. UpdateAvailableIDS first fills
        /// them, allocation extends them, and UpdateFeedersAndNetworks rebuilds them after a
        /// network is deleted.
        /// </summary>
        private List<Boolean> _networkIDs;
        /// <summary>
        /// Occupancy flags for feeder IDs, indexed directly by ID, with the same fill, allocate and
        /// rebuild lifecycle as _networkIDs.
        /// </summary>
        private List<Boolean> _feedersIDs;
        /// <summary>
        /// Maps each physical AC voltage channel number to its display name. CreatePhysicalChannels
        /// fills it, GetAvailablePhysicalIDs offers its keys for logical-channel tags, and its size
        /// gates CanAddNetwork.
        /// </summary>
        private Dictionary<UInt32, String> _voltagePhysicalChannels;
        /// <summary>
        /// Maps each physical AC current channel number to its display name.
        /// GetAvailablePhysicalIDs offers its keys for feeder tags, and GetPhysicalChannelName
        /// checks it after the voltage map.
        /// </summary>
        private Dictionary<UInt32, String> _currentPhysicalsChannels;
        private Boolean _isEditable = true;
        /// <summary>
        /// Mirrors the C_PREF_IS_SYNCHRONIZED_WITH_UNIT preset value. While it is true,
        /// IsChannelConfigurationValid accepts everything and children stay disabled unless IsG5 is
        /// set.
        /// </summary>
        protected Boolean _isSynchronized;
        /// <summary>
        /// True only while the constructor runs. The finally block resets it, so it is false after
        /// construction even when building throws, and derived classes can read it to tell
        /// build-time work apart from later edits.
        /// </summary>
        protected Boolean _inBuild;
        /// <summary>
        /// Electrical map parsed from the preset. It is stored only when the preset has a non-empty
        /// electrical configuration string and otherwise stays null.
        /// </summary>
        protected SystemElectricalMap _eMap;
        /// <summary>
        /// The original preset container, kept so ChangeIDOfChannel can write deletion entries into
        /// it when a virtual channel is renumbered.
        /// </summary>
        private ConfigurationParameterAndValueContainer _presetConfigurations;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor for AdvancedConfigurationViewModuleBase, that builds the common data for the 
        /// general configuration module.
        /// </summary>
        /// <param name="presetConfigurations">Container that contains the initial configuration.</param>
        /// <param name="isEditable">Boolean that represents if the configuration should be editable. If set on true user can configure physical channels and all channels, otherwise
        /// set is physical channel and all channels may be configured.</param>
        /// <param name="showAdvanceButton">Boolean that indicated if the "Advanced" button should be shown to user.</param>
        public AdvancedConfigurationViewModuleBase(ConfigurationParameterAndValueContainer presetConfigurations, Boolean isEditable, Boolean showAdvanceButton)
            : base("")
        {
            // Every exception is logged instead of thrown, so a malformed preset yields a partly
            // filled view model rather than a failed construction, and the finally block always
            // clears _inBuild.
            try
            {
                // Set before any child is built, so anything that reads _inBuild during
                // construction sees the build as in progress.
                _inBuild = true;
                ShowAdvanceButton = showAdvanceButton;
                // initializes member variables 
                _channelIDs32 = new List<Boolean>();
                // The capacity only reserves space. The list stays empty until UpdateIDs appends
                // 101 entries, one for each ID from 1000 to 1100.
                _channelIDs1000 = new List<Boolean>(101);
                _networkIDs = new List<Boolean>();
                _feedersIDs = new List<Boolean>();
                _voltagePhysicalChannels = new Dictionary<UInt32, String>();
                _currentPhysicalsChannels = new Dictionary<UInt32, String>();

                // Filled only on the map path, with one display name per DC voltage channel.
                VdcChannels = new List<String>();

                // Both analog collections are created before the inner try, so the validation and
                // enable loops can iterate them even when building fails. No code in this class
                // adds to AnalogOutputChannels.
                AnalogInputChannels = new ObservableCollection<AnalogChannelViewModel>();
                AnalogOutputChannels = new ObservableCollection<AnalogChannelViewModel>();

                // The local default is overwritten by the out parameter. When the preset lacks the
                // flag, _isSynchronized keeps its default of false.
                Boolean synchronized = true;
                if (presetConfigurations.TryGetConfigurationValue<Boolean>(StandardConfigurationEnum.C_PREF_IS_SYNCHRONIZED_WITH_UNIT, out synchronized))
                {
                    _isSynchronized = synchronized;
                }
                
                // Assigning through the property raises the IsEditable change notification.
                IsEditable = isEditable;
                
                _presetConfigurations = presetConfigurations;

                // Children start editable only when the module is editable and not synchronized.
                // For example, isEditable true with a synchronized preset gives false, so every
                // channel created below starts read-only. EnableDisableConfiguration later
                // recomputes this value and also takes IsG5 into account.
                Boolean frequencyEnabled = isEditable && !_isSynchronized;
                IsFrequencyEnabled = frequencyEnabled;

                try
                {
                    // These collections must exist before MapPhysicalAndVirtualChannels and
                    // CreateNetworks add items to them.
                    PhysicalChannels = new ObservableCollection<PhysicalChannelViewModel>();
                    Networks = new ObservableCollection<NetworkNodeViewModel>();
                    // Toolbar commands for the network list. Add is enabled by CanAddNetwork,
                    // which needs any physical AC voltage or current channel, and Delete by
                    // CanDeleteNetwork, which needs a selected network that allows deletion. The
                    // labels come from the translation table, with English fallbacks.
                    NetworkCommands = new List<ICommand>
                                          {
                    new ToolbarCommand(AddNewNetwork, CanAddNetwork, ToolbarButtonType.Add, TranslationManager.Instance.TranslateOrSetDefault("Inf_Component_AdvancedConfiguration_AddNetwork", "Add network")),
                    new ToolbarCommand(DeleteNetwork, CanDeleteNetwork, ToolbarButtonType.Delete, TranslationManager.Instance.TranslateOrSetDefault("Inf_Component_AdvancedConfiguration_DeleteNetwork", "Delete network")), };

                    // Physical channel numbers and network-logical channel numbers are extracted
                    // from the preset. The physical set may lose one channel below, and both sets
                    // drive ID marking and view model creation.
                    HashSet<UInt32> physicalChannels = PresetUtils.ExtractPhysicalChannels(presetConfigurations);
                    HashSet<UInt32> networkLogicalChannels = PresetUtils.ExtractVirualChannels(presetConfigurations);
                    String electricalSchemeString;
                    SystemElectricalMap map = null;

                    // A map is built only from a non-empty electrical configuration string.
                    // Without a map, the digital lists are read straight from the preset in the
                    // else branch further down.
                    if (presetConfigurations.TryGetConfigurationValue<String>(StandardConfigurationEnum.C_PREF_ELECTRICAL_CONFIGURATION, out electricalSchemeString)
                        && !String.IsNullOrEmpty(electricalSchemeString))
                    {
                        map = new SystemElectricalMap(electricalSchemeString);
                    }

                    Double frequencyValue = 0;

                    // Frequency stays null when the preset has no incoming signal frequency.
                    // ShowFrequency then reports false, and IsChannelConfigurationValid fails
                    // unless the module is synchronized.
                    if (presetConfigurations.TryGetConfigurationValue<Double>(StandardConfigurationEnum.C_PREF_INCOMING_SIGNAL_FREQUENCY, out frequencyValue))
                    {
                        Frequency = new ChannelFrequency(frequencyValue);
                        Frequency.UpdateValueEvent += UpdateValues;
                    }

                    // Physical channels, networks and the network and feeder ID lists are built
                    // only when the preset has at least one physical channel.
                    if (physicalChannels.Count > 0)
                    {
                        // Iterates over a copy because the loop removes from the set, and removing
                        // from a HashSet while enumerating it would throw.
                        foreach (UInt32 physicalChannel in new List<UInt32>(physicalChannels))
                        {
                            Byte multiplier;
                            // Builds the key for this channel's multiplier ratio parameter, read
                            // as a one-byte unsigned value.
                            ChannelConfiguration multiplierConfiguration = new ChannelConfiguration(StandardConfigurationEnum.PQ_PREF_MULTIPLIER_RATIO_FOR_CHANNEL, FENROBEXType.UINT1, physicalChannel);
                            if (presetConfigurations.TryGetConfigurationValue<Byte>(multiplierConfiguration, out multiplier))
                            {
                                // A channel whose multiplier ratio is 2 is dropped from the
                                // physical set, so it gets no view model and no ID marking. The
                                // loop stops at the first such channel, so at most one is removed;
                                // for example, {1,2,3} with channel 2 at ratio 2 becomes {1,3}.
                                if (multiplier == 2)
                                {
                                    physicalChannels.Remove(physicalChannel);
                                    break;
                                }
                            }
                        }

                        // do the mapping between physical and virtual channels
                        UpdateIDs(physicalChannels);

                        // Physical channel numbers have already been marked as used, so virtual
                        // allocation never hands them out. Without a map, every network-logical
                        // channel from the preset is marked as well.
                        if (map == null)
                        {
                            UpdateIDs(networkLogicalChannels);
                        }
                        else
                        {
                            // With a map, only the virtual channels that the map also assigns a
                            // tag to are marked. If none qualify, the preset's network-logical set
                            // is marked instead.
                            IEnumerable<UInt32> existingChannels = map.GetAllExistingVirtualChannels();
                            List<UInt32> availableChannels = new List<UInt32>();
                            Dictionary<UInt32, TagConfigEnum> channelToTag = map.GetChannelToTagMap();
                            foreach (UInt32 channel in existingChannels)
                            {
                                if (channelToTag.ContainsKey(channel))
                                {
                                    availableChannels.Add(channel);
                                }
                            }

                            HashSet<UInt32> existingLogicalChannels = new HashSet<UInt32>(availableChannels);
                            // Count(p => true) counts every item, so this branch runs when at
                            // least one mapped virtual channel has a tag.
                            if (existingLogicalChannels.Count(p => true) > 0)
                            {
                                UpdateIDs(existingLogicalChannels);
                            }
                            else
                            {
                                UpdateIDs(networkLogicalChannels);
                            }
                        }
                        
                        // group the network configurations by channels
                        IEnumerable<IGrouping<UInt32, ConfigurationParameterAndValue>> result = from conf in presetConfigurations.GetAllConfigurationsParameterAndValues()
                                                                                                where conf.ConfigurationParameter is ChannelConfiguration
                                                                                                group conf by ((ChannelConfiguration)conf.ConfigurationParameter).Channel;


                        // map the physical and virtual channels
                        List<VirtualChannel> virtualChannels = this.MapPhysicalAndVirtualChannels(physicalChannels, networkLogicalChannels, result, frequencyEnabled);

                        // create the view models for networks
                        this.CreateNetworks(virtualChannels, presetConfigurations, frequencyEnabled);
                    }

                    // Map path. Each channel category below comes from the map's per-type channel
                    // list, and every listed number is marked as used in the virtual ID lists
                    // through UpdateIDs before its view models are built.
                    if (map != null)
                    {
                        _eMap = map;
                        List<UInt32> channels;
                        // DC voltage channels become plain names in VdcChannels. A channel the map
                        // has no name for is shown as its number, so channel 7 becomes "7".
                        if (map.TryGetChannelsByType(ChannelTypeEnum.CT_VOLTAGE_DC, out channels))
                        {
                            UpdateIDs(new HashSet<UInt32>(channels));
                            foreach (UInt32 channel in channels)
                            {
                                String channelName;
                                if (map.TryGetChannelName(channel, out channelName))
                                {
                                    VdcChannels.Add(channelName);
                                }
                                else
                                {
                                    VdcChannels.Add(channel.ToString());
                                }
                            }
                            // Set only when the map lists DC voltage channels; otherwise HasVdc
                            // keeps its default of false.
                            HasVdc = VdcChannels.Count > 0;
                        }

                        // The digital and relay collections are created in both the map branch and
                        // the preset branch, because the validation, error and enable loops
                        // iterate all of them.
                        DigitalInputChannels = new ObservableCollection<DigitalInputViewModel>();
                        DigitalOutputChannels = new ObservableCollection<DigitalInputViewModel>();
                        RelayChannels = new ObservableCollection<DigitalInputViewModel>();

                        // Binary inputs and dry-contact binary inputs both go into
                        // DigitalInputChannels, each keeping its own ChannelTypeEnum so they can
                        // still be told apart.
                        if (map.TryGetChannelsByType(ChannelTypeEnum.CT_BINARY_INPUT, out channels))
                        {
                            UpdateIDs(new HashSet<UInt32>(channels));
                            foreach (UInt32 channel in channels)
                            {
                                String channelName;
                                if (!map.TryGetChannelName(channel, out channelName))
                                {
                                    channelName = channel.ToString();
                                }
                                // Digital items use the same starting edit rule as the other
                                // children (editable and not synchronized), and their edits are
                                // forwarded through UpdateValues.
                                DigitalInputViewModel digital = new DigitalInputViewModel(channelName, channel, ChannelTypeEnum.CT_BINARY_INPUT);
                                digital.IsEditable = frequencyEnabled;
                                digital.UpdateValueEvent += UpdateValues;
                                DigitalInputChannels.Add(digital);
                            }

                        }
                        // Dry-contact inputs are handled only on this map path; the preset branch
                        // never queries this type.
                        if (map.TryGetChannelsByType(ChannelTypeEnum.CT_BINARY_INPUT_DRY_CONTACTS, out channels))
                        {
                            UpdateIDs(new HashSet<UInt32>(channels));
                            foreach (UInt32 channel in channels)
                            {
                                String channelName;
                                if (!map.TryGetChannelName(channel, out channelName))
                                {
                                    channelName = channel.ToString();
                                }
                                DigitalInputViewModel digital = new DigitalInputViewModel(channelName, channel, ChannelTypeEnum.CT_BINARY_INPUT_DRY_CONTACTS);
                                digital.IsEditable = frequencyEnabled;
                                digital.UpdateValueEvent += UpdateValues;
                                DigitalInputChannels.Add(digital);
                            }

                        }
                        // Binary outputs are held in DigitalOutputChannels, but they use the same
                        // DigitalInputViewModel type with CT_BINARY_OUTPUT.
                        if (map.TryGetChannelsByType(ChannelTypeEnum.CT_BINARY_OUTPUT, out channels))
                        {
                            UpdateIDs(new HashSet<UInt32>(channels));
                            foreach (UInt32 channel in channels)
                            {
                                String channelName;
                                if (!map.TryGetChannelName(channel, out channelName))
                                {
                                    channelName = channel.ToString();
                                }
                                DigitalInputViewModel digital = new DigitalInputViewModel(channelName, channel, ChannelTypeEnum.CT_BINARY_OUTPUT);
                                digital.UpdateValueEvent += UpdateValues;
                                digital.IsEditable = frequencyEnabled;
                                DigitalOutputChannels.Add(digital);

                            }
                        }
                        // Relay outputs go into RelayChannels with the same naming fallback and
                        // event wiring as the other digital items.
                        if (map.TryGetChannelsByType(ChannelTypeEnum.CT_RELAY_OUTPUT, out channels))
                        {
                            UpdateIDs(new HashSet<UInt32>(channels));
                            foreach (UInt32 channel in channels)
                            {
                                String channelName;
                                if (!map.TryGetChannelName(channel, out channelName))
                                {
                                    channelName = channel.ToString();
                                }
                                DigitalInputViewModel digital = new DigitalInputViewModel(channelName, channel, ChannelTypeEnum.CT_RELAY_OUTPUT);
                                digital.UpdateValueEvent += UpdateValues;
                                digital.IsEditable = frequencyEnabled;
                                RelayChannels.Add(digital);
                            }
                        }

                        // Regroups all channel-scoped parameters by channel number. The earlier
                        // grouping exists only when physical channels were present, so this query
                        // is needed on every map path.
                        IEnumerable<IGrouping<UInt32, ConfigurationParameterAndValue>> results = from conf in presetConfigurations.GetAllConfigurationsParameterAndValues()
                                                                                 where conf.ConfigurationParameter is ChannelConfiguration
                                                                                 group conf by ((ChannelConfiguration)conf.ConfigurationParameter).Channel;


                        // Grouping yields one group per channel number, so each key is written
                        // exactly once.
                        Dictionary<UInt32, IEnumerable<ConfigurationParameterAndValue>> channelOptions = new Dictionary<UInt32, IEnumerable<ConfigurationParameterAndValue>>();

                        foreach (IGrouping<UInt32, ConfigurationParameterAndValue> result in results)
                        {
                            channelOptions[result.Key] = result;
                        } 

                        // Analog channels of four map types are collected here and sorted by ID
                        // before they are published.
                        List<AnalogChannelViewModel> analogs = new List<AnalogChannelViewModel>();

                        // AC current inputs. A channel gets a view model only when the preset
                        // holds at least one parameter for it; channels without parameters are
                        // still marked as used but are not shown.
                        if (map.TryGetChannelsByType(ChannelTypeEnum.CT_CURRENT_AC_IN, out channels))
                        {
                            UpdateIDs(new HashSet<UInt32>(channels));
                            foreach (UInt32 channel in channels)
                            {
                                String channelName;
                                if (!map.TryGetChannelName(channel, out channelName))
                                {
                                    channelName = channel.ToString();
                                }

                                IEnumerable<ConfigurationParameterAndValue> parameterAndValues;
                                // The channel's own parameters are wrapped in a new container, so
                                // CreateAnalogChannel reads only this channel's settings.
                                if (channelOptions.TryGetValue(channel, out parameterAndValues))
                                {
                                    ConfigurationParameterAndValueContainer params1 = new ConfigurationParameterAndValueContainer(parameterAndValues.ToList());
                                    AnalogChannelViewModel an1 = PresetUtils.CreateAnalogChannel(frequencyEnabled, channel, params1, ChannelTypeEnum.CT_CURRENT_AC_IN);
                                    an1.UpdateValueEvent += UpdateValues;
                                    analogs.Add(an1);
                                }

                            }
                        }

                        // DC current inputs, handled the same way as AC currents: the ID is
                        // marked, and a view model is built only when the channel has parameters.
                        if (map.TryGetChannelsByType(ChannelTypeEnum.CT_CURRENT_DC_IN, out channels))
                        {
                            UpdateIDs(new HashSet<UInt32>(channels));
                            foreach (UInt32 channel in channels)
                            {
                                String channelName;
                                if (!map.TryGetChannelName(channel, out channelName))
                                {
                                    channelName = channel.ToString();
                                }

                                IEnumerable<ConfigurationParameterAndValue> parameterAndValues;
                                if (channelOptions.TryGetValue(channel, out parameterAndValues))
                                {
                                    ConfigurationParameterAndValueContainer params1 = new ConfigurationParameterAndValueContainer(parameterAndValues.ToList());
                                    AnalogChannelViewModel an1 = PresetUtils.CreateAnalogChannel(frequencyEnabled, channel, params1, ChannelTypeEnum.CT_CURRENT_DC_IN);
                                    an1.UpdateValueEvent += UpdateValues;
                                    analogs.Add(an1);
                                }
                            }
                        }     

                        // DC voltage inputs, built the same way. These are distinct from the
                        // CT_VOLTAGE_DC channels that only feed the VdcChannels names.
                        if (map.TryGetChannelsByType(ChannelTypeEnum.CT_VOLTAGE_DC_IN, out channels))
                        {
                            UpdateIDs(new HashSet<UInt32>(channels));
                            foreach (UInt32 channel in channels)
                            {
                                String channelName;
                                if (!map.TryGetChannelName(channel, out channelName))
                                {
                                    channelName = channel.ToString();
                                }

                                IEnumerable<ConfigurationParameterAndValue> parameterAndValues;
                                if (channelOptions.TryGetValue(channel, out parameterAndValues))
                                {
                                    ConfigurationParameterAndValueContainer params1 = new ConfigurationParameterAndValueContainer(parameterAndValues.ToList());
                                    AnalogChannelViewModel an1 = PresetUtils.CreateAnalogChannel(frequencyEnabled, channel, params1, ChannelTypeEnum.CT_VOLTAGE_DC_IN);
                                    an1.UpdateValueEvent += UpdateValues;
                                    analogs.Add(an1);
                                }
                            }
                        }

                        // AC voltage inputs, the last analog type collected before sorting.
                        if (map.TryGetChannelsByType(ChannelTypeEnum.CT_VOLTAGE_AC_IN, out channels))
                        {
                            UpdateIDs(new HashSet<UInt32>(channels));
                            foreach (UInt32 channel in channels)
                            {
                                String channelName;
                                if (!map.TryGetChannelName(channel, out channelName))
                                {
                                    channelName = channel.ToString();
                                }

                                IEnumerable<ConfigurationParameterAndValue> parameterAndValues;
                                if (channelOptions.TryGetValue(channel, out parameterAndValues))
                                {
                                    ConfigurationParameterAndValueContainer params1 = new ConfigurationParameterAndValueContainer(parameterAndValues.ToList());
                                    AnalogChannelViewModel an1 = PresetUtils.CreateAnalogChannel(frequencyEnabled, channel, params1, ChannelTypeEnum.CT_VOLTAGE_AC_IN);
                                    an1.UpdateValueEvent += UpdateValues;
                                    analogs.Add(an1);
                                }
                            }
                        }

                        // Sorting by ID gives one display order regardless of type: an AC current
                        // channel 5 and a DC voltage channel 2 appear as 2, then 5.
                        if (analogs != null && analogs.Count > 0)
                        {
                            analogs = analogs.OrderBy(p => p.ID).ToList();

                            foreach (AnalogChannelViewModel analogChannel in analogs)
                            {
                                AnalogInputChannels.Add(analogChannel);
                            }

                        }

                    }
                    else
                    {
                        // Preset path without a map. Only the three digital collections are
                        // filled, from PresetUtils.GetChannelsAndType, whose dictionary maps
                        // channel number to name; no analog, dry-contact or DC voltage channels
                        // are built here.
                        DigitalInputChannels = new ObservableCollection<DigitalInputViewModel>();
                        DigitalOutputChannels = new ObservableCollection<DigitalInputViewModel>();
                        RelayChannels = new ObservableCollection<DigitalInputViewModel>();

                        // Each non-empty result is marked as used in the virtual ID lists before
                        // its view models are created, the same as on the map path.
                        Dictionary<UInt32,String> channels = PresetUtils.GetChannelsAndType(presetConfigurations, ChannelTypeEnum.CT_BINARY_INPUT);
                        if (channels.Count > 0)
                        {
                            UpdateIDs(new HashSet<UInt32>(channels.Keys));
                            foreach (KeyValuePair<UInt32, String> pair in channels)
                            {
                                DigitalInputViewModel digital = new DigitalInputViewModel(pair.Value, pair.Key, ChannelTypeEnum.CT_BINARY_INPUT);
                                digital.IsEditable = frequencyEnabled;
                                digital.UpdateValueEvent += UpdateValues;
                                DigitalInputChannels.Add(digital);
                            }

                        }

                        // Binary outputs from the preset, added to DigitalOutputChannels with the
                        // same edit rule and event wiring.
                        channels = PresetUtils.GetChannelsAndType(presetConfigurations, ChannelTypeEnum.CT_BINARY_OUTPUT);
                        if (channels.Count > 0)
                        {
                            UpdateIDs(new HashSet<UInt32>(channels.Keys));
                            foreach (KeyValuePair<UInt32, String> pair in channels)
                            {
                                DigitalInputViewModel digital = new DigitalInputViewModel(pair.Value, pair.Key, ChannelTypeEnum.CT_BINARY_OUTPUT);
                                digital.UpdateValueEvent += UpdateValues;
                                digital.IsEditable = frequencyEnabled;
                                DigitalOutputChannels.Add(digital);
                            }
                        }

                        // Relay outputs from the preset, added to RelayChannels.
                        channels = PresetUtils.GetChannelsAndType(presetConfigurations, ChannelTypeEnum.CT_RELAY_OUTPUT);
                        if (channels.Count > 0)
                        {
                            UpdateIDs(new HashSet<UInt32>(channels.Keys));
                            foreach (KeyValuePair<UInt32, String> pair in channels)
                            {
                                DigitalInputViewModel digital = new DigitalInputViewModel(pair.Value, pair.Key, ChannelTypeEnum.CT_RELAY_OUTPUT);
                                digital.UpdateValueEvent += UpdateValues;
                                digital.IsEditable = frequencyEnabled;
                                RelayChannels.Add(digital);
                            }
                        }

                        // Forced to false because DC voltage channels are known only from the map.
                        HasVdc = false;
                    }

                    // HasNoData is set only when every source is empty: no physical or logical
                    // channels in the preset, no DC voltage, and empty analog, digital and relay
                    // collections.
                    if ((physicalChannels.Count == 0) && (networkLogicalChannels.Count == 0) && !HasVdc && AnalogInputChannels.Count == 0 && AnalogOutputChannels.Count == 0
                        && DigitalInputChannels.Count == 0 && DigitalOutputChannels.Count == 0 && RelayChannels.Count == 0)
                    {
                        HasNoData = true;
                    }
                }
                catch (Exception ex)
                {
                    // Inner failures are logged. Collections created before the exception keep
                    // whatever had been added to them.
                    UILoggerUtils.LogException(ex);
                }
            }
            catch (Exception ex)
            {
                // Catches failures from before the inner try, such as in reading the
                // synchronization flag.
                UILoggerUtils.LogException(ex);
            }
            finally
            {
                // Runs whether or not the build failed, so _inBuild is false once the object is
                // returned.
                _inBuild = false;
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Holds whether children are currently enabled. It has no change notification of its own,
        /// so EnableDisableConfiguration raises one after updating it.
        /// </summary>
        public Boolean IsFrequencyEnabled { get; set; }

        /// <summary>
        /// Settable only within this assembly. When true, EnableDisableConfiguration keeps children
        /// enabled even while synchronized; the constructor does not read it.
        /// </summary>
        public Boolean IsG5 { get; internal set; }

        // Notifies the listeners that a virtual channel changed (firing an event)
        public void NotifyOnVirtualChannelChanged(VirtualChannel channel = null, UInt32 oldId = 0)
        {
            // The sender passed to handlers is not this view model but a Tuple of the changed
            // channel and its previous ID, so handlers must cast sender to Tuple<VirtualChannel,
            // UInt32>. Both parts default to null and 0.
            if (VirtualChanged != null)
            {
                VirtualChanged(new Tuple<VirtualChannel, UInt32>(channel, oldId), EventArgs.Empty);
            }
        }
        /// <summary>
        /// Raised only through NotifyOnVirtualChannelChanged, for example at the end of
        /// ChangeIDOfChannel.
        /// </summary>
        public event EventHandler VirtualChanged;
       
        /// <summary>
        /// Holds the refresh command.
        /// </summary>
        public ICommand RefreshCommand { get; set; }
            

        /// <summary>
        /// Gets or sets if the refresh button to be visible.
        /// </summary>
        public Boolean IsRefreshVisible { get; set; }

        /// <summary>
        /// Gets if the frequency channel should be shown.
        /// </summary>
        public Boolean ShowFrequency
        {
            // Derived from Frequency alone. The setter ignores the value, so the result only
            // reflects whether the preset supplied a frequency.
            get { return this.Frequency != null; }
            set { }
        }

        /// <summary>
        /// Holds if the user can edit the current content.
        /// </summary>
        public Boolean IsEditable
        {
            get { return _isEditable; }
            set 
            {
                // Changing IsEditable does not recompute IsFrequencyEnabled or the children's
                // states; EnableDisableConfiguration has to be called for that.
                _isEditable = value;
                RaisePropertyChanged("IsEditable");
            }
        }

        /// <summary>
        /// Holds the view models for networks.
        /// </summary>
        public ObservableCollection<NetworkNodeViewModel> Networks { get; set; }

        /// <summary>
        /// Holds the view models for physical channels.
        /// </summary>
        public ObservableCollection<PhysicalChannelViewModel> PhysicalChannels { get; set; }

        /// <summary>
        /// Analog inputs built on the map path, in ascending ID order.
        /// </summary>
        public ObservableCollection<AnalogChannelViewModel> AnalogInputChannels { get; set; }

        /// <summary>
        /// Created empty and not filled by this class, but still included in validation, error
        /// messages and enabling.
        /// </summary>
        public ObservableCollection<AnalogChannelViewModel> AnalogOutputChannels{ get; set; }

        /// <summary>
        /// Holds the view models for digital input.
        /// </summary>
        public ObservableCollection<DigitalInputViewModel> DigitalInputChannels { get; set; }

        /// <summary>
        /// Holds the view models for digital output.
        /// </summary>
        public ObservableCollection<DigitalInputViewModel> DigitalOutputChannels { get; set; }

        /// <summary>
        /// Relay outputs, held as DigitalInputViewModel items typed CT_RELAY_OUTPUT.
        /// </summary>
        public ObservableCollection<DigitalInputViewModel> RelayChannels { get; set; }

        /// <summary>
        /// Holds the selected network view model.
        /// </summary>
        public NetworkNodeViewModel SelectedNetwork { get; set; }

        /// <summary>
        /// Holds the commands for network. 
        /// <see cref="ICommand"/>
        /// </summary>
        public IEnumerable<ICommand> NetworkCommands { get; set; }

        /// <summary>
        /// Holds if the PQ is synchronized with the unit or not.
        /// </summary>
        public Boolean IsSinchronizedWithUnit
        {
            get { return _isSynchronized; }
            set
            {
                // The field changes before the update is reported, so pchVM_UpdateValueEvent
                // handlers see the new state, and enablement is recomputed last.
                _isSynchronized = value;
                // Looks up the parameter descriptor for the synchronization flag, so the change
                // can be reported as an ordinary configuration update carrying a boolean value.
                var parameterBase = StandardConfigurationMapping.Instance.GetParameterBase((StandardConfigurationEnum)StandardConfigurationEnum.C_PREF_IS_SYNCHRONIZED_WITH_UNIT);
                try
                {
                    // Exceptions from the update handler are logged here, so
                    // EnableDisableConfiguration still runs afterwards.
                    pchVM_UpdateValueEvent(this, new ConfigurationUpdateArgs(parameterBase, new FENROBEXValue<Boolean>(value, FENROBEXType.BOOL), false));
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
                EnableDisableConfiguration();
            }
        }
        #endregion

        #region Protected
        /// <summary>
        /// Gets if the user inputed data are valid. Basicly it will check the networks and the physical channels.
        /// </summary>
        /// <returns>true id the data are valid.</returns>
        public Boolean IsChannelConfigurationValid()
        {
            // A synchronized configuration counts as valid without any child being inspected.
            if (_isSynchronized)
            {
                return true;
            }
            // Checks run in a fixed order and stop at the first invalid item: physical channels,
            // frequency, networks, analog inputs, analog outputs, digital inputs, digital outputs,
            // then relays.
            foreach (PhysicalChannelViewModel channel in PhysicalChannels)
            {
                if (channel.IsInvalid())
                {
                    return false;
                }
            }

            // When the module is not synchronized, a missing frequency makes the configuration
            // invalid.
            if (Frequency == null || Frequency.IsInvalid())
            {
                return false;
            }

            foreach (NetworkNodeViewModel network in Networks)
            {
                if (network.IsInvalid())
                {
                    return false;
                }
            }

            if (Frequency.IsInvalid())
            {
                return false;
            }

            foreach (var channel in AnalogInputChannels) 
            {
                if (channel.IsInvalid())
                {
                    return false;
                }
            }

            foreach (var channel in AnalogOutputChannels)
            {
                if (channel.IsInvalid())
                {
                    return false;
                }
            }

            foreach (var channel in DigitalInputChannels) 
            {
                if (channel.IsInvalid())
                {
                    return false;
                }
            }

            foreach (var channel in DigitalOutputChannels)
            {
                if (channel.IsInvalid())
                {
                    return false;
                }
            }

            foreach (var channel in RelayChannels)
            {
                if (channel.IsInvalid())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gets the error message for the network input data.
        /// </summary>
        /// <returns>String representing the error message of the user input data.</returns>
        protected String GetChannelConfigurationErrorMessage()
        {
            // Walks the same collections as IsChannelConfigurationValid and returns the first
            // invalid item's message, or an empty string when everything passes. It does not look
            // at the synchronization flag.
            foreach (PhysicalChannelViewModel channel in PhysicalChannels)
            {
                if (channel.IsInvalid())
                {
                    return channel.ErrorMessage;
                }
            }

            // A missing frequency returns an empty string here and ends the search before any
            // network or channel is checked.
            if (Frequency == null)
            {
                return String.Empty;
            }
            if (Frequency.IsInvalid())
            {
                // The first frequency check returns Frequency.Error, while the later one returns
                // Frequency.GetError().
                return Frequency.Error;
            }

            foreach (NetworkNodeViewModel network in Networks)
            {
                if (network.IsInvalid())
                {
                    return network.GetErrorMessage();
                }
            }

            if (Frequency.IsInvalid())
            {
                return Frequency.GetError();
            }

            foreach (var channel in AnalogInputChannels)
            {
                if (channel.IsInvalid())
                {
                    return channel.ErrorMessage;
                }
            }

            foreach (var channel in AnalogOutputChannels)
            {
                if (channel.IsInvalid())
                {
                    return channel.ErrorMessage;
                }
            }

            foreach (var channel in DigitalInputChannels)
            {
                if (channel.IsInvalid())
                {
                    return channel.ErrorMessage;
                }
            }

            foreach (var channel in DigitalOutputChannels)
            {
                if (channel.IsInvalid())
                {
                    return channel.ErrorMessage;
                }
            }

            foreach (var channel in RelayChannels)
            {
                if (channel.IsInvalid())
                {
                    return channel.ErrorMessage;
                }
            }
            // Reached only when no checked item is invalid.
            return "";
        }

        /// <summary>
        /// Enables or disables the module based on <see cref="IsSinchronizedWithUnit"/>.
        /// </summary>
        public void EnableDisableConfiguration()
        {
            // Children are enabled when the module is editable and either IsG5 is set or the
            // module is not synchronized. For example, IsEditable true, synchronized true and IsG5
            // false gives false, while the same with IsG5 true gives true.
            Boolean frequencyEnabled = IsEditable && (IsG5 || !_isSynchronized);
            IsFrequencyEnabled = frequencyEnabled;

            // Raised explicitly because IsFrequencyEnabled is an auto-property without
            // notification.
            RaisePropertyChanged("IsFrequencyEnabled");
           
                try
                {
                    // Pushes the same flag to every child collection in turn. An exception ends
                    // the remaining loops and is logged.
                    foreach (PhysicalChannelViewModel physicalChannel in PhysicalChannels)
                    {
                        physicalChannel.SetEnableDisable(frequencyEnabled);
                    }
                    foreach (NetworkNodeViewModel network in Networks)
                    {
                        network.SetEnabledDisabled(frequencyEnabled);
                    }
                    foreach (var channel in AnalogInputChannels)
                    {
                        channel.SetEnableDisable(frequencyEnabled);
                    }
                    foreach (var channel in AnalogOutputChannels)
                    {
                        channel.SetEnableDisable(frequencyEnabled);
                    }
                    foreach (var channel in DigitalInputChannels)
                    {
                        channel.SetEnableDisable(frequencyEnabled);
                    }
                    foreach (var channel in DigitalOutputChannels)
                    {
                        channel.SetEnableDisable(frequencyEnabled);
                    }
                    foreach (var channel in RelayChannels)
                    {
                        channel.SetEnableDisable(frequencyEnabled);
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            
        }

        /// <summary>
        /// Gets if the unit has no channels configured.
        /// </summary>
        public Boolean HasNoData { get; set; }

        /// <summary>
        /// Gets the frequency view model.
        /// </summary>
        public ChannelFrequency Frequency { get; set; }

        /// <summary>
        /// Gets if the configured system has VDC channels.
        /// </summary>
        public Boolean HasVdc { get; set; }

        /// <summary>
        /// Gets the list containing the VDC channels if any exists.
        /// </summary>
        public List<String> VdcChannels { get; set; }

        /// <summary>
        /// Gets or sets if the "Advanced" button should be visible.
        /// </summary>
        public Boolean ShowAdvanceButton { get; set; }

        #endregion

        #region PhysicalChannelsManagement
        /// <summary>
        /// Base class clear function. Should be overridened to implement the current behavior.
        /// </summary>
        public virtual void Clear()
        {
        }

        /// <summary>
        /// Gets all the available channel IDs.
        /// <para>
        /// If the tag is a logical channel tag it returns the Voltage IDs.
        /// </para>
        /// <para>
        /// If the tag is a feeder tag it returns the Current IDs.
        /// </para>
        /// </summary>
        /// <param name="selectedTag">Selected tag that indicates what channel IDs should be returned.</param>
        /// <returns>List containing the available channel IDs.</returns>
        public IEnumerable<UInt32> GetAvailablePhysicalIDs(TagConfigEnum selectedTag)
        {
            // Returns a new list, so callers can change it without touching the dictionaries.
            // Logical-channel tags get the physical voltage numbers, feeder tags get the physical
            // current numbers, and any other tag gets an empty list.
            List<UInt32> ids = new List<UInt32>();
            if (PresetUtils.IsLogicalChannel(selectedTag))
            {
                ids.AddRange(this._voltagePhysicalChannels.Keys);
            }
            else if (PresetUtils.IsFeederChannel(selectedTag))
            {
                ids.AddRange(this._currentPhysicalsChannels.Keys);
            }
            return ids;
        }

        /// <summary>
        /// Gets the first available virtual channel ID.
        /// </summary>
        /// <returns></returns>
        public UInt32 GetAvailableFirstVirtualChannelID()
        {
            // Scans IDs 1 to 32 first, skipping index 0. The first free slot is marked as taken
            // and returned, so a second call never returns the same ID.
            for (int i = 1; i < _channelIDs32.Count; i++)
            {
                if (!_channelIDs32[i])
                {
                    _channelIDs32[i] = true;
                    return (UInt32)i;
                }
            }
            // When every existing low slot is taken but fewer than 33 slots exist, the list grows
            // by one. For example, with 10 slots (IDs 0 to 9) all used, ID 10 is returned.
            if (_channelIDs32.Count < 33)
            {
                _channelIDs32.Add(true);
                return (UInt32)(_channelIDs32.Count - 1);
            }
            // Once IDs 1 to 32 are full, allocation moves to the 1000 range, where index i maps to
            // ID 1000 + i, so a free index 3 returns 1003.
            for (int i = 0; i < _channelIDs1000.Count; i++)
            {
                if (!_channelIDs1000[i])
                {
                    _channelIDs1000[i] = true;
                    return (UInt32)(i + 1000);
                }
            }
            // When every slot in the 1000 range is taken, one is appended. With 101 slots the
            // count becomes 102 and the new ID is 102 - 1 + 1000 = 1101.
            _channelIDs1000.Add(true);
            return (UInt32)(_channelIDs1000.Count - 1 + 1000);
        }

        /// <summary>
        /// Gets the first available row ID from the Network tab.
        /// </summary>
        /// <returns>UInt32 representing the ID of the table row.</returns>
        public UInt32 GetFirstAvailableNetworkID()
        {
            // Uses the shared lowest-free rule, so network IDs start at 1.
            return GetFirstAvailableID(_networkIDs);
        }

        /// <summary>
        /// Remvoves the virtual channel.
        /// </summary>
        /// <param name="virtualChannel">The virtual channel to be removed.</param>
        public void RemoveChannel(VirtualChannel virtualChannel)
        {
            try
            {
                // IDs up to 32 free a slot in the low list, and IDs from 1000 free a slot at
                // offset 1000; IDs 33 to 999 change nothing. An ID past the end of a list throws,
                // and the exception is logged rather than propagated.
                if (virtualChannel.ID <= 32)
                {
                    _channelIDs32[(int)virtualChannel.ID] = false;
                }
                else if (virtualChannel.ID >= 1000)
                {
                    _channelIDs1000[(int)virtualChannel.ID - 1000] = false;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Gets if the configured system has physical voltage channels.
        /// </summary>
        /// <returns>true if the system has voltage physical channels.</returns>
        public Boolean HasVoltagePhysicalChannels()
        {
            // Non-zero only after CreatePhysicalChannels has found at least one AC voltage
            // physical channel.
            return this._voltagePhysicalChannels.Count > 0;
        }
        /// <summary>
        /// Gets if the configured system has physical current channels.
        /// </summary>
        /// <returns>true if the system has current physical channels.</returns>
        public Boolean HasCurrentPhysicalChannels()
        {
            // Non-zero only after CreatePhysicalChannels has found at least one AC current
            // physical channel.
            return this._currentPhysicalsChannels.Count > 0;
        }

        /// <summary>
        /// Gets the first available feeder ID.
        /// </summary>
        /// <returns>The first available feeder ID.</returns>
        public UInt32 GetAvailableFeederID()
        {
            // Uses the same lowest-free rule as networks: the scan starts at 1, and a new slot is
            // appended when none is free.
            return GetFirstAvailableID(_feedersIDs);
        }

        /// <summary>
        /// Raises and event if a virtual channel chaned.
        /// </summary>
        /// <param name="channel">The changed channel.</param>
        /// <param name="state">The state of the channel after the change.<see cref="ItemVisualState"/></param>
        public virtual void FireVirtualChanneChange(VirtualChannel channel, ItemVisualState state)
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// This method is the handler for the <code>UpdateValueEvent</code>.
        /// This is used to notify the owners of this control that the configuration has been changed.
        /// Also this is for preventing the "breaking" of the encapsulation.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void UpdateValues(Object sender, ConfigurationUpdateArgs e)
        {
            // All child updates pass through here, so overriding pchVM_UpdateValueEvent in a
            // derived class is where edits are handled.
            pchVM_UpdateValueEvent(sender, e);
        }

        /// <summary>
        /// Method can be invoked to remove a network form this module.
        /// </summary>
        /// <param name="networkNodeViewModel"><see cref="NetworkNodeViewModel"/> representing the view model of the network.</param>
        public void DeleteNetwork(NetworkNodeViewModel networkNodeViewModel)
        {
            try
            {
                // The network is removed from the collection first and then told that it was
                // deleted. Unlike the parameterless toolbar handler, this overload leaves
                // _networkIDs and _feedersIDs unchanged.
                Networks.Remove(networkNodeViewModel);
                networkNodeViewModel.NotifyOnDelete();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }
        #endregion

        #region Private

        /// <summary>
        /// Marks each number in the set as used, growing the lists as needed: 0 to 32 go to
        /// _channelIDs32, and 1000 to 1100 go to _channelIDs1000 at offset 1000. Numbers from 33 to
        /// 999 and above 1100 are not recorded, and flags already set stay set, so repeated calls
        /// accumulate.
        /// </summary>
        private void UpdateIDs(HashSet<UInt32> channels)
        {
            // The maximum matters only for the initial capacity when _channelIDs32 has not been
            // created yet.
            UInt32 max = 0;
            if (channels.Count > 0)
            {
                max = channels.Max();
            }
            if (_channelIDs32 == null)
            {
                _channelIDs32 = new List<Boolean>((int)max);
            }
            if (_channelIDs1000 == null)
            {
                _channelIDs1000 = new List<Boolean>(101);
            }
            // After the first call, both lists hold their full 33 and 101 entries, so later calls
            // only set flags. For example, {2, 1003} sets index 2 in the low list and index 3 in
            // the high list.
            for (int i = 0; i <= 1100; i++)
            {
                if (i <= 32)
                {
                    if (_channelIDs32.Count <= i)
                    {
                        _channelIDs32.Add(channels.Contains((UInt32)i));
                    }
                    if (channels.Contains((UInt32)i))
                    {
                        _channelIDs32[i] = true;
                    }
                }
                else if (i >= 1000)
                {
                    if (_channelIDs1000.Count <= i - 1000)
                    {
                        _channelIDs1000.Add(channels.Contains((UInt32)i));
                    }
                    if (channels.Contains((UInt32)i))
                    {
                        _channelIDs1000[i - 1000] = true;
                    }
                }
            }


        }

        /// <summary>
        /// Groups the virtual channels by network ID, ignoring channels tagged NONE, and adds one
        /// network view model per group to Networks.
        /// </summary>
        private void CreateNetworks(List<VirtualChannel> virtualChannels, ConfigurationParameterAndValueContainer presetConfigurations, bool isEditable)
        {
            foreach (IGrouping<UInt32, VirtualChannel> network in from p in virtualChannels
                                                                  where p.Tag != TagConfigEnum.NONE
                                                                  group p by p.NetworkID)
            {
                NetworkNodeViewModel view = CreateExistingNetwork(network.Key, network, presetConfigurations, isEditable);
                if (view != null)
                {
                    Networks.Add(view);
                }
            }
        }

        /// <summary>
        /// Appends one flag for each ID from 0 up to the highest existing ID, true when that ID
        /// exists. {0, 2} appends [true, false, true], and an empty set appends [false, false],
        /// because max defaults to 1. It appends rather than replaces, so earlier entries remain.
        /// </summary>
        private void UpdateAvailableIDS(HashSet<UInt32> existingIDs, ref List<Boolean> availableIDs)
        {
            UInt32 max = 1;
            if (existingIDs.Count > 0)
            {
                max = existingIDs.Max();
            }
            for (int i = 0; i <= max; i++)
            {
                availableIDs.Add(existingIDs.Contains((UInt32)i));
            }
        }

        /// <summary>
        /// Makes two passes over the grouped parameters. The first builds physical channels and
        /// re-sorts PhysicalChannels by ID; the second builds virtual channels for the
        /// network-logical numbers and records their network and feeder IDs. A number found in both
        /// sets gets both kinds of view model, and the ID lists are filled after the try even if a
        /// pass throws.
        /// </summary>
        private List<VirtualChannel> MapPhysicalAndVirtualChannels(HashSet<UInt32> physicalChannels, HashSet<UInt32> networkLogicalChannels,
            IEnumerable<IGrouping<UInt32, ConfigurationParameterAndValue>> result, bool isEditable)
        {
            List<VirtualChannel> virtualChannels = new List<VirtualChannel>();
            HashSet<UInt32> existingNetworkIDs = new HashSet<UInt32>();
            HashSet<UInt32> existingFeederIDs = new HashSet<UInt32>();
            try
            {
                foreach (IGrouping<UInt32, ConfigurationParameterAndValue> channelConfig in result)
                {
                    ConfigurationParameterAndValueContainer configurations = new ConfigurationParameterAndValueContainer(new List<ConfigurationParameterAndValue>(channelConfig));

                    if (physicalChannels.Contains(channelConfig.Key))
                    {
                        CreatePhysicalChannels(isEditable, channelConfig, configurations);
                        continue;
                    }
                }
                // The collection is copied first because OrderBy is deferred, and ordering the
                // collection itself would read it after Clear had emptied it.
                List<PhysicalChannelViewModel> l = new List<PhysicalChannelViewModel>(PhysicalChannels);
                IOrderedEnumerable<PhysicalChannelViewModel> ordered = l.OrderBy(p => p.ID);
                PhysicalChannels.Clear();
                foreach (PhysicalChannelViewModel ph in ordered)
                {
                    PhysicalChannels.Add(ph);
                }

                foreach (IGrouping<UInt32, ConfigurationParameterAndValue> channelConfig in result)
                {
                    ConfigurationParameterAndValueContainer configurations = new ConfigurationParameterAndValueContainer(new List<ConfigurationParameterAndValue>(channelConfig));
                    if (networkLogicalChannels.Contains(channelConfig.Key))
                    {
                        CreateVirtualChannel(isEditable, virtualChannels, existingNetworkIDs, existingFeederIDs, channelConfig, configurations);
                        continue;
                    }
                }
             
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }

            // Network and feeder occupancy comes only from the channels collected above. Both
            // lists start empty, so this call defines their initial contents.
            UpdateAvailableIDS(existingNetworkIDs, ref _networkIDs);
            UpdateAvailableIDS(existingFeederIDs, ref _feedersIDs);

            
            return virtualChannels;
        }

        private void CreateVirtualChannel(bool isEditable, List<VirtualChannel> virtualChannels, HashSet<UInt32> existingNetworkIDs,
            HashSet<UInt32> existingFeederIDs, IGrouping<UInt32, ConfigurationParameterAndValue> channelConfig, ConfigurationParameterAndValueContainer configurations)
        {
            // PresetUtils may return null, in which case nothing is recorded for this channel
            // number.
            VirtualChannel logicalChannelViewModel = PresetUtils.CreateVirtualChannel(channelConfig.Key, configurations, this, isEditable);
            if (logicalChannelViewModel != null)
            {
                logicalChannelViewModel.UpdateValueEvent += pchVM_UpdateValueEvent;
                // The network and feeder IDs are collected so UpdateAvailableIDS can mark them as
                // taken for later allocation.
                existingNetworkIDs.Add(logicalChannelViewModel.NetworkID);
                existingFeederIDs.Add(logicalChannelViewModel.Feeder);
                logicalChannelViewModel.UpdateValueEvent += UpdateValues;

                if (logicalChannelViewModel != null)
                {
                    virtualChannels.Add(logicalChannelViewModel);
                }
            }
        }

        private void CreatePhysicalChannels(bool isEditable, IGrouping<UInt32, ConfigurationParameterAndValue> channelConfig, ConfigurationParameterAndValueContainer configurations)
        {
            // AC voltage and AC current channels are also indexed by number to display name, while
            // other types go only into PhysicalChannels. Dictionary.Add throws on a repeated
            // channel number, and the caller's try logs that exception.
            PhysicalChannelViewModel physicalChannelViewModel = PresetUtils.CreatePhysicalChannel(channelConfig.Key, configurations, isEditable);
            if (physicalChannelViewModel != null)
            {
                if (physicalChannelViewModel.ChannelType == ChannelTypeEnum.CT_VOLTAGE_AC)
                {
                    _voltagePhysicalChannels.Add(channelConfig.Key, physicalChannelViewModel.DisplayName);
                }
                else if (physicalChannelViewModel.ChannelType == ChannelTypeEnum.CT_CURRENT_AC)
                {
                    _currentPhysicalsChannels.Add(channelConfig.Key, physicalChannelViewModel.DisplayName);
                }
                PhysicalChannels.Add(physicalChannelViewModel);
                physicalChannelViewModel.UpdateValueEvent += UpdateValues;
            }
        }

        /// <summary>
        /// The name is the preset's network name for this ID, or a translated default plus the ID,
        /// such as "Network 3". Voltages are the group's logical-channel-tagged members and feeders
        /// its feeder-tagged members; the result is never null.
        /// </summary>
        private NetworkNodeViewModel CreateExistingNetwork(UInt32 id, IEnumerable<VirtualChannel> networks, ConfigurationParameterAndValueContainer presetConfigurations, bool isEditable)
        {
            String name;

            NetworkFeederConfiguration configuration = new NetworkFeederConfiguration(StandardConfigurationEnum.C_PREF_NETWORK_NAME, FENROBEXType.STRING, id, true);
            if (!presetConfigurations.TryGetConfigurationValue<String>(configuration, out name))
            {
                name = TranslationManager.Instance.TranslateOrSetDefault("Inf_AdvancedConfigurationsNetworkDefaultName", "Network") + " " + id;
            }

            IEnumerable<VirtualChannel> voltages = networks.Where((VirtualChannel lchannal) => { return PresetUtils.IsLogicalChannel(lchannal.Tag); });
            IEnumerable<VirtualChannel> feeders = networks.Where((VirtualChannel lchannal) => { return PresetUtils.IsFeederChannel(lchannal.Tag); });
            return new NetworkNodeViewModel(id, name, voltages, feeders, this, isEditable, ItemVisualState.None, presetConfigurations);
        }

        /// <summary>
        /// Handler for update values.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e"><see cref="ConfigurationUpdateArgs"/>.</param>
        protected virtual void pchVM_UpdateValueEvent(object sender, ConfigurationUpdateArgs e)
        {
        }

        /// <summary>
        /// Takes the lowest free network ID, names the network with the translated common label
        /// plus that ID, creates it empty and marked Added with no preset container, and then
        /// announces the addition.
        /// </summary>
        private void AddNewNetwork()
        {
            UInt32 newNetworkId = GetFirstAvailableNetworkID();

            NetworkNodeViewModel nvm = new NetworkNodeViewModel(newNetworkId, TranslationManager.Instance.TranslateOrSetDefault("Common_Network", "Network") + " " + newNetworkId, new List<VirtualChannel>(), new List<VirtualChannel>(), this, true, ItemVisualState.Added, null);
            Networks.Add(nvm);
            nvm.NotifyOnAdd();
        }

        /// <summary>
        /// Returns the first key in the dictionary's enumeration order, or 0 when there is no
        /// voltage channel, so 0 also signals that none exists.
        /// </summary>
        public UInt32 GetFirstAvailableVoltageChannel()
        {
            if (_voltagePhysicalChannels.Count > 0)
            {
                return _voltagePhysicalChannels.First().Key;
            }
            return 0;
        }
        /// <summary>
        /// Index 0 is skipped, so IDs start at 1, and the chosen slot is marked as taken before it
        /// is returned. For example, [false, true, false] returns 2, while [false, true] grows to
        /// three entries and returns 2.
        /// </summary>
        private UInt32 GetFirstAvailableID(List<Boolean> ids)
        {
            for (int i = 1; i < ids.Count; i++)
            {
                if (!ids[i])
                {
                    ids[i] = true;
                    return (UInt32)i;
                }
            }
            ids.Add(true);
            return (UInt32)(ids.Count - 1);
        }

        /// <summary>
        /// Toolbar handler: removes the selected network, frees its ID, and then rebuilds the
        /// network and feeder flags from the networks that remain.
        /// </summary>
        private void DeleteNetwork()
        {
            if (SelectedNetwork != null)
            {
                NetworkNodeViewModel networkNodeViewModel = SelectedNetwork;
                Networks.Remove(networkNodeViewModel);
                networkNodeViewModel.NotifyOnDelete();
                _networkIDs[(int)networkNodeViewModel.ID] = false;
                this.UpdateFeedersAndNetworks();
            }
        }

        /// <summary>
        /// Clears every flag and then sets those of the networks and feeders still present. IDs
        /// beyond a list's current length are skipped rather than added, and any exception is
        /// discarded without logging.
        /// </summary>
        private void UpdateFeedersAndNetworks()
        {
            try
            {
                for (int i = 0; i < _feedersIDs.Count; i++)
                {
                    _feedersIDs[i] = false;
                }

                for (int i = 0; i < _networkIDs.Count; i++)
                {
                    _networkIDs[i] = false;
                }

                foreach (NetworkNodeViewModel networkNodeViewModel in Networks)
                {
                    if (networkNodeViewModel.ID < _networkIDs.Count)
                    {
                        _networkIDs[(int)networkNodeViewModel.ID] = true;
                    }

                    foreach (FeederNodeViewModel feederNodeViewModel in networkNodeViewModel.Feeders)
                    {
                        if (feederNodeViewModel.ID < _feedersIDs.Count)
                        {
                            _feedersIDs[(int)feederNodeViewModel.ID] = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Requires a selection, and the selected network itself decides whether it may be deleted.
        /// </summary>
        private Boolean CanDeleteNetwork()
        {
            return SelectedNetwork != null && SelectedNetwork.CanBeDeleted();
        }

        /// <summary>
        /// Gets if the unit's electrical configuration supports networks or not.
        /// </summary>
        /// <returns></returns>
        public Boolean CanAddNetwork()
        {
            // At least one AC voltage or AC current physical channel must exist before a network
            // can be added.
            return this._voltagePhysicalChannels.Count > 0 || this._currentPhysicalsChannels.Count > 0;
        }

        private void CancelNetworkAction()
        {
        }

        private Boolean CanCancelNetworkAction()
        {
            return true;
        }

        /// <summary>
        /// Gets the physical channel name.
        /// </summary>
        /// <param name="physicalChannelID">The physical channel ID.</param>
        /// <returns>The physical channel name.</returns>
        public string GetPhysicalChannelName(uint physicalChannelID)
        {
            // Voltage names are checked before current names. An unknown number falls back to its
            // decimal text, so 12 gives "12".
            String ret = string.Empty;
            if (this._voltagePhysicalChannels.TryGetValue(physicalChannelID, out ret))
            {
                return ret;
            }
            if (this._currentPhysicalsChannels.TryGetValue(physicalChannelID, out ret))
            {
                return ret;
            }
            return physicalChannelID.ToString();
        }


        /// <summary>
        /// Frees the flag only when the ID lies inside the list; larger IDs are ignored.
        /// </summary>
        public void RemoveFeederID(uint feederID)
        {
            if (this._feedersIDs.Count > feederID)
            {
                this._feedersIDs[(int)feederID] = false;
            }
        }

        /// <summary>
        /// Lists free virtual IDs in ascending order, first 1 to 32 and then from 1000 upward,
        /// skipping 0. Unlike GetAvailableFirstVirtualChannelID, it marks nothing as taken and
        /// offers nothing beyond the current ends of the lists.
        /// </summary>
        public IEnumerable<uint> GetAvailableVirtualChannels()
        {
            List<uint> ids = new List<uint>();

            for (int i = 1; i < _channelIDs32.Count; i++)
            {
                if (!_channelIDs32[i])
                {
                    ids.Add((uint)i);
                }
            }

            for (int i = 0; i < _channelIDs1000.Count; i++)
            {
                if (!_channelIDs1000[i])
                {
                    ids.Add((uint)(i + 1000));
                }
            }
            return ids;
        }

        /// <summary>
        /// Renumbering follows a fixed order. It writes deletion entries for the channel into the
        /// stored preset, frees the channel's current ID, reserves newID, announces the removal,
        /// frees oldID and switches the ID. It then announces the addition and notifies derived
        /// classes and VirtualChanged listeners with the old ID.
        /// </summary>
        public void ChangeIDOfChannel(uint oldID, uint newID, VirtualChannel virtualChannel)
        {
            PresetUtils.FillDeleteVirtualChannelConfiguration(virtualChannel, this._presetConfigurations, false, false);
            RemoveChannel(virtualChannel);
            SetVirtualChannelIDAsUsed(newID, true);
            virtualChannel.NotifyOnRemove();
            SetVirtualChannelIDAsUsed(oldID, false);
            virtualChannel.SetID(newID);
            virtualChannel.NotifyOnAdd();
            FireVirtualChanneChange(virtualChannel, ItemVisualState.Added);

			NotifyOnVirtualChannelChanged(virtualChannel, oldID);
        }

        /// <summary>
        /// Sets the flag in whichever list covers the ID, and ignores IDs 33 to 999. Nothing here
        /// grows a list, so an ID past a list's end throws.
        /// </summary>
        private void SetVirtualChannelIDAsUsed(uint newID, bool isUsed)
        {
            if (newID <= 32)
            {
                _channelIDs32[(int)newID] = isUsed;
            }
            else if (newID >= 1000)
            {
                _channelIDs1000[(int)newID - 1000] = isUsed;
            }
        }
        #endregion
    }
}
