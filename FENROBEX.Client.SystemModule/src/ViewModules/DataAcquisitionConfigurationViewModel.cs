/*
 * Shows the data-acquisition download state in a progress view model and turns its enable flag
 * back into a configuration parameter. The constructor calls SetValues once with the first
 * container. Later containers update the same instance through SetValues, which reads the enable
 * flag and the file fetcher status and then sets ShowProgress, Progress and State from them.
 * GetConfigurationAndValue reads only the stored enable flag, so it yields nothing until some
 * container has carried that flag.
 */
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using System;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    public class DataAcquisitionConfigurationViewModel : BaseProgressValueViewModel
    {
        #region Members

        /// <summary>
        /// Null until a container holding the enable parameter reaches SetValues; a container
        /// without it leaves the last seen value in place.
        /// </summary>
        private bool? _isDownloadEnabled;

        #endregion

        #region Construction

        public DataAcquisitionConfigurationViewModel(ConfigurationParameterAndValueContainer configurationParameterAndValueContainer)
        {
            SetValues(configurationParameterAndValueContainer);
        }

        #endregion

        #region Implementation of IConfigurationViewModel

        internal override ConfigurationParameterAndValue GetConfigurationAndValue()
        {
            // Without a known flag no parameter is produced, so callers get null rather than a
            // false that was never reported.
            if (!_isDownloadEnabled.HasValue)
            {
                return null;
            }
            return new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataAcquisitionEnableDataAvailability), new FENROBEX.Data.Common.Values.FENROBEXValue<bool>(_isDownloadEnabled.Value, FENROBEXType.BOOL), FENROBEX.Data.Common.PQZStatus.OK);
        }

        internal override void SetValues(ConfigurationParameterAndValueContainer configurationParameterAndValueContainer)
        {
            try
            {
                bool isEnabled;
                if (configurationParameterAndValueContainer.TryGetConfigurationValue(StandardConfigurationEnum.DataAcquisitionEnableDataAvailability, out isEnabled))
                {
                    _isDownloadEnabled = isEnabled;
                }

                byte statusValue;
                // The fetcher status arrives as a byte and is cast straight to
                // FileFetcherStatusEnum; when the container has no status, the display properties
                // are left as they were and no change is raised.
                if (configurationParameterAndValueContainer.TryGetConfigurationValue(StandardConfigurationEnum.STD_FILE_FETCHER_STATUS, out statusValue))
                {
                    var ffStatus = (FileFetcherStatusEnum)statusValue;
                    switch (ffStatus)
                    {
                        case FileFetcherStatusEnum.Connecting:
                            {
                                ShowProgress = false;
                                State = ffStatus.Description();
                            }
                            break;
                        case FileFetcherStatusEnum.Running:
                            {
                                //Progress
                                ShowProgress = true;
                                double precentageValue = 0;
                                // Progress is shown only when the container also carries a
                                // percentage, rounded to the localized percentage decimal places;
                                // for example 42.567 with one place gives 42.6.
                                if (configurationParameterAndValueContainer.TryGetConfigurationValue(StandardConfigurationEnum.FileFetcherProgress, out precentageValue))
                                {
                                    Progress = Math.Round(precentageValue, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                                }
                                else
                                {
                                    ShowProgress = false;
                                }
                            }
                            break;
                        case FileFetcherStatusEnum.Cancelling:
                            {

                            }
                            break;
                        case FileFetcherStatusEnum.Complete:
                            {

                            }
                            break;
                        case FileFetcherStatusEnum.Failed:
                            {

                            }
                            break;
                    }
                    // State is set from the status description for every status after the switch,
                    // so it replaces whatever a case set.
                    State = ffStatus.Description();

                    RaisePropertyChanged(nameof(ShowProgress), nameof(State), nameof(Progress));
                }
            }
            catch (Exception ex)
            {
                // Any exception while reading the container is logged and swallowed, which can
                // leave the properties partly updated and unannounced.
                UILoggerUtils.LogException(ex);
            }
        }

        #endregion
    }
}
