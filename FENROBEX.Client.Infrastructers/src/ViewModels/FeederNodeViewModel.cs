/*
 * Holds one feeder of a network as a view model: its name, topology, customers-served value and
 * the virtual channels measured on it. Channel tags are tracked in a free set that the topology
 * fills and that each channel draws from; channels subscribe to the private tag event to refresh
 * their choices when that set changes. Edits to name, topology and customers served are pushed to
 * the network data source as feeder configuration values. Adding or removing channels also updates
 * the feeder and topology stored on the network's logical channels. Errors from these edits are
 * logged rather than thrown.
 */
using FENROBEX.Client.Infrastructers.Commands;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels;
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
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.ServiceLocation;

namespace FENROBEX.Client.Infrastructers.ViewModels
{
    public class FeederNodeViewModel : BaseNamedViewModel, ITagSource, IDataErrorInfo, ISelecteableUnitConfiguration, IComparable<FeederNodeViewModel>
    {
        private bool _showDetails;
        private NetworkNodeViewModel _network;
        /// <summary>
        /// Raised whenever the free tag set changes, so that every channel subscribed through
        /// OnTagUpdated can refresh its own tag choices.
        /// </summary>
        private event EventHandler AvailableTagsChanged;
        INetworkDataSource _source;
        /// <summary>
        /// Tags allowed by the current topology that no channel of this feeder uses yet; it drives
        /// the Add command and GetAvailableTags.
        /// </summary>
        HashSet<TagConfigEnum> _availableChannelsTags;
        private bool _isSelected;
        TopologyEnum _topology;
        private IDialogController _dialogController;
        private string _customerServed;
        public EventHandler<ChannelChangedArgs> VirtualChannelChanged;

        /// <summary>
        /// The base name is the translated word for feeder followed by the ID, for example "Feeder
        /// 3"; a non-empty name argument then replaces it through FeederName.
        /// </summary>
        public FeederNodeViewModel(uint id, string name, IEnumerable<VirtualChannel> channels, TopologyEnum topology, NetworkNodeViewModel network, INetworkDataSource source, bool isEditable, double customerServed)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Common_Feeder", "Feeder") + " " + id.ToString())
        {
            ID = id;
            IsEditable = isEditable;
            IServiceLocator container = ServiceLocator.Current;

            Channels = new System.Collections.ObjectModel.ObservableCollection<VirtualChannel>();
            _dialogController = container.GetInstance<IDialogController>();
            _topology = topology;
            // The free set is filled from the topology before the existing channels are added, so
            // that each channel can take its tag out of it below.
            FillAvailableTags(topology);
            if (!string.IsNullOrEmpty(name))
            {
                // _source is still unassigned at this point, so the setter stores the name without
                // pushing it to the source.
                FeederName = name;
            }

            ShowCustomerServed = FENROBEXClientWorkspace.Instance.InvestigationSettings.ShowIEEE1366Chart;
            // As with the name, _source is still unassigned here, so this only stores the text
            // form of the number.
            CustomerServed = customerServed.ToString();
            _showDetails = true;
            _network = network;
            _source = source;
            // Add is enabled only while free tags remain. Delete is enabled while at least one
            // channel is selected.
            FeedersCommands = new List<ICommand>
            {
                new ToolbarCommand(AddNewFeederChannel, () => _availableChannelsTags.Count > 0, ToolbarButtonType.Add),
                new ToolbarCommand(DeleteChannel, () =>
                {
                    foreach (var ch in Channels)
                    {
                        if (ch.IsSelected == true)
                        {
                            return true;
                        }
                    }
                    return false;
                }, ToolbarButtonType.Delete)
            };

            
            if (channels != null)
            {
                List<VirtualChannel> lstChannels = new List<VirtualChannel>(channels);
                // Uses VirtualChannel's own ordering, the same ordering SortChannels applies
                // later.
                lstChannels.Sort();
                foreach (var item in lstChannels)
                {
                    _availableChannelsTags.Remove(item.Tag);

                    // Each channel gets this feeder as its tag source and is hooked to the tag
                    // event and to the source's virtual-channel event; CleanChannelAfterRemove
                    // undoes these hooks.
                    item.TagSource = this;
                    Channels.Add(item);
                    AvailableTagsChanged += item.OnTagUpdated;
                    _source.VirtualChanged += item.OnVirtualUpdated;

                }
            }
        }

        /// <summary>
        /// Clears the free set and refills it with the feeder tags for the given topology; a null
        /// topology leaves the set empty.
        /// </summary>
        private void FillAvailableTags(TopologyEnum? topology)
        {
            if (_availableChannelsTags == null)
            {
                _availableChannelsTags = new HashSet<TagConfigEnum>();
            }

            _availableChannelsTags.Clear();
            if (topology != null)
            {
                IEnumerable<TagConfigEnum> newTags = PresetUtils.GetFeederTags(topology.Value);
                foreach (var newTag in newTags)
                {
                    _availableChannelsTags.Add(newTag);
                }
            }
        }
        /// <summary>
        /// Creates a channel from the first free tag, with nominal 50, factor 1 and the first free
        /// physical channel. It takes a virtual ID from the source, registers the channel there,
        /// then adds it and re-sorts. Any exception is logged, and the tag or channel is not added.
        /// </summary>
        private void AddNewFeederChannel()
        {
            try
            {
                // HashSet order is not defined, so which free tag is taken first is not fixed. The
                // Add command is only enabled while the set has at least one tag.
                var newTag = _availableChannelsTags.First();

                VirtualChannel newChannel = new VirtualChannel(_source, newTag, true)
                {
                    TagSource = this,
                    Nominal = 50,
                    Factor1 = 1
                };
                IEnumerable<uint> sourcePhysChannels = _source.GetAvailablePhysicalIDs(newTag);
                // First() throws if the source has no free physical channel for this tag; the tag
                // then stays in the free set.
                newChannel.PhysicalChannel1 = sourcePhysChannels.First();
                _availableChannelsTags.Remove(newTag);
                if (AvailableTagsChanged != null)
                {
                    AvailableTagsChanged(this, EventArgs.Empty);
                }
                newChannel.VisualState = ItemVisualState.Added;

                // The ID also names the channel, for example ID 7 gives "Channel 7" in the current
                // translation.
                uint newId = _source.GetAvailableFirstVirtualChannelID();
                newChannel.SetID(newId);
                newChannel.ChannelName = TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel") + " " + newId.ToString();
                newChannel.Topology = Topology;
                newChannel.NetworkID = _network.ID;
                newChannel.Feeder = ID;
                AvailableTagsChanged += newChannel.OnTagUpdated;
                newChannel.UpdateValueEvent += _source.UpdateValues;
                AvailableTagsChanged += newChannel.OnTagUpdated;
                _source.FireVirtualChanneChange(newChannel, ItemVisualState.Added);
                _source.VirtualChanged += newChannel.OnVirtualUpdated;
                _source.NotifyOnVirtualChannelChanged(newChannel, 0);
                Channels.Add(newChannel);
                // When this is the feeder's first channel, assigning the name to itself runs the
                // setter again, which pushes the current name to the source now that _source is
                // set.
                if (Channels.Count == 1)
                {
                    FeederName = FeederName;
                    // With a single feeder in the network, the logical channels' saved feeder is
                    // cleared once the feeder gets a real channel.
                    if (_network.Feeders.Count == 1)
                    {
                        UnsetFeederSavedOnLogicalChannels();
                    }
                }
                SortChannels();
                newChannel.NotifyOnAdd();
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// Sets Feeder to 0 on every logical channel of the network and reports each one as changed
        /// to the source.
        /// </summary>
        public void UnsetFeederSavedOnLogicalChannels()
        {
            foreach (var channel in _network.LogicalChannels)
            {
                channel.Feeder = 0;
                _source.FireVirtualChanneChange(channel, ItemVisualState.Changed);
            }
        }

        /// <summary>
        /// A non-editable feeder is never invalid. Otherwise an empty name, no channels, or any
        /// channel reporting itself invalid makes it invalid.
        /// </summary>
        internal bool IsInvalid()
        {
            if (!IsEditable)
            {
                return false;
            }
            if (string.IsNullOrEmpty(FeederName))
            {
                return true;
            }

            if (Channels.Count == 0)
            {
                return true;
            }
            foreach (var channel in Channels)
            {
                if (channel.IsInvalid())
                {
                    return true;
                }
            }
            return false;
        }

        

        /// <summary>
        /// Copies, sorts, then clears and refills the observable collection, so bound views see a
        /// clear followed by one add per channel.
        /// </summary>
        private void SortChannels()
        {
            List<VirtualChannel> lstSortedCh = new List<VirtualChannel>(Channels);
            lstSortedCh.Sort();
            Channels.Clear();
            foreach (var ch in lstSortedCh)
            {
                Channels.Add(ch);
            }
        }

        /// <summary>
        /// Removes every selected channel: it notifies each one, unhooks it, returns its tag to the
        /// free set and takes it out of Channels. Then it tells the source and the channels that
        /// the set changed.
        /// </summary>
        private void DeleteChannel()
        {
            // ToList takes a snapshot, so removing from Channels inside the loop does not disturb
            // the enumeration.
            IEnumerable<VirtualChannel> selectedChannels = Channels.Where(ch => ch.IsSelected == true).ToList();
            if (selectedChannels != null && selectedChannels.Count() > 0)
            {
                try
                {
                    foreach (var channel in selectedChannels)
                    {
                        channel.NotifyOnRemove();
                        CleanChannelAfterRemove(channel, false);
                        Channels.Remove(channel);
                    }
                    _source.NotifyOnVirtualChannelChanged(null, 0);
                    if (AvailableTagsChanged != null)
                    {
                        AvailableTagsChanged(this, null);
                    }
                    // After the last channel is gone, only the first logical channel whose Feeder
                    // is 0 is given this feeder's ID; the break stops after one.
                    if (Channels.Count == 0)
                    {
                        foreach (var ch in _network.LogicalChannels)
                        {
                            if (ch.Feeder == 0)
                            {
                                ch.Feeder = ID;
                                break;
                            }
                        }
                    }
                    SortChannels();
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e, false);
                }
            }
        }
        /// <summary>
        /// Removes the channel from the source, reports it as deleted and detaches its three event
        /// hooks. On a topology change the tag is not returned, because the free set has just been
        /// rebuilt for the new topology.
        /// </summary>
        private void CleanChannelAfterRemove(VirtualChannel channel, bool onChangeTopology)
        {
            _source.RemoveChannel(channel);
            if (!onChangeTopology)
            {
                _availableChannelsTags.Add(channel.Tag);
            }

            _source.FireVirtualChanneChange(channel, ItemVisualState.Deleted);
            AvailableTagsChanged -= channel.OnTagUpdated;
            channel.UpdateValueEvent -= _source.UpdateValues;
            _source.VirtualChanged -= channel.OnVirtualUpdated;
        }

        public bool IsEditable { get; set; }

        public bool ShowDetails
        {
            get { return _showDetails; }
            set { _showDetails = value; RaisePropertyChanged("ShowDetails"); }
        }
        public System.Collections.ObjectModel.ObservableCollection<VirtualChannel> Channels { get; set; }

        public uint ID { get; set; }
        public TopologyEnum Topology
        {
            get
            {
                return _topology;
            }
            // Nothing changes unless the user confirms the warning that the feeder's channels will
            // be deleted.
            set
            {
                string txtTitle = TranslationManager.Instance.TranslateOrSetDefault("Inf_AdvancedSettings_ChangeTopology", "Change topology");
                string txtMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_AdvancedSettings_ChangeTopologyWarning", "Feeder is going to be deleted, are you sure about this change?");
                if (_dialogController.ShowYesNoMessage(txtTitle, txtMessage))
                {
                    _topology = value;
                    try
                    {
                        FillAvailableTags(value);
                        // Runs after FillAvailableTags, so removed channels do not put tags of the
                        // old topology back into the new free set.
                        CleanUpChannelsOnChangeTopology();

                        // If the network holds just one feeder and it now has no channels, the
                        // logical channels take this feeder's ID and topology.
                        if (_network.Feeders.Count == 1 && _network.Feeders[0].Channels.Count == 0)
                        {
                            SaveFeederTopologyOnNetworkChannels();
                        }
                        _source.NotifyOnVirtualChannelChanged(null, 0);
                    }
                    catch (Exception e)
                    {
                        UILoggerUtils.LogException(e, false);
                    }
                    ConfigurationParameterBase topologyConfiguration = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkFeederTopology, FENROBEXType.UINT1, ID, false);
                    if (_source != null)
                    {
                        // The topology is sent as its enum value cast to a byte, with type UINT1.
                        _source.UpdateValues(this, new ConfigurationUpdateArgs(topologyConfiguration, new FENROBEXValue<Byte>((Byte)_topology, FENROBEXType.UINT1)));
                    }
                }
                Action raiseProperty = () => RaisePropertyChanged("Topology");
                // The change is queued on the dispatcher whether or not the user confirmed. If
                // they declined, bound controls then re-read the unchanged topology after the
                // setter returns.
                Dispatcher.CurrentDispatcher.BeginInvoke(raiseProperty);
            }
        }
        public string CustomerServed
        {
            get
            {
                return _customerServed;
            }
            // The text is always stored, but it reaches the source only if it parses as a double.
            // For example, "250" is sent as 250.0, while "abc" is kept locally only.
            set
            {
                _customerServed = value;
                ConfigurationParameterBase baseLineConfiguration = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkFeederRelEnergyLossCA, FENROBEXType.REAL8, ID, false);
                double dValue;
                if (_source != null && double.TryParse(_customerServed, out dValue))
                {
                    _source.UpdateValues(this, new ConfigurationUpdateArgs(baseLineConfiguration, new FENROBEXValue<Double>(dValue, FENROBEXType.REAL8)));
                }
            }
        }
        public string FeederName
        {
            get
            {
                return _name;
            }
            // Stores the name and pushes it to the source as a STRING feeder value when a source
            // exists. The indexer checks it for emptiness and length.
            set
            {
                _name = value;
                ConfigurationParameterBase nameConfiguration = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkFeederName, FENROBEXType.STRING, ID, false);
                if (_source != null)
                {
                    _source.UpdateValues(this, new ConfigurationUpdateArgs(nameConfiguration, new FENROBEXValue<string>(_name, FENROBEXType.STRING)));
                }
            }
        }

        /// <summary>
        /// The counterpart of UnsetFeederSavedOnLogicalChannels: it stamps this feeder's ID and
        /// topology on every logical channel and reports each one as changed.
        /// </summary>
        public void SaveFeederTopologyOnNetworkChannels()
        {
            foreach (var channel in _network.LogicalChannels)
            {
                channel.Feeder = ID;
                channel.Topology = this.Topology;
                _source.FireVirtualChanneChange(channel, ItemVisualState.Changed);
            }
        }

        /// <summary>
        /// Sets editability on the feeder and passes the same flag to each of its channels.
        /// </summary>
        internal void EnableDisable(bool isConfigurationShoudBeEnabled)
        {
            IsEditable = isConfigurationShoudBeEnabled;
            RaisePropertyChanged("IsEditable");
            foreach (var ch in Channels)
            {
                ch.SetEnableDisable(isConfigurationShoudBeEnabled);
            }
        }

        /// <summary>
        /// Snapshots and empties Channels first. Each old channel is then notified, removed from
        /// the source, detached from this feeder and unhooked.
        /// </summary>
        private void CleanUpChannelsOnChangeTopology()
        {
            List<VirtualChannel> tempChannels = new List<VirtualChannel>(Channels);
            Channels.Clear();
            foreach (VirtualChannel ch in tempChannels)
            {
                ch.NotifyOnRemove();
                CleanChannelAfterRemove(ch, true);
                ch.TagSource = null;
                AvailableTagsChanged -= ch.OnTagUpdated;
                _source.VirtualChanged -= ch.OnVirtualUpdated;
            }
        }
        /// <summary>
        /// Sends the source the full feeder record: enabled, name, customers served, topology byte
        /// and tree ID, in that order.
        /// </summary>
        internal void NotifyOnAdd()
        {
            try
            {
                if (_source != null)
                {
                    ConfigurationParameterBase configuration = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkFeederEnabled, FENROBEXType.BOOL, ID, false);
                    _source.UpdateValues(this, new ConfigurationUpdateArgs(configuration, new FENROBEXValue<Boolean>(true, FENROBEXType.BOOL)));
                    configuration = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkFeederName, FENROBEXType.STRING, ID, false);
                    _source.UpdateValues(this, new ConfigurationUpdateArgs(configuration, new FENROBEXValue<string>(_name, FENROBEXType.STRING)));
                    configuration = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkFeederRelEnergyLossCA, FENROBEXType.REAL8, ID, false);
                    _source.UpdateValues(this, new ConfigurationUpdateArgs(configuration, new FENROBEXValue<Double>(Convert.ToDouble(_customerServed), FENROBEXType.REAL8)));
                    configuration = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkFeederTopology, FENROBEXType.UINT1, ID, false);
                    _source.UpdateValues(this, new ConfigurationUpdateArgs(configuration, new FENROBEXValue<Byte>((Byte)_topology, FENROBEXType.UINT1)));
                    configuration = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkFeederNetTreeID, FENROBEXType.UINT4, ID, false);
                    _source.UpdateValues(this, new ConfigurationUpdateArgs(configuration, new FENROBEXValue<UInt32>(this.NetworkID, FENROBEXType.UINT4)));
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// Sends enabled as false, resets the name to an untranslated "Feeder " plus the ID, and
        /// writes a fixed tree ID value.
        /// </summary>
        internal void NotifyOnRemove()
        {
            try
            {
                if (_source != null)
                {
                    ConfigurationParameterBase configuration = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkFeederEnabled, FENROBEXType.BOOL, ID, false);
                    _source.UpdateValues(this, new ConfigurationUpdateArgs(configuration, new FENROBEXValue<Boolean>(false, FENROBEXType.BOOL)));
                    configuration = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkFeederName, FENROBEXType.STRING, ID, false);
                    _source.UpdateValues(this, new ConfigurationUpdateArgs(configuration, new FENROBEXValue<string>("Feeder " + ID.ToString(), FENROBEXType.STRING)));
                    configuration = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkFeederNetTreeID, FENROBEXType.UINT4, ID, false);
                    _source.UpdateValues(this, new ConfigurationUpdateArgs(configuration, new FENROBEXValue<UInt32>(2147483647u, FENROBEXType.UINT4)));
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// Removes channels whose tag is not valid for the current topology and re-stamps the rest
        /// with it, taking their tags out of the free set.
        /// </summary>
        private void ValidateChannelsOnTopologyChange()
        {
            for (int i = 0; i < Channels.Count; i++)
            {
                if (!PresetUtils.IsTagValid(Channels[i].Tag, _topology))
                {
                    VirtualChannel removedChannel = Channels[i];
                    Channels.Remove(removedChannel);
                    // Stepping back keeps the channel that shifted into slot i from being skipped.
                    // With channels [A, B] and A removed, i goes back to -1 and the next pass
                    // checks B at 0.
                    --i;
                    _source.FireVirtualChanneChange(removedChannel, ItemVisualState.Deleted);
                }
                else
                {
                    _availableChannelsTags.Remove(Channels[i].Tag);
                    Channels[i].Topology = this.Topology;
                }
            }
        }
        public IEnumerable<ValueAndDescription> AvailableTopologies { get { return EnumHelper.GetAllValuesAndDescriptions<TopologyEnum>(); } }

        public IEnumerable<ICommand> FeedersCommands { get; set; }

        /// <summary>
        /// A feeder can be deleted only once it has no channels.
        /// </summary>
        public bool CanBeDeleted { get { return Channels.Count == 0; } }

        /// <summary>
        /// Called when a channel switches tag: the old tag becomes free, the new one is taken, and
        /// the change is announced to all channels.
        /// </summary>
        public void UpdateTag(TagConfigEnum oldValue, TagConfigEnum newValue)
        {
            _availableChannelsTags.Add(oldValue);
            _availableChannelsTags.Remove(newValue);
            AvailableTagsChanged(this, null);
        }

        /// <summary>
        /// Returns the free tags plus the given one, so a channel's selector also offers the tag it
        /// already holds. With free {X, Y} and tag Z, it returns X, Y, Z.
        /// </summary>
        public IEnumerable<TagConfigEnum> GetAvailableTags(TagConfigEnum Tag)
        {
            List<TagConfigEnum> ret = new List<TagConfigEnum>();
            ret.AddRange(_availableChannelsTags);
            ret.Add(Tag);
            return ret;
        }

        public uint NetworkID { get; set; }

        public string Error
        {
            // No error is reported for the object as a whole; validation is done per property in
            // the indexer.
            get { return null; ; }
        }
        public bool ShowCustomerServed { get; set; }

        /// <summary>
        /// Per-property validation for IDataErrorInfo: an empty string means valid, any other text
        /// is the message shown.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // An empty name or one longer than 128 characters is also sent to the source with
                // IsInvalid set, then the matching message is returned.
                if (columnName == "FeederName")
                {
                    if (string.IsNullOrEmpty(FeederName))
                    {
                        var config = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkFeederName, FENROBEXType.STRING, ID, false);
                        var configArgs = new ConfigurationUpdateArgs(config, new FENROBEXValue<String>(_name, FENROBEXType.STRING));
                        configArgs.IsInvalid = true;
                        if (_source != null)
                        {
                            _source.UpdateValues(this, configArgs);
                        }
                        return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                    }
                    if (FeederName.Length > 128)
                    {
                        var config = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkFeederName, FENROBEXType.STRING, ID, false);
                        var configArgs = new ConfigurationUpdateArgs(config, new FENROBEXValue<string>(_name, FENROBEXType.STRING));
                        configArgs.IsInvalid = true;
                        _source.UpdateValues(this, configArgs);
                        return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_FeederNameIsToLong", "Feeder name is too long");
                    }
                }
                else if (columnName == "CustomerServed")
                {
                    Int32 intValue = 0;
                    double dValue = 0.0;
                    bool isDataValid = true;
                    // Valid only if the text parses as an int or as a double and at least one
                    // parsed value is above zero. "12" and "0.5" pass; "-3" parses to -3 with the
                    // double left at 0, so it fails, and "abc" fails both parses.
                    if (!Int32.TryParse(_customerServed, out intValue) && !double.TryParse(_customerServed, out dValue))
                    {
                        isDataValid = false;
                    }
                    else
                    {
                        if (intValue <= 0 && dValue <= 0)
                        {
                            isDataValid = false;
                        }
                    }
                    if (!isDataValid)
                    {
                        return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null or negative is not allowed");
                    }
                }
                string error = string.Empty;
                return error;
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Gives the message behind IsInvalid's checks but ignores IsEditable. A channel problem
        /// returns the first invalid channel's own message.
        /// </summary>
        internal string GetError()
        {
            if (string.IsNullOrEmpty(FeederName))
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
            }
            if (Channels.Count == 0)
            {
                return TranslationManager.Instance.TranslateOrSetDefault("System_WrongDefinitionOfFeeder", "One of the feeders is defined incorrectly ,please insure all the feeders have channels");
            }
            foreach (var channel in Channels)
            {
                if (channel.IsInvalid())
                {
                        return channel.ErrorMessage;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Orders feeders by ID, for example ID 2 before ID 5. Any feeder sorts before null.
        /// </summary>
        public int CompareTo(FeederNodeViewModel other)
        {
            if (other == null)
            {
                return -1;
            }
            return ID.CompareTo(other.ID);
        }
    }
}
