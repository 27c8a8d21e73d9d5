/*
 * Builds the compliance-selection wizard page. On construction it asks the server for the
 * compliances running on the unit and for the compliances the server supports. It then fills
 * Compliances with one selectable item per supported code, pre-selected when that code is running.
 * The selected codes live in _values, which is handed to the AddComponentDataSource at load time
 * and again whenever an item's SelectionChanged fires. The list is filled through the dispatcher
 * captured in the constructor.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Common;

namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
    public class ChooseComplianceTypesPageViewModel : WizardPageBase
    {
        IConfigurationService _configurationService;
        Dispatcher _dispatcher;
        /// <summary>
        /// Being a HashSet, adding a code that is already selected has no effect.
        /// </summary>
        private readonly HashSet<string> _values = new HashSet<string>();                               //The values Hash set - to keep the selected values
        /// <summary>
        /// Marker for automatic compliance; a running list containing it (or "Auto") is replaced by
        /// ComplianceUtils.GetAutoCompliance() before the codes are matched.
        /// </summary>
        private const string COMPLIANCE_AUTO = "AUTO";
        AddComponentDataSource _dataSource;

        public ChooseComplianceTypesPageViewModel(IConfigurationService configurationService, ServerCompositeKey serverKey, string unitType, AddComponentDataSource dataSource)
         : base(TranslationManager.Instance.TranslateOrSetDefault("Setup_Wizard_PageTitle_Compliance", "Compliances"))
        {
            // Captures the dispatcher of the constructing thread; InitData later uses it to add
            // items to Compliances on that thread.
            _dispatcher = Dispatcher.CurrentDispatcher;
            _dataSource = dataSource;
            this._configurationService = configurationService;
            Compliances = new ObservableCollection<ComplianceSelectableItem>();
            // InitData is async void, so the constructor returns before the server replies and
            // Compliances starts empty; failures are only logged.
            InitData(serverKey, unitType);
        }

        /// <summary>
        /// Init the vewModel Data
        /// </summary>
        public async void InitData(ServerCompositeKey serverKey, string unit)
        {
            try
            {

                // Getting the already Running Compliances from the CONFIGURATION PARAMETERS
                ConfigurationParameterAndValueContainer parametersCont = new ConfigurationParameterAndValueContainer();
                // Download request: the unit identifies the component, and the
                // requested-parameters list names only COMPONENT_RUNNING_COMPILANCES.
                parametersCont.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.COMPONENT_UNIT, new FENROBEXValue<string>(unit, FENROBEXType.STRING), null));
                parametersCont.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.COMPONENT_REQUESTED_PARAMETERS,
                new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string> { StandardConfigurationEnum.COMPONENT_RUNNING_COMPILANCES.ToString() }, FENROBEXType.VSTRING), null));
                Tuple<PQZStatus, ConfigurationParameterAndValueContainer> serverRes = await _configurationService.SendOperation(serverKey, OperationType.Download, parametersCont);
                ListValuesContainer<string> runningCompliances;

                // Falls back to the AUTO marker when the status is not OK or the reply lacks the
                // running list, so a failed download yields { "AUTO" }.
                if (serverRes.Item1 == PQZStatus.OK && serverRes.Item2.TryGetConfigurationValue(StandardConfigurationEnum.COMPONENT_RUNNING_COMPILANCES, out ListValuesContainer<string> complianceCodes))
                {
                    runningCompliances = complianceCodes;
                }
                else
                {
                    runningCompliances = new ListValuesContainer<string> { COMPLIANCE_AUTO };
                }
                // 1. Getting the Supported Compliances at the server
                var res = await _configurationService.GetInstantConfigurations(serverKey, new List<ConfigurationParameterBase> { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.COMPONENT_COMPILANCES) });

                // 2. Filling the GUI with the Supported Compliances
                if (res.ResponseStatus == PQZStatus.OK && res.Response != null && res.Response.Count > 0)
                {
                    _dispatcher.Invoke(() =>
                    {
                        try
                        {
                            // Only a reply that holds the supported list fills the page; otherwise
                            // Compliances stays empty.
                            if (res.Response.TryGetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.COMPONENT_COMPILANCES), out ListValuesContainer<string> serverSupportedCompliances))
                            {
                                // Example: running { "Auto" } becomes { GetAutoCompliance() }, so
                                // only the supported code equal to that value is pre-selected.
                                if (runningCompliances != null && runningCompliances.Contains(COMPLIANCE_AUTO) || runningCompliances.Contains("Auto"))
                                {
                                    runningCompliances = new ListValuesContainer<string> { ComplianceUtils.GetAutoCompliance() };
                                }

                                foreach (var item in serverSupportedCompliances)
                                {
                                    if (runningCompliances != null && runningCompliances.Contains(item))
                                    {
                                        // Pre-selected codes go into _values so the data source
                                        // sees them before the user touches anything.
                                        _values.Add(item.ToString());
                                        Compliances.Add(new ComplianceSelectableItem(item.ToString(), true));
                                        _dataSource.RunningCompliances = _values;
                                    }
                                    else
                                    {
                                        Compliances.Add(new ComplianceSelectableItem(item.ToString(), false));
                                    }
                                    // Each item, selected or not, is wired to OnSelectionChanged
                                    // so later toggles update _values.
                                    Compliances.Last().SelectionChanged += OnSelectionChanged;
                                }


                            }
                        }
                        catch (Exception error)
                        {
                            UILoggerUtils.LogException(error);
                        }
                    });
                }

            }
            catch (Exception exc)
            {
                UILoggerUtils.LogException(exc);
            }
        }

        /// <summary>
        /// Keeps _values in step with a toggled item: it adds the code when the item is selected
        /// and removes it when cleared (removing an absent code does nothing), then assigns the set
        /// to the data source again.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // Senders that are not a ComplianceSelectableItem are ignored.
            var item = sender as ComplianceSelectableItem;

            if (item != null)
            {
                if (item.IsSelected)
                    _values.Add(item.ComplianceCode);
                else
                    _values.Remove(item.ComplianceCode);

                _dataSource.RunningCompliances = _values;
            }
        }

        /// <summary>
        /// Returns the selection set itself rather than a copy, so readers see later toggles.
        /// </summary>
        public HashSet<string> Values
        {
            get { return _values; }
        }

        public ObservableCollection<ComplianceSelectableItem> Compliances { get; set; }

        public ListValuesContainer<string> AvailableCompliances { get; set; }
    }
}
