/*
 * View model for the advanced configuration group of one component. LoadConfigurationImpl asks the
 * configuration service for the unit configurations of the first component in the group's
 * configuration. It keeps the reply in a working container and a baseline container, then builds
 * AdvancedComponentConfiguration on the dispatcher with a refresh command that reruns the same
 * load. The base-class overrides for validation, change detection, collecting updates, restoring
 * and applying all delegate to AdvancedConfigurations. RestoreOldValues rebuilds from the
 * baseline, and ApplyNewValues makes the working state the new baseline.
 * RequestTimeConfigurationFromServer separately fetches six time-related parameters for any given
 * component.
 */
#region Using Directives

using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;

#endregion

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class UnitConfigurationsGroupViewModel : DynamicLoadedConfigurationGroupBase
    {
        #region Members

        /// <summary>
        /// Working state, built from the server reply and later used as the source for a new
        /// baseline in ApplyNewValues.
        /// </summary>
        private ConfigurationParameterAndValueContainer _container;
        /// <summary>
        /// Baseline built from the same reply; RestoreOldValues rebuilds the working container from
        /// it.
        /// </summary>
        private ConfigurationParameterAndValueContainer _oldContainer;

        private bool _isG5PureType;
        private bool minServerVersion;

        #endregion

        /// <summary>
        /// The section title is translated, falling back to the English text when the key has no
        /// translation.
        /// </summary>
        public UnitConfigurationsGroupViewModel(BaseDataSourceConfiguration configuration, Dispatcher dispatcher)


            : base(configuration,
                TranslationManager.Instance.TranslateOrSetDefault("Inf_ConfigurationSectonName_AdvancedComponentConfiguration",
                    "Advanced configurations"), dispatcher)
        {
            _isG5PureType = false;

            SupportRefreshOnSelection = true;
        }

        public AdvancedComponentConfiguration AdvancedConfigurations { get; set; }

        protected override async Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
        {
            // Precondition: Configuration must be a ComponentDataSourceConfiguration with at least
            // one component. Otherwise the next statement throws, because conf is null or First()
            // has no element.
            ComponentDataSourceConfiguration conf = this.Configuration as ComponentDataSourceConfiguration;
            var responce = await ConfigurationService.GetUnitConfigurationsOfComponent(this.Configuration.ServerKey,
                conf.Components.First());

            // On a non-OK status the group switches to the Validation state and shows the status
            // description. It returns before touching the containers, so AdvancedConfigurations
            // stays as it was, which is null on a first load.
            if (responce.ResponseStatus != PQZStatus.OK)
            {
                this.VisualState = WizardVisualState.Validation;
                this.NotificationMessage = EnumHelper.Description(responce.ResponseStatus);
                return;
            }

            // Two containers are built from the one reply so that the baseline can differ from the
            // working state once edits are applied.
            _container = new ConfigurationParameterAndValueContainer(responce.Response);
            _oldContainer = new ConfigurationParameterAndValueContainer(responce.Response);

            // Invoke runs the block synchronously on the UI thread. The new view model and its
            // property change are therefore in place before VisualState is reset to Normal below.
            Dispatcher.Invoke(() =>
            {
                try
                {
                    // The token source is created only on the first load and reused afterwards;
                    // StartRefresh passes this same instance on.
                    if (RefreshCancelTokenSource == null)
                    {
                        RefreshCancelTokenSource = new System.Threading.CancellationTokenSource();
                    }

                    // Values are editable only when both the data source configuration and this
                    // group allow editing.
                    AdvancedConfigurations = new AdvancedComponentConfiguration(this,
                        responce.Response, dsConf.IsEditable && IsEditable, true)
                    {
                        IsRefreshVisible = true,                        
                    };
                    AdvancedConfigurations.RefreshCommand = new DelegateCommand(async () =>
                    {
                        try
                        {
                            // The Loading state is shown first. A successful reload ends in
                            // Normal, a non-OK reply leaves Validation, and an exception resets to
                            // Normal in the catch.
                            this.VisualState = WizardVisualState.Loading;
                            this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");

                            // Refresh reruns the whole load, which replaces AdvancedConfigurations
                            // and this command; exceptions are logged.
                            await LoadConfigurationImpl(Configuration);
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex, false);
                            this.VisualState = WizardVisualState.Normal;
                        }
                    });

                    // The property is raised by name because it is assigned through its
                    // auto-property, so bound views pick up the new instance.
                    this.RaisePropertyChanged("AdvancedConfigurations");
                    // Applies the current editability to the newly built configuration.
                    AdvancedConfigurations.EnableDisableConfiguration();
                }
                catch (Exception e)
                {
                    // Exceptions are logged and swallowed, and the state below is still set to
                    // Normal.
                    UILoggerUtils.LogException(e, false);
                }

            });

            this.VisualState = WizardVisualState.Normal;
        }

        /// <summary>
        /// Builds a request for six standard parameters and asks the service for their instant
        /// values on component comp. If the call throws, the Empty result is returned. A non-OK
        /// reply is logged and returned unchanged.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> RequestTimeConfigurationFromServer(Guid comp)
        {
            IList<ConfigurationParameterBase> timeConfToRequest = new List<ConfigurationParameterBase>();
            FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> timeConfigFromServer =
                FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.Empty;

            var conf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.IEC61000_4_30NagativeComponent);
            timeConfToRequest.Add(conf);

            conf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SamplingSettings);
            timeConfToRequest.Add(conf);

            conf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CurveRMSAggregationTime);
            timeConfToRequest.Add(conf);

            conf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PQParametersAggregationTime);
            timeConfToRequest.Add(conf);

            conf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.LRICalculation);
            timeConfToRequest.Add(conf);

            conf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.LRIKFactor);
            timeConfToRequest.Add(conf);

            try
            {
                timeConfigFromServer = await this.ConfigurationService.GetInstantConfigurations(this.Configuration.ServerKey, comp,
                    timeConfToRequest);

                if (timeConfigFromServer.ResponseStatus != PQZStatus.OK)
                {
                    UILoggerUtils.LogError("Error getting response from server", false);
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }

            return timeConfigFromServer;
        }

        protected override void ValidateEdit()
        {
            // Pushes the group's current IsEditable into the view model and re-evaluates which
            // fields are enabled.
            if (this.AdvancedConfigurations != null)
            {
                this.AdvancedConfigurations.IsEditable = IsEditable;
                this.AdvancedConfigurations.EnableDisableConfiguration();
            }
        }

        public override bool HasInvalidValues()
        {
            // Before a successful load there is nothing to validate, and InvalidMessage is left
            // unchanged.
            if (AdvancedConfigurations == null)
            {
                return false;
            }

            // The message is read before IsInvalid so callers can show it whenever true is
            // returned.
            InvalidMessage = AdvancedConfigurations.GetInvalidMessage();
            return AdvancedConfigurations.IsInvalid;
        }

        public override bool IsConfigurationChanged()
        {
            if (AdvancedConfigurations == null)
            {
                return false;
            }

            return AdvancedConfigurations.IsChanged;
        }

        public override ChangedConfigurationsBase GetUpdatedValues()
        {
            // Unlike the other overrides, this one throws rather than returning a default when
            // nothing was loaded.
            if (AdvancedConfigurations == null)
            {
                throw new ArgumentNullException(nameof(AdvancedConfigurations));
            }

            var unitUpdatedParaams = AdvancedConfigurations.GetFullUpdatedConfiguration();
            var unitTimeUpdatedParaams = AdvancedConfigurations.GetTimeUpdatedConfiguration();

            ComponentChangedConfiguration res = new ComponentChangedConfiguration();
            ComponentDataSourceConfiguration config = this.Configuration as ComponentDataSourceConfiguration;
            // The device sync request is sent only when the unit is marked synchronized and the
            // configuration is G5.
            res.SyncWithRequestToDevice = AdvancedConfigurations.IsSinchronizedWithUnit && this.AdvancedConfigurations.IsG5;
            res.ServerKey = this.Configuration.ServerKey;
            res.Group = this.Configuration.GroupCode;
            res.UpdatedValues = unitUpdatedParaams;
            res.TimeConfigurations = unitTimeUpdatedParaams;
            // A new list is passed so that the result does not share the group's component
            // collection.
            res.Components = new List<Guid>(config.Components);
            res.ChangedConfigurationsOnly = AdvancedConfigurations.GetUnitUpdatedValues();
            return res;
        }

        public override void CancelChanged()
        {
            
        }

        public override void RestoreOldValues()
        {
            // Precondition: AdvancedConfigurations must be non-null, since its IsEditable and
            // ShowAdvanceButton are read to build the replacement.
            _container = new ConfigurationParameterAndValueContainer(_oldContainer);
            AdvancedConfigurations = new AdvancedComponentConfiguration(this, _container, AdvancedConfigurations.IsEditable, AdvancedConfigurations.ShowAdvanceButton);
            RaisePropertyChanged("AdvancedConfigurations");
        }

        public override void ApplyNewValues(IEnumerable<ConfigurationParameterBase> notUpdatedValues)
        {
            // Skipped when AdvancedConfigurations is null, as after a failed load.
            if (AdvancedConfigurations != null)
            {
                AdvancedConfigurations.ApplyNewValues();

                // The baseline is rebuilt after the values are applied, so a later
                // RestoreOldValues returns to this applied state.
                _oldContainer = new ConfigurationParameterAndValueContainer(_container);

                AdvancedConfigurations.Clear();
            }
        }

        protected override async Task StartRefresh(System.Threading.CancellationToken ct)
        {
            // Awaiting the delay yields, so the refresh starts after the caller has resumed rather
            // than inline with it.
            await Task.Delay(1);
            AdvancedConfigurations.StartRefresh(RefreshCancelTokenSource);
        }
    }
}
