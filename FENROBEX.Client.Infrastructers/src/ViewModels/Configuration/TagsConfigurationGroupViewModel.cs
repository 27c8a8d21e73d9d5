/*
 * Concrete group that fetches its parameters from the configuration service, wraps each one in a
 * parameter view model and adds them to the inherited Parameters list on the UI thread. Service
 * errors are shown through VisualState and NotificationMessage.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Threading;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class TagsConfigurationGroupViewModel : ListConfigurationViewModel
    {
        public TagsConfigurationGroupViewModel(BaseDataSourceConfiguration configuration, string groupName, Dispatcher dispatcher) :
            base(configuration, groupName, dispatcher) { }

        /// <summary>
        /// Parameters are cleared first so a reload does not duplicate entries. On a non-OK status
        /// the list stays empty and the translated status text is shown. It queries with
        /// this.Configuration, which is the same object LoadConfigurations passes in as dsConf.
        /// </summary>
        protected override async Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
        {
            ClearParameters();
            var result = await this.ConfigurationService.GetConfiguration(this.Configuration);
            if (result.ResponseStatus != FENROBEX.Data.Common.PQZStatus.OK)
            {
                this.VisualState = FENROBEX.CommonUI.Enums.WizardVisualState.Error;
                this.NotificationMessage = FENROBEX.Translator.EnumHelper.Description(result.ResponseStatus);
            }
            else
            {
                this.BuildParameters(result.Response);
                this.NotificationMessage = string.Empty;
                this.VisualState = FENROBEX.CommonUI.Enums.WizardVisualState.OK;
            }     
        }

        /// <summary>
        /// Each view model is subscribed to OnConfigurationChanged before Invalidate runs. Any
        /// exception is logged and not rethrown, so LoadConfigurationImpl still sets the OK state.
        /// </summary>
        protected override void BuildParameters(IEnumerable<IClientConfigurationParameterAndValue> responce)
        {
            try
            {
                List<ConfigurationParameterViewModel> elemetns = new List<ConfigurationParameterViewModel>();
                foreach (var confParam in responce)
                {
                    var viewModel = ConfigurationParameterFactory.CreateParameter(confParam);
                    viewModel.UpdateValueEvent += OnConfigurationChanged;
                    viewModel.Invalidate();
                    elemetns.Add(viewModel);
                }
                // List.Sort with the default comparer, so the order comes from
                // ConfigurationParameterViewModel's own comparison.
                elemetns.Sort();

                // Loading runs on a thread-pool task, so the bound collection is changed through
                // the dispatcher, in one AddRange once the whole list is built.
                Dispatcher.Invoke(() =>
                {
                    this.Parameters.AddRange(elemetns);
                });
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }
    }
}
