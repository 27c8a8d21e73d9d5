/*
 * A database-URL configuration parameter view model that, when scanning is enabled, runs a
 * caller-supplied scan function and stores the URL it returns as the parameter's string value.
 */
using System;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;
using FENROBEX.Data.Common.Values;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class DBURLConfigurationViewModel : ConfigurationParameterViewModel
    {
        /// <summary>
        /// Set in the constructor and replaceable through ScanForDBServversDelegate. It returns a
        /// URL string, and a null or empty result means nothing was found.
        /// </summary>
        private Func<string> _scanDBServers;

        private bool _showOptionToScanDBURLs;

        public DBURLConfigurationViewModel(IClientConfigurationParameterAndValue paramValue,
            bool showOptionToScanDBURLs,
            Func<string> scanDBServers,
            bool shouldChangedBeIgnored = false)
            : base(paramValue, shouldChangedBeIgnored)
        {
            ShowOptionToScanDBURLs = showOptionToScanDBURLs;
            _scanDBServers = scanDBServers;

            // Bound by the UI. Each execution runs ScanForLocalServers.
            ScanForDBServicesCommand = new DelegateCommand(ScanForLocalServers);
        }

        public bool ShowOptionToScanDBURLs
        {
            set
            {
                _showOptionToScanDBURLs = value;
                RaisePropertyChanged("ShowOptionToScanDBURLs");
            }

            get { return _showOptionToScanDBURLs; }
        }

        public ICommand ScanForDBServicesCommand { get; private set; }

        /// <summary>
        /// Write-only. It swaps the scan function after construction, and the next scan uses the
        /// new one.
        /// </summary>
        public Func<string> ScanForDBServversDelegate
        {
            set { _scanDBServers = value; }
        }

        /// <summary>
        /// Does nothing unless scanning is shown and a delegate is set. A null or empty result
        /// leaves Value untouched. Otherwise the URL becomes a STRING value and VALUE_FIELD_NAME is
        /// raised so bindings refresh.
        /// </summary>
        private void ScanForLocalServers()
        {
            if (ShowOptionToScanDBURLs)
            {
                if(_scanDBServers != null)
                {
                    string foundUrl = _scanDBServers.Invoke();

                    if (!string.IsNullOrEmpty(foundUrl))
                    {
                        this.Value = new FENROBEXValue<string>(foundUrl, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING);
                        this.RaisePropertyChanged(VALUE_FIELD_NAME);
                    }
                }
            }
        }
    }
}
