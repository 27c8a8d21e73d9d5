/*
 * Edits a preset's advanced configuration and writes it back into the
 * ConfigurationParameterAndValueContainer given to the constructor, which is the same container
 * passed to the base view model. Channel deletions reported through FireVirtualChanneChange are
 * queued. SavePresetConfigurations then adds entries for physical channel factors, the queued
 * deletions, network and feeder names with their virtual channels, analog, digital and relay
 * channels, and finally the frequency. Several bindable properties return fixed values, and
 * VisualState starts at the Configuration wizard state.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.ViewModels.Preset;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.ViewModels
{
    public class AdvancedPresetConfigurationViewModel : AdvancedConfigurationViewModuleBase
    {
        public AdvancedPresetConfigurationViewModel(ConfigurationParameterAndValueContainer presetConfigurations, SupportedFileFormatType fileFormat, bool showAdvanceButton)
            : base(presetConfigurations, true, showAdvanceButton)
        {
            _presetConfigurations = presetConfigurations;
            _deletedChannels = new List<VirtualChannel>();
            _fileFormat = fileFormat;
            VisualState = WizardVisualState.Configuration;
        }

        private ConfigurationParameterAndValueContainer _presetConfigurations;
        private SupportedFileFormatType _fileFormat;
        /// <summary>
        /// Channels reported with the Deleted state, in the order reported; duplicates are kept, so
        /// a channel reported twice is processed twice on save.
        /// </summary>
        private List<VirtualChannel> _deletedChannels;

        protected WizardVisualState _wizardVisualState;
        protected string _notificationMessage;
        
        /// <summary>
        /// Only the Deleted state is recorded; all other states are ignored.
        /// </summary>
        public override void FireVirtualChanneChange(VirtualChannel channel, ItemVisualState state)
        {
            if (state == ItemVisualState.Deleted)
                _deletedChannels.Add(channel);
        }

        public WizardVisualState VisualState
        {
            get { return _wizardVisualState; }
            // Raises PropertyChanged on every assignment, even when the value has not changed.
            set
            {
                _wizardVisualState = value;
                RaisePropertyChanged("VisualState");
            }
        }
        public string NotificationMessage
        {
            get { return _notificationMessage; }
            set
            {
                _notificationMessage = value;
                RaisePropertyChanged("NotificationMessage");
            }
        }

        /// <summary>
        /// These report false, or the Configuration state, whatever the preset contains.
        /// </summary>
        public bool ShowMainSNTP { get { return false; } }
        public bool ShowAlternateSNTP { get { return false; } }
        public WizardVisualState VisualStateTimeConfiguration { get { return WizardVisualState.Configuration; } }
        public bool IsG5PureUnit { get { return false; } }
        public bool G5PureUnitDataAvailable { get { return false; } }
        public bool DataNotAvailable { get { return false; } }


        /// <summary>
        /// Nothing is cleared before writing, and the deletion queue keeps its contents after
        /// saving.
        /// </summary>
        public void SavePresetConfigurations()
        {
            // Channels configuration
            foreach (PhysicalChannelViewModel chn in PhysicalChannels)
            {

                // Only values that are set are written, each cast to float, typed REAL4 and keyed
                // by the channel ID; for example, a Primary of 400 becomes PhysicalPrimaryKBase =
                // 400f for that channel.
                if (chn.Primary.HasValue)
                    AddValue(StandardConfigurationEnum.PhysicalPrimaryKBase, FENROBEXType.REAL4, (float)chn.Primary, chn.ID);

                if (chn.Secondary.HasValue)
                    AddValue(StandardConfigurationEnum.PhysicalSecondaryKBase, FENROBEXType.REAL4, (float)chn.Secondary, chn.ID);

                if (chn.PhaseShift.HasValue)
                    AddValue(StandardConfigurationEnum.PhysicalPhaseShift, FENROBEXType.REAL4, (float)chn.PhaseShift, chn.ID);

                if (chn.DCOffset.HasValue)
                    AddValue(StandardConfigurationEnum.DCOffsetAdjustment, FENROBEXType.REAL4, (float)chn.DCOffset, chn.ID);

            }


            // Deletions are written before the current network and feeder channels.
            foreach (VirtualChannel virCh in _deletedChannels)
                PresetUtils.FillDeleteVirtualChannelConfiguration(virCh, _presetConfigurations, true, false);

            foreach (NetworkNodeViewModel network in Networks)
            {
                // Networks and feeders both use the NetworkName parameter; the boolean passed to
                // NetworkFeederConfiguration is true for a network and false for a feeder.
                NetworkFeederConfiguration networkConfig = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkName, FENROBEXType.STRING, network.ID, true);
                AddValue(networkConfig, network.NetworkName);

                // Channels at network level pass their own Topology, while channels under a feeder
                // use the feeder's Topology.
                foreach (VirtualChannel virCh in network.LogicalChannels)
                    PresetUtils.FillVirtualChannelConfiguration(virCh, _presetConfigurations, virCh.Topology, false);

                foreach (FeederNodeViewModel feeder in network.Feeders)
                {
                    NetworkFeederConfiguration feederConfig = new NetworkFeederConfiguration(StandardConfigurationEnum.NetworkName, FENROBEXType.STRING, feeder.ID, false);
                    AddValue(feederConfig, feeder.FeederName);

                    foreach (VirtualChannel virCh in feeder.Channels)
                        PresetUtils.FillVirtualChannelConfiguration(virCh, _presetConfigurations, feeder.Topology, false);
                }
            }
            
            foreach (AnalogChannelViewModel chn in AnalogInputChannels)
                PresetUtils.FillAnalogChannels(_presetConfigurations, chn);

            // Digital channels
            foreach (DigitalInputViewModel chn in DigitalInputChannels)
                PresetUtils.FillAuxilaryChannels(_presetConfigurations, chn.ChannelType, chn.ChannelName, chn.ID);
            foreach (DigitalInputViewModel chn in DigitalOutputChannels)
                PresetUtils.FillAuxilaryChannels(_presetConfigurations, chn.ChannelType, chn.ChannelName, chn.ID);
            foreach (DigitalInputViewModel chn in RelayChannels)
                PresetUtils.FillAuxilaryChannels(_presetConfigurations, chn.ChannelType, chn.ChannelName, chn.ID);
            
            // Punch frequency
            _presetConfigurations.AddParamWithValue(StandardConfigurationEnum.Frequency, Frequency.Frequency);
        }

        /// <summary>
        /// True only for the PQZ file format.
        /// </summary>
        private bool ShouldOverrideSummaries()
        {
            return _fileFormat == SupportedFileFormatType.PQZ;
        }

        /// <summary>
        /// Wraps the parameter, its data type and the channel ID in a ChannelConfiguration before
        /// storing the value.
        /// </summary>
        private void AddValue<T>(StandardConfigurationEnum configuration, FENROBEXType type, T value, uint id)
        {
            ConfigurationParameterBase param = new ChannelConfiguration(configuration, type, id);
            AddValue(param, value);

        }

        private void AddValue<T>(ConfigurationParameterBase configuration, T value)
        {
            _presetConfigurations.AddParamWithValue(configuration, value);
        }
    }
}
