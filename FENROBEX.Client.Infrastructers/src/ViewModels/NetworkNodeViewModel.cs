/*
 * Models one user network of a device for the configuration UI. It owns the network's logical
 * channels and its feeders, keeps the set of logical-channel tags still free for new channels, and
 * forwards each edit to an INetworkDataSource as configuration updates and virtual-channel change
 * events. The constructor builds the toolbar commands and loads existing channels, removing their
 * tags from the free set. It then either rebuilds feeders from stored channels and preset values
 * or creates one default empty feeder. A single feeder without channels of its own is the
 * default-feeder case, where the feeder ID is carried on the logical channels; adding a second
 * feeder resets that link to 0. Channels follow tag changes through the private
 * AvailableTagsChanged event and the source's VirtualChanged event, so these handlers are attached
 * when a channel joins and detached when it is deleted.
 */
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Commands;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.Infrastructers.ViewModels.Preset;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace FENROBEX.Client.Infrastructers.ViewModels
{

    /// <summary>
    /// Klasa predstavlja korisničku mrežu u uređaju
    /// </summary>
    public class NetworkNodeViewModel : BaseNamedViewModel, ITagSource, IDataErrorInfo, Preset.ISelecteableUnitConfiguration
    {
        private bool _showDetails;
        /// <summary>
        /// Predstavlja logičke kanale koji još uvek nisu dodati u mrežu
        /// </summary>
        private HashSet<TagConfigEnum> _availableLogicalChannelsTags;
        /// <summary>
        /// Receives the configuration updates and channel events from this network; it is also
        /// handed to each FeederNodeViewModel created here.
        /// </summary>
        private INetworkDataSource _source;
        private IDialogController _dialogController;
        private string _name;
        private bool _isSelected;
        private FeederNodeViewModel _selectedFeeder;
        /// <summary>
        /// Re-entrancy guard for AddNewNetworkChannel that also disables the add command while set;
        /// it is cleared in a finally block, so a failed add does not leave it set.
        /// </summary>
        private bool _inAddingNetworkChannel;
                 
        /// <summary>
        /// Raised when the free tag set changes; each logical channel subscribes its OnTagUpdated
        /// handler so its tag choices, taken from GetAvailableTags, can be refreshed.
        /// </summary>
        private event EventHandler AvailableTagsChanged;

        /// <summary>
        /// Inicijalizuje instancu klase <see cref="NetworkNodeViewModel"/>
        /// </summary>
        /// <param name="networkID">Jedinstveni identifikator mreže</param>
        /// <param name="networkName">Ime mreže</param>
        /// <param name="networkLogicalChannels">Logički kanali koji pripadaju mreži</param>
        /// <param name="feedersChannels">Potrebno za kreiranje napajanja koja pripadaju mreži</param>
        /// <param name="source">Izvor kroz koji se šalju informacije</param>
        /// <param name="visulaState">Vizuelno stanje mreže-Promenjena, dodata</param>
        public NetworkNodeViewModel(uint networkID, string networkName, IEnumerable<VirtualChannel> networkLogicalChannels, IEnumerable<VirtualChannel> feedersChannels, INetworkDataSource source, bool isEditable, ItemVisualState visulaState = ItemVisualState.None,FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer presetConfigurations = null)
            : base(networkName)
        {    
            // The setter also pushes the name to the source, but _source is still null at this
            // point, so nothing is sent during construction.
            NetworkName = networkName;
            ID = networkID;
            _source = source;
            _showDetails = true;
            VisualState = visulaState;
            Feeders = new ObservableCollection<FeederNodeViewModel>();
            var serviceLocator = ServiceLocator.Current;
            // Resolved from the global service locator, so a locator must be configured before any
            // network view model is built.
            _dialogController = serviceLocator.GetInstance<IDialogController>();
            IsEditable = isEditable;
            // Any exception in the rest of construction is only logged; the steps after the
            // failing one are skipped and the object is returned as far as it got.
            try
            {
                // Every logical tag starts free; AddExistingNetworkChannels then removes the ones
                // already in use, so this must run before it.
                _availableLogicalChannelsTags = new HashSet<TagConfigEnum>(PresetUtils.GetLogicalTags());


                // Adding is enabled only while a tag is free, voltage physical channels exist and
                // no add is running; deleting needs at least one selected channel.
                NetworkChannelsCommands = new List<ICommand>()
            {
                new ToolbarCommand(AddNewNetworkChannel, () => CanAddChannel(), ToolbarButtonType.Add, TranslationManager.Instance.TranslateOrSetDefault("Inf_Component_AdvancedConfiguration_AddChannel", "Add channel")),
                new ToolbarCommand(DeleteChannel, () => CanDeleteChannels(), ToolbarButtonType.Delete, TranslationManager.Instance.TranslateOrSetDefault("Inf_Component_AdvancedConfiguration_DeleteChannel", "Delete channel"))
            };


                // Adding a feeder is always allowed; deleting needs another feeder to remain and a
                // selected feeder that reports it can be deleted.
                FeedersCommands = new List<ICommand>()
            {
                 new ToolbarCommand(AddNewFeeder, () => true, ToolbarButtonType.Add, TranslationManager.Instance.TranslateOrSetDefault("Inf_Component_AdvancedConfiguration_AddFeeder", "Add feeder")),
                 new ToolbarCommand(DeleteFeeder, () => CanDeleteFeeder(), ToolbarButtonType.Delete, TranslationManager.Instance.TranslateOrSetDefault("Inf_Component_AdvancedConfiguration_DeleteFeeder", "Delete feeder")),
            };

                AddExistingNetworkChannels(networkLogicalChannels);

                #region Feeders Devolopment
                // A network with no visual state is rebuilt from stored data; any other state
                // starts with one empty feeder whose ID comes from the source.
                if (visulaState == ItemVisualState.None)
                {
                    CreateExistingFeeders(feedersChannels, presetConfigurations, isEditable);
                }
                else
                {
                    CreateDefaultFeeder();
                     
                    } 
                #endregion

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Returns true at the first failing check: empty name, then any invalid logical channel,
        /// then any invalid feeder. Read-only networks always pass. The 128-character name limit
        /// used by GetErrorMessage and the indexer is not checked here.
        /// </summary>
        internal bool IsInvalid()
        {
            if(!IsEditable) //In Case, ViewOnly Or Default Configurations
            {
                return false;
            }

            if (string.IsNullOrEmpty(_name))
            {
                return true;
            }

            foreach(var channel in LogicalChannels)
            {
                if(channel.IsInvalid())
                {
                    return true;
                }
            }

            // In the default-feeder case, one feeder with no channels while the network has
            // channels, feeder validation is skipped entirely.
            if (Feeders.Count == 1)
            {
                if (Feeders[0].Channels.Count == 0 && LogicalChannels.Count >= 1)
                {
                    return false; //Jer se kanali ne unose tamo
                }
            }
            

            foreach(var feeder in Feeders)
            {
                if(feeder.IsInvalid())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Wrapper used by the constructor when the network is new or changed.
        /// </summary>
        private void CreateDefaultFeeder()
        {
            CreateEmptyFeeder();
        }

        #region Properties

        public bool IsEditable { get; set; }

        public string NetworkName
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                // Each assignment sends the name as the item-name entry keyed by the current ID,
                // with the flag set to true, whereas feeder entries built in CreateExistingFeeders
                // pass false. No PropertyChanged is raised.
                var config = new FENROBEX.Data.Configurations.NetworkFeederConfiguration(StandardConfigurationEnum.c167_Field_ItemName, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING, ID, true);
                _source?.UpdateValues(this, new ConfigurationUpdateArgs(config, new FENROBEXValue<string>(_name, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING)));

            }
        }

        public uint ID { get; set; }

        public bool ShowDetails
        {
            get { return _showDetails; }
            set
            {
                _showDetails = value;
                RaisePropertyChanged(nameof(ShowDetails));
            }
        }

        /// <summary>
        /// Replaced by a new collection in AddExistingNetworkChannels; SortChannels later reorders
        /// the same instance in place.
        /// </summary>
        public ObservableCollection<VirtualChannel> LogicalChannels { get; set; }


        /// <summary>
        /// In the default-feeder case this holds one feeder with no channels; otherwise each feeder
        /// lists its own channels.
        /// </summary>
        public ObservableCollection<FeederNodeViewModel> Feeders { get; set; }

        /// <summary>
        /// Napajaje koje je selektovano
        /// </summary>
        public FeederNodeViewModel SelectedFeeder
        {
            get
            {
                return _selectedFeeder;
            }
            // No change notification is raised; DeleteFeeder and CanDeleteFeeder read this value.
            set
            {
                _selectedFeeder = value;
            }
        }


        /// <summary>
        /// Added marks a network created in this session, which CanBeDeleted accepts regardless of
        /// content; None selects the load-from-data path in the constructor.
        /// </summary>
        public ItemVisualState VisualState { get; set; }


        #endregion


        /// <summary>
        /// Does nothing when the requested state equals the current one; otherwise it updates
        /// IsEditable, notifies the view and pushes the state to every logical channel and feeder.
        /// </summary>
        internal void SetEnabledDisabled(bool isConfigurationShoudBeEnabled)
        {
            if(isConfigurationShoudBeEnabled != IsEditable)
            {
                IsEditable = isConfigurationShoudBeEnabled;
                RaisePropertyChanged(nameof(IsEditable));
                foreach (VirtualChannel channel in LogicalChannels)
                {
                    channel.SetEnableDisable(isConfigurationShoudBeEnabled);
                }
                foreach (var feeder in Feeders)
                {
                    feeder.EnableDisable(isConfigurationShoudBeEnabled);
                }
            }

            
        }

        #region Toolbar Commands

        public IEnumerable<ICommand> NetworkChannelsCommands { get; set; }
        public IEnumerable<ICommand> FeedersCommands { get; set; }

        #endregion

        #region Formulas logic

        /// <summary>
        /// Gives a channel the options for its tag selector: all free tags followed by the
        /// channel's own tag, so its current value stays selectable. Example: with free tags A and
        /// B, a channel holding C gets A, B, C.
        /// </summary>
        public IEnumerable<TagConfigEnum> GetAvailableTags(TagConfigEnum Tag)
        {
            List<TagConfigEnum> availlableTags = new List<TagConfigEnum>();
            availlableTags.AddRange(_availableLogicalChannelsTags);
            availlableTags.Add(Tag);
            return availlableTags;
        }
        #endregion

        #region Feeder logic

        /// <summary>
        /// Builds feeders from the supplied feeder channels when there are any, and otherwise from
        /// the feeder IDs recorded on the logical channels.
        /// </summary>
        private void CreateExistingFeeders(IEnumerable<VirtualChannel> feedersChannels, FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer presetConfigurations, bool isEditable)
        {
            if (feedersChannels != null && feedersChannels.Count() > 0)
            {
                List<FeederNodeViewModel> feedeerList = new List<FeederNodeViewModel>();
                // Channels are grouped by feeder ID and ID 0, meaning no feeder, is skipped.
                // Example: feeder IDs 2, 0, 1, 2 give feeder 2 with two channels and feeder 1 with
                // one.
                foreach (var feeder in feedersChannels.GroupBy(p => p.Feeder))
                {
                    if (feeder != null && feeder.Key != 0)
                    {
                        TopologyEnum? feederTopology = null;
                        if (feeder.Count() > 0)
                        {
                            // The feeder's topology comes from its first channel; a null topology
                            // falls back to Lnln when the node is built.
                            feederTopology = feeder.First().Topology;
                        }



                        var feederNameConfig = new FENROBEX.Data.Configurations.NetworkFeederConfiguration(StandardConfigurationEnum.c167_Field_ItemName, FENROBEXType.STRING, feeder.Key, false);
                        string feederName;
                        // When presetConfigurations is null, the default name is used, as in the
                        // fallback path below.
                        if(presetConfigurations == null || !presetConfigurations.TryGetConfigurationValue<string>( feederNameConfig, out feederName))
                        {
                            feederName = TranslationManager.Instance.TranslateOrSetDefault("Common_Feeder", "Feeder") + " " + feeder.Key.ToString();
                        }

                        double feederFactor;
                        // The factor stored under c2A_Field_HarmRatioBase falls back to 1.0 when
                        // there is no preset or no stored value.
                        var factorConfig = new FENROBEX.Data.Configurations.NetworkFeederConfiguration(StandardConfigurationEnum.c2A_Field_HarmRatioBase, FENROBEXType.REAL4, feeder.Key, false);

                        if (presetConfigurations == null || !presetConfigurations.TryGetConfigurationValue<double>(factorConfig, out feederFactor))
                        {
                            feederFactor = 1.0; // default
                        }

                        FeederNodeViewModel feederNode = new FeederNodeViewModel(feeder.Key, feederName, feeder, feederTopology ?? TopologyEnum.Lnln, this, _source, isEditable, feederFactor);
                        feedeerList.Add(feederNode);
                    }
                }

                // List.Sort without a comparer uses the feeders' own IComparable ordering and
                // throws if they have none; feeders reach the observable collection only after
                // sorting.
                feedeerList.Sort();
                foreach (var feeder in feedeerList)
                {
                    Feeders.Add(feeder);
                }
            }
            else
            {
                // Default-feeder path: each feeder is created with an empty channel list because
                // the logical channels themselves carry its ID.
                foreach (var feeder in LogicalChannels.GroupBy(p => p.Feeder))
                {
                    if(feeder.Key != 0)
                    {

                        TopologyEnum feederTopology = TopologyEnum.Lnln;

                        // The last channel in the group that has a topology decides it; when none
                        // has one, Lnln is kept.
                        foreach (var channel in feeder)
                        {
                            if (channel.Topology.HasValue)
                            {
                                feederTopology = channel.Topology.Value;
                            }
                        }


                        string feederName;

                        if (presetConfigurations != null)
                        {
                            var feederNameConfig = new FENROBEX.Data.Configurations.NetworkFeederConfiguration(StandardConfigurationEnum.c167_Field_ItemName, FENROBEXType.STRING, feeder.Key, false);

                            if (!presetConfigurations.TryGetConfigurationValue<string>(feederNameConfig, out feederName))
                            {
                                feederName = TranslationManager.Instance.TranslateOrSetDefault("Common_Feeder", "Feeder") + " " + feeder.Key.ToString();
                            }
                        }
                        else
                        {
                            feederName = TranslationManager.Instance.TranslateOrSetDefault("Common_Feeder", "Feeder") + " " + feeder.Key.ToString();
                        }

                        double feederFactor = 1.0;
                        var factorConfig = new FENROBEX.Data.Configurations.NetworkFeederConfiguration(StandardConfigurationEnum.c2A_Field_HarmRatioBase, FENROBEXType.REAL4, feeder.Key, false);

                        if (presetConfigurations != null)
                        {
                            presetConfigurations.TryGetConfigurationValue<double>(factorConfig, out feederFactor);
                        }
                        

                        FeederNodeViewModel feederNode = new FeederNodeViewModel(feeder.Key, feederName, new List<VirtualChannel>(), feederTopology, this, _source, isEditable, feederFactor);
                        // Added in grouping order; this path does not sort the feeders.
                        Feeders.Add(feederNode);



                    }
                }
            }
        }

        /// <summary>
        /// The first feeder of an empty list is handled separately so the network's first logical
        /// channel is bound to it.
        /// </summary>
        private void AddNewFeeder()
        {
            if (Feeders.Count == 0)
            {
                CreateNFirstEmptyFeeder();
                return;
            }
            CreateEmptyFeeder();
        }

        /// <summary>
        /// LogicalChannels[0] is read before the feeder is created, so with no logical channels the
        /// exception is logged and no feeder is added. Otherwise the first channel takes the new
        /// feeder's ID and topology and the source is told it changed.
        /// </summary>
        private void CreateNFirstEmptyFeeder()
        {
            try
            {
                VirtualChannel channel = LogicalChannels[0];
                CreateEmptyFeeder();
                channel.Feeder = Feeders[0].ID;
                channel.Topology = Feeders[0].Topology;
                _source.FireVirtualChanneChange(channel, ItemVisualState.Changed);
            }
            catch(Exception ex)
            {           
                UILoggerUtils.LogException(ex);
            
            }
        }

        /// <summary>
        /// Creates an editable feeder with an ID from the source, a name such as "Feeder 3" for ID
        /// 3, Lnln topology and factor 1.0, adds it and sends its configuration through
        /// NotifyOnAdd.
        /// </summary>
        private void CreateEmptyFeeder()
        {
            TopologyEnum topology = TopologyEnum.Lnln;
            uint feederID = _source.GetAvailableFeederID();
            var feederName = TranslationManager.Instance.TranslateOrSetDefault("Common_Feeder", "Feeder") + " " + feederID.ToString();
            double factor = 1.0;
            FeederNodeViewModel feederNode = new FeederNodeViewModel(feederID, feederName, new List<VirtualChannel>(), topology, this, _source, true, factor);
            feederNode.NetworkID = ID;
            Feeders.Add(feederNode);
            feederNode.NotifyOnAdd();
            if (Feeders.Count == 2) //Previous, there is only default feeder which is no configured
            {
                // Reaching two feeders ends the default-feeder case, so the channels stop pointing
                // at the first feeder.
                UnsetFeederAndTopologyFromLogicalChannel();
            }
        }

        /// <summary>
        /// Sets Feeder to 0 on every logical channel and reports each one as Changed; the topology
        /// is left as it is.
        /// </summary>
        private void UnsetFeederAndTopologyFromLogicalChannel()
        {
            foreach (var channel in LogicalChannels)
            {
                channel.Feeder = 0;
                //Topology might be only Lnln here, so be it (why should we disable it by default in NOT_CONFIGURED state)
                _source.FireVirtualChanneChange(channel, ItemVisualState.Changed);
            }


        }

        /// <summary>
        /// Removes the selected feeder, sends its removal and hands its ID back to the source
        /// through RemoveFeederID. Nothing happens without a selection.
        /// </summary>
        private void DeleteFeeder()
        {
            if (SelectedFeeder != null)
            {
                var id = SelectedFeeder.ID;
                var feeder = SelectedFeeder;
                Feeders.Remove(SelectedFeeder);
                feeder.NotifyOnRemove();
                _source.RemoveFeederID(id);
                // Dropping to a single feeder without channels returns to the default-feeder case,
                // so SaveFeederTopologyOnNetworkChannels is called on that feeder.
                if (Feeders.Count == 1)
                {
                    if (Feeders[0].Channels.Count == 0)//Set as default
                    {
                        Feeders[0].SaveFeederTopologyOnNetworkChannels();
                    }

                }

                // Logical channels that pointed at the deleted feeder are detached by setting
                // their feeder to 0.
                if (Feeders.Count > 0)
                {
                    foreach (var virtualChannel in LogicalChannels)
                    {
                        if (virtualChannel.Feeder == id)
                        {//Remove the feeder
                            virtualChannel.Feeder = 0;
                        }
                    }
                }

            }

        }

        /// <summary>
        /// Requires more than one feeder, so the last feeder can never be deleted through the
        /// command.
        /// </summary>
        private bool CanDeleteFeeder()
        {
            return Feeders.Count > 1 && SelectedFeeder != null && SelectedFeeder.CanBeDeleted;
        } 
        #endregion

        #region Channel logic

        /// <summary>
        /// Dodaje mrežne kanale. Ovo se izvršava štu se aplikacija pokrene
        /// </summary>
        /// <param name="networkLogicalChannels"></param>
        private void AddExistingNetworkChannels(IEnumerable<VirtualChannel> networkLogicalChannels)
        {
            // Replaces any previous collection; channels are added in their own IComparable order.
            LogicalChannels = new ObservableCollection<VirtualChannel>();
            if (networkLogicalChannels != null)
            {
                List<VirtualChannel> sortedList = new List<VirtualChannel>(networkLogicalChannels);
                sortedList.Sort();
                
                foreach (var channel in sortedList)
                {
                    // Each loaded channel claims its tag from the free set and subscribes to tag
                    // and source change events; only these two events are wired for loaded
                    // channels.
                    _availableLogicalChannelsTags.Remove(channel.Tag);
                    channel.TagSource = this;
                    LogicalChannels.Add(channel);

                    AvailableTagsChanged += channel.OnTagUpdated;
                    _source.VirtualChanged += channel.OnVirtualUpdated;
                }
            }
        }

        /// <summary>
        /// Creates one channel on the first free tag and its first available physical channel,
        /// registers it with the source and the event chain, then re-sorts the list.
        /// </summary>
        private void AddNewNetworkChannel()
        {
            try
            {
                if (_inAddingNetworkChannel) {
                    return;
                }

                _inAddingNetworkChannel = true;
                // HashSet enumeration has no defined order, so which free tag is taken is not
                // specified; an empty set throws and the exception is logged.
                TagConfigEnum tag = _availableLogicalChannelsTags.First();

                VirtualChannel virtualChannel = new VirtualChannel(_source, tag, true);
                virtualChannel.TagSource = this;
                virtualChannel.Factor1 = 1;//default 

                var channels = _source.GetAvailablePhysicalIDs(tag);
                // Throws if the tag has no physical channel available; the tag then stays in
                // the free set.
                virtualChannel.PhysicalChannel1 = channels.First();
                
                virtualChannel.VisualState = ItemVisualState.Added;
                // The same number is used as the channel ID and in the default name, so ID 4 gives
                // "Channel 4".
                uint virtualChannelIDs = _source.GetAvailableFirstVirtualChannelID();
                virtualChannel.ChannelName = TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel") + " " + virtualChannelIDs.ToString();
                virtualChannel.SetID(virtualChannelIDs);
                // Every new channel starts with Nominal 230 and Factor1 1.
                virtualChannel.Nominal = 230;
                virtualChannel.UpdateValueEvent += _source.UpdateValues;
                virtualChannel.NetworkID = ID;
                // In the default-feeder case the new channel is bound to that feeder; otherwise it
                // starts with feeder 0. Feeders.First throws when there are no feeders.
                if (Feeders.First().Channels.Count == 0)
                {
                        virtualChannel.Feeder = Feeders.First().ID;
                }
                else
                {
                    virtualChannel.Feeder = 0;
                }

                _availableLogicalChannelsTags.Remove(tag);

                _source.FireVirtualChanneChange(virtualChannel, ItemVisualState.Added);

                // Raised before the new channel subscribes, so only the existing channels refresh
                // their choices without this tag.
                AvailableTagsChanged?.Invoke(this, EventArgs.Empty);
                

                AvailableTagsChanged += virtualChannel.OnTagUpdated;
                _source.VirtualChanged += virtualChannel.OnVirtualUpdated;
                _source.NotifyOnVirtualChannelChanged(virtualChannel, 0);
                LogicalChannels.Add(virtualChannel);
                virtualChannel.NotifyOnAdd();
                // The new channel was appended last, so the list is re-sorted to put it in order.
                SortChannels();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            finally
            {
                _inAddingNetworkChannel = false;
            }
        }

        /// <summary>
        /// Reorders in place with Clear and Add so views bound to this collection instance stay
        /// attached; ObservableCollection raises a Reset followed by one Add per channel.
        /// </summary>
        private void SortChannels()
        {
            List<VirtualChannel> sortedList = new List<VirtualChannel>(LogicalChannels);
            sortedList.Sort();
            LogicalChannels.Clear();
            foreach(var channel in sortedList)
            {
                LogicalChannels.Add(channel);
            }
        }

        private bool CanAddChannel()
        {
            return (_availableLogicalChannelsTags.Count > 0 && _source.HasVoltagePhysicalChannels() && !_inAddingNetworkChannel);
        }

        /// <summary>
        /// Deletes every selected channel: each is removed from the source and the list, its tag
        /// returns to the free set and its event handlers are detached. Nothing happens when no
        /// channel is selected.
        /// </summary>
        private void DeleteChannel()
        {
            var selectedChannels = LogicalChannels.Where(ch => ch.IsSelected).ToList();
            
            if (selectedChannels != null &&  selectedChannels.Count() > 0)
            {
                try
                {
                    // True only when every channel is selected, so no channel will remain to carry
                    // the feeder link.
                    if (LogicalChannels.Count <= selectedChannels.Count())
                    {
                        if (Feeders.Count >= 1)
                        {
                            foreach (var channel in selectedChannels)
                            {
                                channel.NotifyOnRemove();
                                _source.RemoveChannel(channel);
                                LogicalChannels.Remove(channel);
                                _availableLogicalChannelsTags.Add(channel.Tag);
                                AvailableTagsChanged -= channel.OnTagUpdated;
                                channel.UpdateValueEvent -= _source.UpdateValues;
                                _source.VirtualChanged -= channel.OnVirtualUpdated;

                                _source.FireVirtualChanneChange(channel, ItemVisualState.Deleted);
                            }
                        }
                        else if (Feeders.Count == 0)
                        {
                            foreach (var channel in selectedChannels)
                            {
                                channel.NotifyOnRemove();
                                _source.RemoveChannel(channel);
                                LogicalChannels.Remove(channel);
                                _availableLogicalChannelsTags.Add(channel.Tag);
                                AvailableTagsChanged -= channel.OnTagUpdated;
                                channel.UpdateValueEvent -= _source.UpdateValues;

                                _source.FireVirtualChanneChange(channel, ItemVisualState.Deleted);
                            }
                        }

                    }
                    else
                    {

                        foreach (var channel in selectedChannels)
                        {
                            LogicalChannels.Remove(channel);
                            channel.NotifyOnRemove();
                            _source.RemoveChannel(channel);
                            _availableLogicalChannelsTags.Add(channel.Tag);
                            AvailableTagsChanged -= channel.OnTagUpdated;
                            channel.UpdateValueEvent -= _source.UpdateValues;
                            _source.FireVirtualChanneChange(channel, ItemVisualState.Deleted);
                        }

                        // Some channels remain, so the feeder ID and topology of the first deleted
                        // channel move to the first remaining channel when that ID belongs to an
                        // existing feeder. Example: of three channels the selected one carries
                        // feeder 5, which exists, so the first of the two left now carries feeder
                        // 5.
                        uint feederID = selectedChannels.First().Feeder;
                        var feederTopology = selectedChannels.First().Topology;
                        if (feederID != 0)
                        {
                            foreach (var feeder in Feeders)
                            {
                                if (feeder.ID == feederID)
                                {
                                    var virtualChannel = LogicalChannels.First();
                                    virtualChannel.Feeder = feederID;
                                    virtualChannel.Topology = feederTopology;
                                    _source.FireVirtualChanneChange(virtualChannel, ItemVisualState.Changed);
                                    break;
                                }
                            }
                        }

                        // Raised once after all removals so other channels see the freed tags
                        // before the list is re-sorted.
                        AvailableTagsChanged(this, EventArgs.Empty); //to inform others that kanal with specific tag is free
                        SortChannels();


                    }
                    // Runs after either branch to tell the source the virtual channels changed,
                    // without naming a channel.
                    _source.NotifyOnVirtualChannelChanged(null);
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e);
                }

            }
        }

        /// <summary>
        /// Enables the delete command when at least one channel is selected.
        /// </summary>
        private bool CanDeleteChannels()
        {
            foreach(VirtualChannel channel in LogicalChannels)
            {
                if(channel.IsSelected)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Has no body; its companion below always returns false.
        /// </summary>
        private void CancelChannelAction()
        {

        }
        private bool CanCancelChannelAction()
        {
            return false;
        }

        /// <summary>
        /// Called when a channel changes its tag: the old tag is freed and the new one claimed, but
        /// only if the old tag is a logical-channel tag. The event is raised with null event
        /// arguments.
        /// </summary>
        public void UpdateTag(TagConfigEnum oldValue, TagConfigEnum newValue)
        {
            if (PresetUtils.IsLogicalChannel(oldValue))
            {
                _availableLogicalChannelsTags.Add(oldValue);
                _availableLogicalChannelsTags.Remove(newValue);
                AvailableTagsChanged(this, null);
            }
        }

        /// <summary>
        /// A network can be deleted if it was added in this session, or if it has no logical
        /// channels and no feeder holds channels.
        /// </summary>
        internal bool CanBeDeleted()
        {
            return VisualState == ItemVisualState.Added || IsEmpty();
             
        }

        private bool IsEmpty()
        {
            return AllFeederAreEmpty() && LogicalChannels.Count == 0;                 
        }

        /// <summary>
        /// With zero feeders the result is true; the single-feeder check gives the same answer as
        /// the loop below.
        /// </summary>
        private bool AllFeederAreEmpty()
        {
            if (Feeders.Count == 1) //We have only default feeder
            {
                if (Feeders[0].Channels == null || Feeders[0].Channels.Count == 0)
                {
                    return true;
                }
            }

            foreach (var feeder in Feeders)
            {
                if (feeder.Channels != null && feeder.Channels.Count > 0 )
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region IDataError
        /// <summary>
        /// No object-level error is reported; validation is per property through the indexer.
        /// </summary>
        public string Error
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Only NetworkName is validated. An empty name, or one longer than 128 characters, marks
        /// the item-name entry invalid in the source before the message is returned, so 128
        /// characters pass and 129 fail. A valid name returns an empty string and sends nothing.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "NetworkName")
                {
                    if (string.IsNullOrEmpty(NetworkName))
                    {
                        var config = new ConfigurationUpdateArgs(new FENROBEX.Data.Configurations.NetworkFeederConfiguration(StandardConfigurationEnum.c167_Field_ItemName, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING, ID, true), new FENROBEXValue<string>(_name, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING), false);
                        config.IsInvalid = true;
                        _source?.UpdateValues(this, config);
                        return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                    }
                    else if (NetworkName.Length > 128)
                    {
                        var config = new ConfigurationUpdateArgs(new FENROBEX.Data.Configurations.NetworkFeederConfiguration(StandardConfigurationEnum.c167_Field_ItemName, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING, ID, true), new FENROBEXValue<string>(_name, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING), false);
                        config.IsInvalid = true;
                        _source?.UpdateValues(this, config);
                        return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NetworkNameIsToLong", "Network name is too long");
                    }
                }
                return string.Empty;

            }
        }

        #endregion

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
               
            }
        }

        /// <summary>
        /// Returns the message for the first failing check in this order: empty name, name over 128
        /// characters, logical channels, feeders. string.Empty means no error. The read-only and
        /// default-feeder exceptions of IsInvalid are not applied here.
        /// </summary>
        internal string GetErrorMessage()
        {
            if (string.IsNullOrEmpty(_name))
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
            }
            if (NetworkName.Length > 128)
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NetworkNameIsToLong", "Network name is too long");
            }
            foreach (VirtualChannel channel in LogicalChannels)
            {
                if (channel.IsInvalid())
                {
                    return channel.ErrorMessage;
                }
            }
            foreach (var feeder in Feeders)
            {
                if (feeder.IsInvalid())
                {
                    return feeder.GetError();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Sends the full state of a newly added network: its name and IsConfigured set to true,
        /// then every logical channel, then each feeder's channels followed by the feeder itself.
        /// An error is logged and stops the remaining notifications.
        /// </summary>
        internal void NotifyOnAdd()
        {
            try
            {
                var config = new FENROBEX.Data.Configurations.NetworkFeederConfiguration(StandardConfigurationEnum.c167_Field_ItemName, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING, ID, true);
                _source?.UpdateValues(this, new ConfigurationUpdateArgs(config, new FENROBEXValue<string>(_name, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING)));
                config = new FENROBEX.Data.Configurations.NetworkFeederConfiguration(StandardConfigurationEnum.c109_Field_IsConfigured, FENROBEX.Data.Configurations.Enums.FENROBEXType.UINT1, ID, true);
                // The flag is sent as a bool value typed UINT1.
                _source?.UpdateValues(this, new ConfigurationUpdateArgs(config, new FENROBEXValue<bool>(true, FENROBEX.Data.Configurations.Enums.FENROBEXType.UINT1)));
                
                foreach (VirtualChannel vch in LogicalChannels)
                {
                    vch.NotifyOnAdd();
                }
                foreach (FeederNodeViewModel f in Feeders)
                {
                    foreach(var ch in f.Channels)
                    {
                        ch.NotifyOnAdd();
                    }
                    f.NotifyOnAdd();
                }

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Marks the network as not configured, then sends removal for each feeder's channels and
        /// then the feeder; logical channels are not notified here. Errors are logged.
        /// </summary>
        internal void NotifyOnDelete()
        {
            try
            {
                var config = new FENROBEX.Data.Configurations.NetworkFeederConfiguration(StandardConfigurationEnum.c109_Field_IsConfigured, FENROBEX.Data.Configurations.Enums.FENROBEXType.UINT1, ID, true);
                _source?.UpdateValues(this, new ConfigurationUpdateArgs(config, new FENROBEXValue<bool>(false, FENROBEX.Data.Configurations.Enums.FENROBEXType.UINT1)));
                foreach (FeederNodeViewModel f in Feeders)
                {
                    foreach (var ch in f.Channels)
                    {
                        ch.NotifyOnRemove();
                    }
                    f.NotifyOnRemove();
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }
    }
}
