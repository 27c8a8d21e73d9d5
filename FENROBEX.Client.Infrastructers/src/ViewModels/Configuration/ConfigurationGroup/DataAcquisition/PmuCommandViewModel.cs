/*
 * The view model sends one chosen command value to a server through the configuration service and
 * shows the frame that comes back. SendDeviceCommand is enabled only after CurrentValue is set.
 * Running it wraps that value as the PmuRawCommand parameter and sends it with ComponentId, moving
 * VisualState from Ongoing to Success or Failed. On success it reads the response frame out of the
 * returned container. Choosing a new CurrentValue clears an earlier frame and state.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.DataAcquisition
{
    /// <summary>
    /// Sends a raw command to a phasor unit and shows the response frame.
    /// </summary>
    public class PmuCommandViewModel : VisualStateViewModel, IConfigurationElement
    {
        private readonly IConfigurationService _confService;
        private readonly ConfigurationParameterAndValue _unitConfiguration;
        private readonly ServerCompositeKey _serverComposite;
        private readonly IConfigurationDataSource _dataSource;
        private BaseValue _currentValue;
        private string _pmuResponseFrame;

        public PmuCommandViewModel(ConfigurationParameterAndValue unitConfiguration, ServerCompositeKey serverComposite, IConfigurationDataSource dataSource)
        {
            _unitConfiguration = unitConfiguration;
            _serverComposite = serverComposite;
            this._dataSource = dataSource;
            // The service comes from the global service locator rather than the constructor, so an
            // IConfigurationService must be registered before this view model is built.
            _confService = ServiceLocator.Current.GetInstance<IConfigurationService>();
            // Going through the property starts the frame as an empty string rather than null and
            // raises its change notice.
            PMUResponseFrame = string.Empty;

            // The command can run only once a command value is chosen.
            this.SendDeviceCommand = new RelayCommand(async () =>
            {
                this.VisualState = WizardVisualState.Ongoing;
                var confContainer = new ConfigurationParameterAndValueContainer(new List<ConfigurationParameterAndValue>()
                {
                    new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PmuRawCommand),
                    PQZStatus.OK)
                    {
                       // The selected command travels as the PmuRawCommand parameter.
                       ConfigurationValue = this.CurrentValue
                    }
                });

                // ComponentId must be assigned before the command runs; otherwise the operation
                // goes out with Guid.Empty, the default of an unset Guid property.
                var result = await _confService.SendOperationAsync(serverComposite, this.ComponentId, OperationType.SEND_PMU_COMMAND, confContainer);


                if (result.Item1 == PQZStatus.OK)
                {
                    this.VisualState = WizardVisualState.Success;

                    // Success with no container or no response-frame entry leaves the frame empty.
                    if (result.Item2 != null)
                    {
                        string responseFrame;
                        // The frame is read back as a string under the PmuCommandResponseFrame
                        // parameter, and the earlier empty value stays if that entry is absent.
                        if (result.Item2.TryGetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PmuCommandResponseFrame), out responseFrame))
                        {
                            PMUResponseFrame = responseFrame;
                        }
                    }

                }
                else
                {
                    this.VisualState = WizardVisualState.Failed;
                }
                
            }, () => CurrentValue != null);
        }

        public RelayCommand SendDeviceCommand { get; }

        public bool IsInvalid { get; set; }
        public Dictionary<ConfigurationParameterBase, BaseValue> Values { get; private set; }

        public BaseValue CurrentValue
        {
            get { return _currentValue; }
            set
            {
                // Picking another command resets the state and clears any earlier response.
                this.VisualState = WizardVisualState.NotStarted;
                PMUResponseFrame = string.Empty;
                _currentValue = value;

                this.RaisePropertyChanged("CurrentValue");
                // IsPMUResponseFrameVisible is computed from CurrentValue and nothing else raises
                // its notice, so bindings to it refresh only through this line.
                this.RaisePropertyChanged("IsPMUResponseFrameVisible");
                this.RaisePropertyChanged("PMUResponseFrame");
            }
        }

        public Guid ComponentId { get; set; }

        public string PMUResponseFrame
        {
            get { return _pmuResponseFrame; }
            set
            {
                _pmuResponseFrame = value;
                RaisePropertyChanged("PMUResponseFrame");
            }
        }

        /// <summary>
        /// The response frame is hidden for VersionCheck and GetStatisticsInfo and for any value
        /// that is not a byte.
        /// </summary>
        public bool IsPMUResponseFrameVisible
        {
            get
            {
                // The pattern match fails for null and for any value that is not
                // FENROBEXValue<byte>. For example, a byte equal to VersionCheck gives false, and
                // a byte for any other command gives true.
                if (this.CurrentValue is FENROBEXValue<byte> curValue && curValue.Value != (byte)PMUCommandTypeEnum.VersionCheck
                    && curValue.Value != (byte)PMUCommandTypeEnum.GetStatisticsInfo) return true;
                else return false;
            }
        }
    }
}
