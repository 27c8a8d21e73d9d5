/*
 * Backs a test-connection button in the configuration wizard. Its command gathers the unit
 * configuration plus the current fetch settings into one container and asks the configuration
 * service to test fetching with them. The returned status is shown as a passed or error visual
 * state, with its description as the message. One constructor works from a fixed list of parameter
 * values copied into Values. The other reads the data source's acquisition group each time the
 * command runs or its enabled state is evaluated, and also uses those settings to decide whether
 * the button is enabled.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;

using Microsoft.Practices.ServiceLocation;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class TestFetchViewModel : VisualStateViewModel, IConfigurationElement
    {
        private ConfigurationParameterAndValue _unitConfiguration;
        private IConfigurationService _confService;
        private ServerCompositeKey _serverKey;
        private IEnumerable<Data.Configurations.IClientConfigurationParameterAndValue> _configurations;
        /// <summary>
        /// Defaults to a data-fetch test; each constructor overwrites it with its own argument, and
        /// their defaults differ (data fetch versus file fetch).
        /// </summary>
        private TestConnectionType _testType = TestConnectionType.DataFetch;
        /// <summary>
        /// Values is filled from the list once, here; a parameter appearing twice keeps its last
        /// value. The command built by this constructor can always execute.
        /// </summary>
        public TestFetchViewModel(ConfigurationParameterAndValue unitConfiguration, ServerCompositeKey serverKey, IEnumerable<Data.Configurations.IClientConfigurationParameterAndValue> configurations, TestConnectionType testType = TestConnectionType.DataFetch)
        {
            this._unitConfiguration = unitConfiguration;
            this.Values = new Dictionary<ConfigurationParameterBase, BaseValue>();
            this._confService = ServiceLocator.Current.GetInstance<IConfigurationService>();
            this._serverKey = serverKey;
            this._configurations = configurations; _testType = testType;
            foreach (var item in configurations)
            {
                this.Values[item.ConfigurationParameter] = item.ConfigurationValue;
            }
            this.TestFetchConnectionCommand = new RelayCommand(
                async () =>
                {
                    try
                    {
                        this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_Configuration_TestFetchingConfiguration", "Validating the fetching configuration");
                        this.VisualState = WizardVisualState.LoadingState;
                        // The container starts with the unit configuration and then receives every
                        // entry from Values, so changes made to Values after construction are
                        // included.
                        var dataSource = new ConfigurationParameterAndValueContainer(new List<ConfigurationParameterAndValue>() { this._unitConfiguration });
                        foreach (var item in Values)
                        {
                            dataSource.Add(item.Key, item.Value);
                        }
                        // For a data-fetch test without a fetcher type, Http is added as the
                        // fetcher type before the test runs; other test types are sent without
                        // this default.
                        if (testType == TestConnectionType.DataFetch && !dataSource.TryGetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataFetcherType), out string fetcherType))
                        {
                            ConfigurationParameterAndValue config = new ConfigurationParameterAndValue(StandardConfigurationEnum.DataFetcherType, new FENROBEXValue<string>("Http", FENROBEXType.STRING), null);
                            dataSource.Add(config);
                        }
                        // Any status other than OK is shown as the error state; the status
                        // description becomes the message in both cases.
                        PQZStatus status = await this._confService.TestFetchConfiguration(this._serverKey, dataSource, this._testType);
                        if (status != PQZStatus.OK)
                            this.VisualState = WizardVisualState.ErrorState;
                        else
                        {
                            this.VisualState = WizardVisualState.PassedState;
                        }
                        this.NotificationMessage = status.Description();
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex);
                    }
                }, () =>
                {
                    return true;
                });
        }
        /// <summary>
        /// This constructor pulls the DataAcquisitionAndProcessing group from the data source when
        /// the command runs, so each test uses the settings as they stand at that moment.
        /// </summary>
        public TestFetchViewModel(ConfigurationParameterAndValue unitConfiguration, ServerCompositeKey serverKey, Data.Configurations.IConfigurationDataSource dataSource, TestConnectionType testType = TestConnectionType.FileFetch)
        {
            this._unitConfiguration = unitConfiguration;
            this._confService = ServiceLocator.Current.GetInstance<IConfigurationService>();
            this._serverKey = serverKey;
            this._testType = testType;
            this.TestFetchConnectionCommand = new RelayCommand(
                async () =>
                {
                    try
                    {
                        this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_Configuration_TestFetchingConfiguration", "Validating the fetching configuration");
                        this.VisualState = WizardVisualState.LoadingState;
                        var configurationContainer = new ConfigurationParameterAndValueContainer(new List<ConfigurationParameterAndValue>() { this._unitConfiguration });
                        var configProperties = dataSource.GetConfigurationPropertiesByGroup("DataAcquisitionAndProcessing");
                        foreach (var item in configProperties)
                        {
                            configurationContainer.Add(item.ConfigurationParameter, item.ConfigurationValue);
                        }
                        PQZStatus status = await this._confService.TestFetchConfiguration(this._serverKey, configurationContainer, this._testType);
                        if (status != PQZStatus.OK)
                            this.VisualState = WizardVisualState.ErrorState;
                        else
                        {
                            this.VisualState = WizardVisualState.PassedState;
                        }
                        this.NotificationMessage = status.Description();
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex);
                    }
                }, () =>
                {
                    // The enabled check rebuilds the same container on every evaluation and
                    // applies these rules in order. A Browse fetcher type with a mode entry is
                    // enabled exactly when the mode is non-empty. Otherwise a remote path must be
                    // present and non-empty; only if no remote path entry exists is the HTTP
                    // remote directory checked the same way, and with neither entry the button is
                    // disabled. Last, when both max-connection and retry-timeout entries exist,
                    // both must be non-empty; if either is absent, that rule is skipped.
                    var configurationContainer = new ConfigurationParameterAndValueContainer(new List<ConfigurationParameterAndValue>() { this._unitConfiguration });
                    var configProperties = dataSource.GetConfigurationPropertiesByGroup("DataAcquisitionAndProcessing");
                    foreach (var item in configProperties)
                    {
                        configurationContainer.Add(item.ConfigurationParameter, item.ConfigurationValue);
                    }
                    // A Browse fetcher type with no mode entry falls through to the path rules
                    // below rather than being disabled here.
                    if (configurationContainer.TryGetConfigurationValue(StandardConfigurationEnum.DataFetcherType, out string fetcherType)
                        && configurationContainer.TryGetConfigurationValue(StandardConfigurationEnum.DataFetcherMode, out string mode) && fetcherType == "Browse")
                    {
                        if (!string.IsNullOrEmpty(mode))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    // Example: a RemotePath entry that is present but empty disables the button
                    // even when an HTTP directory is set, because the directory is consulted only
                    // when RemotePath is missing.
                    if (configurationContainer.TryGetConfigurationValue(StandardConfigurationEnum.RemotePath, out string remoteFilePath))
                    {
                        if (string.IsNullOrEmpty(remoteFilePath))
                            return false;
                    }
                    else if (configurationContainer.TryGetConfigurationValue(StandardConfigurationEnum.HTTPRemoteDirectory, out string directoryPath))
                    {
                        if (string.IsNullOrEmpty(directoryPath))
                            return false;
                    }
                    else
                    {
                        return false;
                    }
                    if (configurationContainer.TryGetConfigurationValue(StandardConfigurationEnum.MaxConnection, out string maxConnection) && configurationContainer.TryGetConfigurationValue(StandardConfigurationEnum.RetryTimeout, out string retryTime))
                    {
                        if (string.IsNullOrEmpty(maxConnection) || string.IsNullOrEmpty(retryTime))
                            return false;
                    }
                    return true;
                });
        }

	    #region IConfigurationElement
	    public bool IsInvalid { get; set; }

	    #endregion IConfigurationElement

        /// <summary>
        /// Bound to the test button; both constructors assign it, and its enabled predicate differs
        /// between them.
        /// </summary>
        public RelayCommand TestFetchConnectionCommand { get; }

        #region Properties

        /// <summary>
        /// Keyed by parameter; filled only by the list-based constructor and read each time its
        /// command runs.
        /// </summary>
        public Dictionary<ConfigurationParameterBase, BaseValue> Values { get; private set; }

        #endregion Properties
    }
}
